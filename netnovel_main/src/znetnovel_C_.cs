/*
 * Helpers for a Windows Forms program. They read and write INI keys through the kernel32 profile
 * functions, and speak text through PCTKUSR.DLL while a process named PCTalker is running. They
 * play WAV files, show file and folder dialogs that read or write text, copy, move and delete
 * files and directories, and detect a file's text encoding. They start or kill processes, pull
 * tagged blocks out of line-based markup and flatten HTML to text. Most members are independent
 * static calls. IniFile holds its path per instance, scr shares one static SoundPlayer across its
 * play and stop calls, and SetDialog shares a static result string between open and openpath.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

/// <summary>
/// Every read and write goes straight to the Win32 profile API with the stored path, so nothing is
/// cached and each access hits the file.
/// </summary>
public class IniFile
{
    /// <summary>
    /// Passed unchanged to every profile call; the Win32 profile functions look for a name without
    /// a full path in the Windows directory rather than the working directory.
    /// </summary>
    private string filePath;

    [DllImport("kernel32.dll")]
    private static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, StringBuilder lpReturnedstring, int nSize, string lpFileName);

    [DllImport("kernel32.dll")]
    private static extern int WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpstring, string lpFileName);

    public IniFile(string filePath)
    {
        this.filePath = filePath;
    }

    public string this[string section, string key]
    {
        // The API's return value is discarded, so a failed write raises no error here.
        set { WritePrivateProfileString(section, key, value, filePath); }
        // The buffer holds 256 characters, so longer values come back cut short. A missing key
        // yields an empty string, the same as a key stored with an empty value.
        get { StringBuilder stb = new StringBuilder(256); GetPrivateProfileString(section, key, string.Empty, stb, stb.Capacity, filePath); return stb.ToString(); }
    }

    public string GetValue(string section, string key, string defaultvalue)
    {
        // Same 256-character limit as the indexer, but a missing key returns defaultvalue instead
        // of an empty string.
        StringBuilder stb2 = new StringBuilder(256); GetPrivateProfileString(section, key, defaultvalue, stb2, stb2.Capacity, filePath); return stb2.ToString();
    }
}

/// <summary>
/// Each speech call first checks for a running PCTalker process and quietly does nothing when none
/// is found, so callers need no separate check.
/// </summary>
class scr
{
    [DllImport("PCTKUSR.DLL")]
    private static extern void PCTKPRead(string lpszString, uint priority, bool analyze);
    [DllImport("PCTKUSR.DLL")]
    private static extern bool PCTKGetVStatus();
    [DllImport("PCTKUSR.DLL")]
    private static extern void PCTKVReset();
    public static void speaking(string txt)
    {
        if (System.Diagnostics.Process.GetProcessesByName("PCTalker").Length > 0)
        {
            // Priority 5, then the calling thread spins in an empty loop until PCTKGetVStatus
            // reports false, so the caller is blocked for the whole utterance (a UI thread stops
            // repainting meanwhile).
            PCTKPRead(txt, 5, true);
            do { } while (PCTKGetVStatus());
        }
    }
    public static void speak(string txt)
    {
        if (System.Diagnostics.Process.GetProcessesByName("PCTalker").Length > 0)
        {
            // Priority 1 and no wait: the call returns while speech may still be running.
            PCTKPRead(txt, 1, true);
        }
    }
    /// <summary>
    /// Returns 1 only when PCTalker is running and PCTKGetVStatus is true; in every other case it
    /// returns 0.
    /// </summary>
    public static int check()
    {
        int back = 0;
        if (System.Diagnostics.Process.GetProcessesByName("PCTalker").Length > 0)
        {
            if (PCTKGetVStatus())
            {
                back = 1;
            }
        }
        return back;
    }
    public static void stop()
    {
        if (System.Diagnostics.Process.GetProcessesByName("PCTalker").Length > 0)
        {
            PCTKVReset();
        }
    }
    /// <summary>
    /// One shared instance: each PlaySound call replaces it, so StopSound acts only on the player
    /// created most recently.
    /// </summary>
    static System.Media.SoundPlayer player;
    public static void PlaySound0(string waveFile)
    {
        player = new System.Media.SoundPlayer(waveFile);
        // Plays once without waiting for the sound to end.
        player.Play();
    }

    public static void PlaySound1(string waveFile)
    {
        player = new System.Media.SoundPlayer(waveFile);
        // Repeats until StopSound is called on this same instance.
        player.PlayLooping();
    }
    public static void PlaySound2(string waveFile)
    {
        player = new System.Media.SoundPlayer(waveFile);
        // Blocks the caller until the file has finished playing.
        player.PlaySync();
    }

    public static void StopSound()
    {
        if (player != null)
        {
            player.Stop();
        }
    }
}

class SetDialog
{
    /// <summary>
    /// Read once when the class is first used; every file dialog below starts in this folder.
    /// </summary>
    static string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    /// <summary>
    /// Shared by open and openpath, so it keeps the last result of either one until the next call
    /// overwrites it.
    /// </summary>
    static string res = "";
    public static string folder()
    {
        // フォルダを選択するダイアログを作成する
        FolderBrowserDialog folderDialog = new FolderBrowserDialog();
        // ダイアログの説明を設定する
        folderDialog.Description = "フォルダを選択してください。";
        // デフォルトのフォルダを設定する
        folderDialog.RootFolder = Environment.SpecialFolder.Desktop;
        // 初期選択するパスを設定する
        folderDialog.SelectedPath = @"c:\";
        // 新しいフォルダを作成するボタンを表示する
        folderDialog.ShowNewFolderButton = true;

        string backPath;
        // A cancelled dialog yields an empty string, so callers test for "" before using the
        // result as a folder.
        if (folderDialog.ShowDialog() == DialogResult.OK)
        {
            backPath = folderDialog.SelectedPath;
        }
        else
        {
            backPath = "";
        }
        folderDialog.Dispose();
        folderDialog = null;
        return backPath;
    }
    /// <summary>
    /// mojicode is an encoding name given to Encoding.GetEncoding, which throws for a name it does
    /// not know.
    /// </summary>
    public static string open(string mojicode = "UTF-8")
    {
        // ファイルダイアログの作成
        OpenFileDialog ofdlog = new OpenFileDialog();

        // 初期ダイレクトリの設定
        ofdlog.FileName = "*.*";
        ofdlog.InitialDirectory = documents;

        // 表示する拡張子フィルターの設定
        ofdlog.Filter = "TXTファイル(*.txt)|*.txt|HTMLファイル(*.html;*.htm)|*.html;*.htm|すべてのファイル(*.*)|*.*";
        ofdlog.FilterIndex = 1;

        // ファイルダイアログのタイトルを指定
        ofdlog.Title = "開くファイルを選択してください";

        // デフォルトの拡張子を指定
        ofdlog.DefaultExt = ".txt";

        // ダイアログを閉じる前に現在のディレクトリを復元する
        ofdlog.RestoreDirectory = true;

        // ファイルが示されたとき
        if (ofdlog.ShowDialog() == DialogResult.OK)
        {
            //ファイル読込
            Stream fs = ofdlog.OpenFile();
            // The whole file is decoded in the given encoding and returned as one string.
            if (fs != null)
            {
                //読込処理

                //指定の文字コードで読み込む
                StreamReader sr = new StreamReader(fs, System.Text.Encoding.GetEncoding(mojicode));
                res = sr.ReadToEnd();
                sr.Close();
                fs.Close();
            }
        }
        else
        {
            // On cancel a fixed message is returned in place of file text, so a caller cannot tell
            // it apart from a file holding exactly that text.
            res = "からのファイルです。";
        }
        return res;
    }
    /// <summary>
    /// Returns only the chosen path, or a fixed cancel message that callers must compare against
    /// before treating the result as a path.
    /// </summary>
    public static string openpath()
    {
        // ファイルダイアログの作成
        OpenFileDialog ofdlog = new OpenFileDialog();

        // 初期ダイレクトリの設定
        ofdlog.FileName = "*.*";
        ofdlog.InitialDirectory = documents;

        // 表示する拡張子フィルターの設定
        ofdlog.Filter = "TXTファイル(*.txt)|*.txt|HTMLファイル(*.html;*.htm)|*.html;*.htm|すべてのファイル(*.*)|*.*";
        ofdlog.FilterIndex = 1;

        // ファイルダイアログのタイトルを指定
        ofdlog.Title = "開くファイルを選択してください";

        // デフォルトの拡張子を指定
        ofdlog.DefaultExt = ".txt";

        // ダイアログを閉じる前に現在のディレクトリを復元する
        ofdlog.RestoreDirectory = true;

        // ファイルが示されたとき
        if (ofdlog.ShowDialog() == DialogResult.OK)
        {
            //ファイル読込
            res = ofdlog.FileName;
        }
        else
        {
            res = "キャンセルされました";
        }
        return res;
    }

    /// <summary>
    /// With Multiselect every chosen path is returned. Both branches return the same FileNames
    /// property, so the dialog result is not reported to the caller.
    /// </summary>
    public static string[] opens()
    {
        // ファイルダイアログの作成
        OpenFileDialog ofdlog = new OpenFileDialog();

        // 初期ダイレクトリの設定
        ofdlog.FileName = "*.*";
        ofdlog.InitialDirectory = documents;

        // 表示する拡張子フィルターの設定
        ofdlog.Filter = "TXTファイル(*.txt)|*.txt|HTMLファイル(*.html;*.htm)|*.html;*.htm|すべてのファイル(*.*)|*.*";
        ofdlog.FilterIndex = 1;

        // ファイルダイアログのタイトルを指定
        ofdlog.Title = "開くファイルを選択してください";

        // デフォルトの拡張子を指定
        ofdlog.DefaultExt = ".txt";

        // 複数のファイルを選択できるように設定値を変更
        ofdlog.Multiselect = true;

        // ダイアログを閉じる前に現在のディレクトリを復元する
        ofdlog.RestoreDirectory = true;

        // ファイルが示されたとき
        if (ofdlog.ShowDialog() == DialogResult.OK)
        {
            return ofdlog.FileNames;
        }
        else
        {
            return ofdlog.FileNames;
        }
    }

    /// <summary>
    /// Writes through a StreamWriter with no encoding given (UTF-8 without a byte order mark) and
    /// adds no trailing line break. Returns the chosen path, or "" on cancel.
    /// </summary>
    public static string uSave(string str)
    {
        // インスタンスを生成する
        SaveFileDialog ofdlog = new SaveFileDialog();

        // デフォルトのファイル名
        ofdlog.FileName = "";

        // 初期ディレクトリを指定する
        ofdlog.InitialDirectory = documents;

        // フィルタを設定する
        ofdlog.Filter = "TXTファイル(*.txt)|*.txt|HTMLファイル(*.html;*.htm)|*.html;*.htm|すべてのファイル(*.*)|*.*";

        // フィルタのインデックスを指定する
        ofdlog.FilterIndex = 1;

        // ダイアログのタイトルを指定する
        ofdlog.Title = "保存先のファイルを選択してください";

        // ダイアログボックスを閉じる前に現在のディレクトリを復元するように
        // する
        ofdlog.RestoreDirectory = true;

        //既に存在するファイル名を指定したとき警告を表示する
        ofdlog.OverwritePrompt = true;

        //存在しないパスが指定されたとき警告を表示する
        ofdlog.CheckPathExists = true;
        string path = "";
        // ダイアログを表示する
        if (ofdlog.ShowDialog() == DialogResult.OK)
        {
            path = ofdlog.FileName;

            // ファイルを保存
            Stream fs = ofdlog.OpenFile();
            if (fs != null)
            {
                //書込処理
                StreamWriter sr = new StreamWriter(fs);
                sr.Write(str);
                sr.Close();
                fs.Close();
            }
        }
        return path;
    }
    public static string sSave(string str)
    {
        // インスタンスを生成する
        SaveFileDialog ofdlog = new SaveFileDialog();
        // Same flow as uSave, except the text is encoded as Shift_JIS.
        System.Text.Encoding enc = Encoding.GetEncoding("Shift_JIS");

        // デフォルトのファイル名
        ofdlog.FileName = "";

        // 初期ディレクトリを指定する
        ofdlog.InitialDirectory = documents;

        // フィルタを設定する
        ofdlog.Filter = "TXTファイル(*.txt)|*.txt|HTMLファイル(*.html;*.htm)|*.html;*.htm|すべてのファイル(*.*)|*.*";

        // フィルタのインデックスを指定する
        ofdlog.FilterIndex = 1;

        // ダイアログのタイトルを指定する
        ofdlog.Title = "保存先のファイルを選択してください";

        // ダイアログボックスを閉じる前に現在のディレクトリを復元するように
        // する
        ofdlog.RestoreDirectory = true;

        //既に存在するファイル名を指定したとき警告を表示する
        ofdlog.OverwritePrompt = true;

        //存在しないパスが指定されたとき警告を表示する
        ofdlog.CheckPathExists = true;
        string path = "";
        // ダイアログを表示する
        if (ofdlog.ShowDialog() == DialogResult.OK)
        {
            path = ofdlog.FileName;

            // ファイルを保存
            Stream fs = ofdlog.OpenFile();
            if (fs != null)
            {
                //書込処理（Shift-JIS）
                StreamWriter sr = new StreamWriter(fs, enc);
                sr.Write(str);
                sr.Close();
                fs.Close();
            }
        }
        return path;
    }

}

class SetFile
{
    /// <summary>
    /// Reads the whole file in one call; mojicode picks the decoding and defaults to UTF-8.
    /// </summary>
    public static string load(string path, string mojicode = "UTF-8")
    {
        //ファイルを開く
        StreamReader sr = new StreamReader(path, System.Text.Encoding.GetEncoding(mojicode));

        //内容をすべて読み込む
        string str = sr.ReadToEnd();
        sr.Close();
        return str;
    }

    public static void uSave(string path, string str)
    {
        // StreamWriter writes UTF-8 without a byte order mark by default. WriteLine adds a
        // trailing line break to the saved text.
        StreamWriter writer = new StreamWriter(path, false);
        writer.WriteLine(str);
        writer.Close();
    }
    /// <summary>
    /// Overwrites rather than appends (the false argument), encodes as Shift_JIS, and adds a line
    /// break after the text through WriteLine.
    /// </summary>
    public static void sSave(string path, string str)
    {
        Encoding enc = Encoding.GetEncoding("Shift_JIS");
        StreamWriter writer = new StreamWriter(path, false, enc);
        writer.WriteLine(str);
        writer.Close();
    }

    /// <summary>
    /// Clears the read-only flag first so Delete succeeds on such files. Assigning Normal also
    /// drops any other attributes the file had.
    /// </summary>
    public static void delete(string path)
    {
        FileInfo fi = new FileInfo(path);

        //ファイルが存在して、かつ読み込み専用属性がついていたら
        if (fi.Exists && (fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
        {
            //読み込み専用属性を削除する
            fi.Attributes = FileAttributes.Normal;
        }

        //ファイルを削除する
        fi.Delete();
    }

    public static void DirectoryCopy(string sourcePath, string destinationPath)
    {
        //コピー先のディレクトリがなければ作成する

        if (Directory.Exists(sourcePath) == false)
        {
            // A missing source folder raises a bare IOException before anything is created.
            throw new IOException();
        }

        if (Directory.Exists(destinationPath) == false)
        {
            // The destination is created with the source folder's access control list, so both end
            // up with the same permissions.
            System.Security.AccessControl.DirectorySecurity directorySecurity
                = Directory.GetAccessControl(sourcePath);
            Directory.CreateDirectory(destinationPath, directorySecurity);
        }

        //ファイルのコピー
        foreach (string fileName in Directory.GetFiles(sourcePath))
        {
            // String Replace swaps every occurrence of sourcePath in the full name. For example,
            // with source C:\a and destination D:\b, the file C:\a\x.txt maps to D:\b\x.txt.
            string destFileName = fileName.Replace(sourcePath, destinationPath);
            // No overwrite flag, so an existing destination file makes File.Copy throw.
            File.Copy(fileName, destFileName);
        }

        //ディレクトリのコピー（再帰を使用）
        foreach (string folderName in Directory.GetDirectories(sourcePath))
        {
            string destFolderName = folderName.Replace(sourcePath, destinationPath);
            // Depth-first recursion: each subfolder is treated as a new source and maps to a child
            // of the destination.
            DirectoryCopy(folderName, destFolderName);
        }
    }

    public static void DeleteDirectory(string dir)
    {

        // The recursive Delete(true) fails on read-only entries, so the read-only flags are
        // cleared over the whole tree first.
        DirectoryInfo dirInfo = new DirectoryInfo(dir);

        //すべてのファイルとサブディレクトリの削除属性を読み取り専用を解除する
        RemoveReadonlyAttribute(dirInfo);

        //ディレクトリを根こそぎ削除
        dirInfo.Delete(true);
    }

    /// <summary>
    /// ディレクトリにあるすべてのファイルおよびサブディレクトリの
    /// 読み取り専用属性を削除する
    /// </summary>
    public static void RemoveReadonlyAttribute(DirectoryInfo dirInfo)
    {
        //ディレクトリの属性を読み取り専用なしにする
        if ((dirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
        {
            // Assigning Normal resets every attribute, not only the read-only flag.
            dirInfo.Attributes = FileAttributes.Normal;
        }
        //ディレクトリ内のすべてのファイルに対して
        foreach (FileInfo fileInfo in dirInfo.GetFiles())
        {
            //ファイルの属性を読み取り専用なしにする
            if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                fileInfo.Attributes = FileAttributes.Normal;
            }
        }
        //ディレクトリ内のすべてのディレクトリに対して（再帰を使用）
        foreach (DirectoryInfo directoryInfo in dirInfo.GetDirectories())
        {
            //ディレクトリ内のすべてのファイルおよびディレクトリに対して再帰を呼び出し
            RemoveReadonlyAttribute(directoryInfo);
        }

    }

    /// <summary>
    /// An existing destination is left untouched and no error is raised; otherwise the file is
    /// copied.
    /// </summary>
    public static void fCopy(string path1, string path2)
    {
        if (File.Exists(path2))
        {
            return;
        }
        // ファイルをコピー
        FileInfo fileInfo = new FileInfo(path1);
        fileInfo.CopyTo(path2, true);
    }

    /// <summary>
    /// Same rule as fCopy: the move happens only when no file exists at path2.
    /// </summary>
    public static void fMove(string path1, string path2)
    {
        if (File.Exists(path2))
        {
            return;
        }
        FileInfo fileInfo = new FileInfo(path1);
        fileInfo.MoveTo(path2);
    }

    public static void CopyDirectory(string CopyFldName, string PasteFldName)
    {
        // Only a newly created destination folder takes the source folder's attributes; an
        // existing one keeps its own.
        if (!Directory.Exists(PasteFldName))
        {
            // もしなかったら、新規に作る
            Directory.CreateDirectory(PasteFldName);
            // コピー元と属性を合わせる
            File.SetAttributes(PasteFldName, File.GetAttributes(CopyFldName));
        }

        // Ensures a trailing separator so plain concatenation forms child paths, e.g. "D:\b"
        // becomes "D:\b\" and then "D:\b\x.txt".
        if (PasteFldName[PasteFldName.Length - 1] != Path.DirectorySeparatorChar)
        {
            PasteFldName += Path.DirectorySeparatorChar;
        }

        // コピー先のディレクトリにファイルがあったら、強制的にコピーする
        string[] aryFileName = Directory.GetFiles(CopyFldName);
        // Files in one folder are copied in parallel with overwrite. A failure in any copy comes
        // out of Parallel.ForEach wrapped in an AggregateException.
        Parallel.ForEach(aryFileName, file =>
        {
            File.Copy(file, PasteFldName + Path.GetFileName(file), true);
        });


        //フォルダの再帰（ファイルのコピー)
        string[] aryFlderName = Directory.GetDirectories(CopyFldName);     //フォルダをリストにセット
        // for文で中に入っている文の数（フォルダの数）だけ繰り返し
        foreach (string file in aryFlderName)
        {
            // 再帰でコピーする（自身を呼ぶ)
            CopyDirectory(file, PasteFldName + Path.GetFileName(file));
        }
    }

    /// <summary>
    /// Runs the same detection but discards the detected encoding.
    /// </summary>
    public static string ReadTextFile(string path)
    {
        Encoding enc;
        return ReadTextFile(path, out enc);
    }
    /// <summary>
    /// ファイルのエンコードを自動判定して読み込みます。
    /// </summary>
    public static string ReadTextFile(string path, out Encoding enc)
    {
        // Each byte sequence that cannot be decoded turns into the 10-character text "[FALLBACK]"
        // instead of the default replacement character.
        var replacement = new DecoderReplacementFallback("[FALLBACK]");

        //change default replacement
        Func<int, Encoding> getEncoding = cp =>
        {
            // Encodings from GetEncoding are read-only, and setting DecoderFallback on them
            // throws, so a writable clone is changed instead.
            var encoding = (Encoding)Encoding.GetEncoding(cp).Clone();
            encoding.DecoderFallback = replacement;
            return encoding;
        };

        // Candidates are tried in this order; because the comparison below is strict, the earlier
        // code page wins a tie.
        int[] cps = {
        65001,  //UTF-8
        932,    //Shift-JIS
        1200,   //UTF-16 LE
        1201,   //UTF-16 BE
        51932}; //EUC-JP

        // Starts at the largest int so the first candidate's score always replaces it. For an
        // empty file every candidate scores 0 and UTF-8 is kept.
        int errCount = int.MaxValue;
        string dec = null;
        enc = null;

        // read bytes from file
        byte[] bytes = File.ReadAllBytes(path);

        //判定に使用するエンコードのリストをループ
        foreach (var cp in cps)
        {
            var encoding = getEncoding(cp);
            // GetString does not strip a byte order mark, so a leading BOM stays in the returned
            // text as U+FEFF.
            string decoded = encoding.GetString(bytes);
            //置換文字の数が少ないものを優先する
            var count = Encoding.UTF8.GetByteCount(decoded);
            if (count < errCount)
            {
                errCount = count;
                dec = decoded;
                enc = encoding;
            }
        }

        return dec;
    }

}

class Execute
{
        [DllImport("shell32.dll")]
        static extern void ShellExecuteA(
        int hwnd,
        string lpVerb,
        string lpFile,
        string lpParameters,
        string lpDirectory,
        int nShowCmd);
        /// <summary>
        /// DllImport's default ANSI marshalling applies to ShellExecuteA, so characters outside the
        /// system code page do not survive. sw is the show-window command, where 1 means a normal
        /// window.
        /// </summary>
        public static void start(string exepath = "", string param = "", int sw = 1)
        {
            // An empty param or one already starting with a quote goes through as it is. Anything
            // else is wrapped in quotes, so my file.txt reaches the program as one argument.
            if (param == "" || param.Substring(0, 1) == "\"")
            {
                ShellExecuteA(0, "open", "\"" + exepath + "\"", param, "", sw);
            }
            else
            {
                ShellExecuteA(0, "open", "\"" + exepath + "\"", "\"" + param + "\"", "", sw);
            }
        }
        public static void start2(string exepath = "", string param = "", int sw = 1)
        {
            // Passes param exactly as given, with no quoting of its own.
            ShellExecuteA(0, "open", "\"" + exepath + "\"", param, "", sw);
        }
    /// <summary>
    /// sw picks the window style: 0 hidden, 1 normal, 2 minimized, 3 maximized; any other value
    /// leaves the default. sw2 = 1 waits for the process to exit.
    /// </summary>
    public static void process(string exePath, string param = "",int sw = 1,int sw2 = 0)
    {
        //起動に関する情報を格納する ProcessStartInfo のインスタンスを作成
        System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();

        // 外部プロセスのアプリケーションのファイル名を指定する
        processStartInfo.FileName = exePath;

        //起動時の引数を指定
        if(param != ""){
            processStartInfo.Arguments = param;
        }
        //起動する時のウィンドウスタイルを指定　以下４つから選択可
        //Hidden…非表示
        //Maximized…最大化表示
        //Minimized…最小化表示
        //Normal…通常 最大化最小化あり
        if (sw == 0)
        {
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        }
        else if (sw == 1)
        {
            processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
        }
        else if (sw == 2)
        {
            processStartInfo.WindowStyle = ProcessWindowStyle.Minimized;
        }
        else if (sw == 3)
        {
            processStartInfo.WindowStyle = ProcessWindowStyle.Maximized;
        }
        //shellを起動するか
        processStartInfo.UseShellExecute = true;

        //processStartInfo をプロパティに指定して Process クラスのインスタンスを作成
        //startメソッドでプロセスを起動する
        System.Diagnostics.Process process = System.Diagnostics.Process.Start(processStartInfo);
        //終了まで待つ
        // Process.Start returns null when the shell hands the file to an already running
        // process; then there is nothing to wait for.
        if (sw2 == 1 && process != null)
        {
            process.WaitForExit();
        }
    }
    public static void starting(string param)
    {
        // param is taken as the file name to start, with no arguments passed.
        System.Diagnostics.Process.Start(param);
    }
    public static void kill(string exePath)
    {
        //プロセスに存在するプロセスを取得する
        System.Diagnostics.Process[] ps = System.Diagnostics.Process.GetProcessesByName(exePath);

        foreach (System.Diagnostics.Process p in ps)
        {
            //終了処理が完了したか確認
            if (!p.HasExited)
            {
                //プロセス終了させる
                p.Kill();
            }
            //プロセスに関連したすべてのリソースを解放する
            p.Close();
        }
    }
    public static Int32 check(string exePath)
    {
        //プロセスに存在するプロセスを取得する
        System.Diagnostics.Process[] ps = System.Diagnostics.Process.GetProcessesByName(exePath);
        // Counts running processes with this name; 0 means none is running.
        return ps.Length;
    }
}

public static class Analyze
{
    /// <summary>
    /// tags is a comma list: [0] opening marker, [1] extra text the start line must also contain,
    /// [2] closing marker; fewer than three parts throws. Input must use \r\n line breaks, since a
    /// text using bare \n is treated as a single line.
    /// </summary>
    public static string[] GetTags(string origin, string tags)
    {

        //改行コードで1次元配列に分割する
        string[] lines = origin.Split(new string[] { "\r\n" }, StringSplitOptions.None);

        //タグを分解する
        string[] tagAry = tags.Split(',');

        //抜き出した文字列を入れる
        string reAry = "";
        string endAry = "";
        int num = 0;
        int num2 = 0;
        //該当部分を１次元配列に分割し抜き出す
        for (int v = 0; v < lines.Length; v++)
        {
            // Every line holding both markers starts a new block, so start lines nested inside a
            // block also produce their own, overlapping entries.
            if (lines[v].Contains(tagAry[0]) && lines[v].Contains(tagAry[1]))
            {
                num = 0;
                num2 = 0;
                endAry = "";
                // Counts lines, not occurrences: a line holding [0] adds 1 to num, one holding [2]
                // adds 1 to num2, and the block closes once the two are equal. For example, `<div
                // class="a">`, `<div>x</div>`, `</div>` gives 1/0, 2/1, 2/2, so three lines make
                // one entry.
                for (int w = v; w < lines.Length; w++)
                {
                    if (lines[w].Contains(tagAry[0]))
                    {
                        num += 1;
                    }
                    if (lines[w].Contains(tagAry[2]))
                    {
                        num2 += 1;
                    }
                    // Block lines are joined with no separator, so each block becomes one line of
                    // the result.
                    endAry += lines[w];
                    if (num == num2)
                    {
                        // A block that never balances runs to the last line of the text.
                        break;
                    }
                }
                reAry += endAry + "\r\n";
            }
        }
        // With no match the string is empty, and the split still returns one element, an empty
        // string.
        reAry = reAry.TrimEnd();

        //改行コードで1次元配列に分割し抜き出す
        string[] reAryAry = reAry.Split(new string[] { "\r\n" }, StringSplitOptions.None);

        return reAryAry;
    }

    /// <summary>
    /// Same scan as GetTags, but the entries stay joined with \r\n in one string.
    /// </summary>
    public static string StrTags(string origin, string tags)
    {

        //改行コードで1次元配列に分割する
        string[] lines = origin.Split(new string[] { "\r\n" }, StringSplitOptions.None);

        //タグを分解する
        string[] tagAry = tags.Split(',');

        //抜き出した文字列を入れる
        string reAry = "";
        string endAry = "";
        int num = 0;
        int num2 = 0;
        //該当部分を１次元配列に分割し抜き出す
        for (int v = 0; v < lines.Length; v++)
        {
            if (lines[v].Contains(tagAry[0]) && lines[v].Contains(tagAry[1]))
            {
                num = 0;
                num2 = 0;
                endAry = "";
                for (int w = v; w < lines.Length; w++)
                {
                    if (lines[w].Contains(tagAry[0]))
                    {
                        num += 1;
                    }
                    if (lines[w].Contains(tagAry[2]))
                    {
                        num2 += 1;
                    }
                    endAry += lines[w];
                    if (num == num2)
                    {
                        break;
                    }
                }
                reAry += endAry + "\r\n";
            }
        }
        reAry = reAry.TrimEnd();
        return reAry;
    }

    /// <summary>
    /// Same scan as GetTags, returning entry num. An index past the last entry throws
    /// IndexOutOfRangeException, and with no match, index 0 yields "".
    /// </summary>
    public static string GetTag(string origin, string tags, int num = 0)
    {

        //改行コードで1次元配列に分割する
        string[] lines = origin.Split(new string[] { "\r\n" }, StringSplitOptions.None);

        //タグを分解する
        string[] tagAry = tags.Split(',');

        //抜き出した文字列を入れる
        string reAry = "";
        string endAry = "";
        int num3 = 0;
        int num4 = 0;
        //該当部分を１次元配列に分割し抜き出す
        for (int v = 0; v < lines.Length; v++)
        {
            if (lines[v].Contains(tagAry[0]) && lines[v].Contains(tagAry[1]))
            {
                num3 = 0;
                num4 = 0;
                endAry = "";
                for (int w = v; w < lines.Length; w++)
                {
                    if (lines[w].Contains(tagAry[0]))
                    {
                        num3 += 1;
                    }
                    if (lines[w].Contains(tagAry[2]))
                    {
                        num4 += 1;
                    }
                    endAry += lines[w];
                    if (num3 == num4)
                    {
                        break;
                    }
                }
                reAry += endAry + "\r\n";
            }
        }
        reAry = reAry.TrimEnd();

        //改行コードで1次元配列に分割し抜き出す
        string[] reAryAry = reAry.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        return reAryAry[num];
    }
    

    /// <summary>
    /// Same scan as GetTags, returning the number of entries. No match still gives 1, the same
    /// count as one match.
    /// </summary>
    public static int getCount(string origin, string tags)
    {

        //改行コードで1次元配列に分割する
        string[] lines = origin.Split(new string[] { "\r\n" }, StringSplitOptions.None);

        //タグを分解する
        string[] tagAry = tags.Split(',');

        //抜き出した文字列を入れる
        string reAry = "";
        string endAry = "";
        int num = 0;
        int num2 = 0;
        //該当部分を１次元配列に分割し抜き出す
        for (int v = 0; v < lines.Length; v++)
        {
            if (lines[v].Contains(tagAry[0]) && lines[v].Contains(tagAry[1]))
            {
                num = 0;
                num2 = 0;
                endAry = "";
                for (int w = v; w < lines.Length; w++)
                {
                    if (lines[w].Contains(tagAry[0]))
                    {
                        num += 1;
                    }
                    if (lines[w].Contains(tagAry[2]))
                    {
                        num2 += 1;
                    }
                    endAry += lines[w];
                    if (num == num2)
                    {
                        break;
                    }
                }
                reAry += endAry + "\r\n";
            }
        }
        reAry = reAry.TrimEnd();

        //改行コードで1次元配列に分割し抜き出す
        string[] reAryAry = reAry.Split(new string[] { "\r\n" }, StringSplitOptions.None);

        return reAryAry.Length;
    }
    /// <summary>
    /// Each step works on the output of the one before, so changing the order changes the result.
    /// </summary>
    public static string html(string str)
    {
        // 改行ではない改行コードを改行に置換する
        str = Regex.Replace(str, "(\r\n|\r|\n)", "\r\n", System.Text.RegularExpressions.RegexOptions.Multiline);
        // Turns the two-character texts \r and \n into real control characters. These are
        // normalized only by the second pass further down.
        str = str.Replace(@"\r", "\r").Replace(@"\n", "\n");
        // html要素の場合に改行を追加する
        str = Regex.Replace(str, "<", "\r\n<");
        str = Regex.Replace(str, ">", ">\r\n");
        // エスケープされた文字を置換する
        str = Regex.Replace(str, "&amp;", "&");
        str = Regex.Replace(str, "&quot;", "\"");
        str = Regex.Replace(str, "&lt;", "<");
        str = Regex.Replace(str, "&gt;", ">");
        str = Regex.Replace(str, "&yen;", @"\");
        // 残りの文字参照とタブを空白に置換する
        str = Regex.Replace(str, @"&.*?;|\t", " ");
        // 複数の空白を単一に丸める
        str = Regex.Replace(str, " +", " "); 
        // 空行と空白行を削除する
        str = Regex.Replace(str, "^[ 　\t]*[\r\n]+", string.Empty, System.Text.RegularExpressions.RegexOptions.Multiline);
        // 改行ではない改行コードを改行に置換する
        str = Regex.Replace(str, "(\r\n|\r|\n)", "\r\n", System.Text.RegularExpressions.RegexOptions.Multiline);
        str = str.Replace(@"\r", "\r").Replace(@"\n", "\n");
        // 末尾の空白と改行を削除する
        str = str.TrimEnd();
        return str;
    }
}
