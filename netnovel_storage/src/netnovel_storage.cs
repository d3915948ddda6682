/*
 * Lists the novel entries saved in a storage folder and starts reading or upkeep actions on the
 * selected one. Each entry is an ini file whose source section holds title, page count, writer and
 * URL, and it may have a folder of the same base name beside it. Reading actions write the chosen
 * entry and mode to the shared settings ini, start the reader executable and end this message
 * loop. Web lookups run URLDownload.exe and poll every 500 ms for tool\tmp.html, with lv naming
 * the pending step so that MyTimer calls the matching continuation. PageRead and MarkRead are
 * dialogs that either launch the reader the same way or hand control back through MyForm.Show.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Timers;
using System.Text.RegularExpressions;

/// <summary>
/// Main window of the storage list; every menu action works on the row selected in lb1.
/// </summary>
class MyForm : Form {
    /// <summary>
    /// Built in the constructor as current\storage\ plus the startup.storage value, and scanned for
    /// *.ini files by add1.
    /// </summary>
    private string storagePath;
    private string current = Program.folder;
    private string filename = Program.filename;
    private Label ll1;
    private ListBox lb1;
    private string URLPath = Program.folder + "\\tool\\URLDownload.exe";
    private string iniPath = Program.folder + "\\netnovel_setings.ini";
    private string exePath = Program.folder + "\\netnovel_reading1.exe";
    private int idx;

    /// <summary>
    /// Pending download step that MyTimer waits on: 1 and 3 are the page-count steps, 11 the
    /// related list, 12 and 13 the writer or bookmark list, and 0 means nothing is pending.
    /// </summary>
    private int lv;
    /// <summary>
    /// Picks the branch in FolderMove: 1 moves both the ini and its folder, 2 moves the ini and
    /// deletes the folder, and any other value moves nothing.
    /// </summary>
    private int swc;

    /// <summary>
    /// Row that add1 selects after a reload, and the entry that the page-count continuations write
    /// to, so they stay on one entry even if the selection changes during a download.
    /// </summary>
    private int li1;
    private int li2;
    private int li3;

    private string buf = "";
    /// <summary>
    /// Ini paths in the same order as the rows of lb1, because add1 fills both from this one array,
    /// so a row index is also an index here.
    /// </summary>
    private string[] files1;
    private string[] files2;
    private string[] files3;
    private string html = "";
    private string item = "";
    /// <summary>
    /// "1" for the writer list and "2" for the bookmark list, set by the menu handlers before
    /// writerBookmark; FolderMove also uses it as a folder name under storage.
    /// </summary>
    private string fol = "";

    /// <summary>
    /// Points at the settings ini or at an entry ini depending on the method, so each method opens
    /// the file it needs before reading or writing.
    /// </summary>
    private IniFile ini;

    private MenuStrip menuStrip1;
    private System.Timers.Timer timer;

    /// <summary>
    /// Menu and timer are set up before the settings are read, and add1 runs once the list box
    /// exists.
    /// </summary>
    public MyForm() {
        SetForm();
        SetMenu1();
        SetTimer();

        ini = new IniFile(iniPath);
        // Only when Program.sw is "1" is the row restored from startup.index; otherwise li1 stays
        // 0 and the first row is selected. A non-numeric value makes int.Parse throw.
        if (Program.sw == "1") {
            this.li1 = int.Parse(ini["startup", "index"]);
        }

        storagePath = current + "\\storage\\" + ini["startup", "storage"];

        ll1 = new Label();
        ll1.AutoSize = true;
        ll1.Location = new Point(80, 20);
        ll1.Size = new Size(200, 30);
        ll1.Text = ini["startup", "storage"];

        lb1 = new ListBox();
        lb1.Location = new Point(10, 50);
        lb1.Name = "lb1";
        lb1.Size = new Size(620, 350);
        this.Controls.AddRange(new Control[] { ll1, lb1 });
        this.add1();

        // After add1 has used the stored index, switch and index go back to "0", so a value left
        // by an earlier run is used only once.
        ini = new IniFile(iniPath);
        ini["startup", "switch"] = "0";
        ini["startup", "index"] = "0";

        this.KeyPreview = false;
        // Escape and plain Enter are handled on the list box itself rather than through form key
        // preview.
        lb1.PreviewKeyDown += new PreviewKeyDownEventHandler(this.lb1Event);
    }

    /// <summary>
    /// Returns to netnovel_main.exe with argument "1": any running download is killed first, then
    /// this window's message loop ends.
    /// </summary>
    private void back() {
        Execute.kill("URLDownload.exe");
        Execute.start2(current + "\\netnovel_main.exe", "1", 1);
        Application.ExitThread();
    }

    // Every dialog returns through Show. Under Mono a dialog that is disposed rather than closed
    // leaves the form it disabled disabled, so Show enables it again.
    public new void Show() {
        this.Enabled = true;
        base.Show();
    }

    /// <summary>
    /// Reloads the list only when t is 1; any other value does nothing.
    /// </summary>
    public void SearchBack(int t) {
        if (t == 1) {
            this.add1();
        }
    }

    public void SetTimer() {
        timer = new System.Timers.Timer();
        // SynchronizingObject makes Elapsed run on the form's thread, so the continuations can
        // touch controls and open dialogs directly.
        timer.SynchronizingObject = this;
        timer.Elapsed += new ElapsedEventHandler(this.MyTimer);
        timer.Interval = 500;
        // AutoReset keeps the timer firing every 500 ms until a continuation calls Stop.
        timer.AutoReset = true;
    }

    /// <summary>
    /// A step runs only when lv matches and tmp.html exists. lv is set back to 0 before the
    /// continuation runs, so the next tick cannot start the same step again while it is still
    /// working.
    /// </summary>
    public void MyTimer(Object sender, ElapsedEventArgs e) {
        string tempHtml = current + "\\tool\\tmp.html";

        if (lv == 1 && File.Exists(tempHtml)) {
            lv = 0;
            this._total();
        }

        if (lv == 3 && File.Exists(tempHtml)) {
            lv = 0;
            this.__total();
        }

        if (lv == 11 && File.Exists(tempHtml)) {
            lv = 0;
            this._KanrenList();
        }
        if (lv == 12 && File.Exists(tempHtml)) {
            lv = 0;
            this._writerBookmark1();
        }
        if (lv == 13 && File.Exists(tempHtml)) {
            lv = 0;
            // The same download step ends in two dialogs; fol, set by the menu item, decides which
            // one opens.
            if (fol == "1") {
                this._writer2();
            } else {
                this._bookmark2();
            }
        }
    }

    private void SetForm() {
        this.Text = "連載小説 - NetNovel";
        this.BackColor = Color.Aqua;
        this.FormBorderStyle = FormBorderStyle.Fixed3D;
        this.Width = 640;
        this.Height = 480;
        this.MaximizeBox = true;
        this.Font = new Font("ＭＳ Ｐ明朝", 14);
    }
    /// <summary>
    /// Closing the main window in any way ends the message loop.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e) {
        base.OnFormClosing(e);
        Application.ExitThread();
    }
    //--------------------
    public void add1() {
        this.files1 = Directory.GetFiles(this.storagePath, "*.ini");
        // The list is cleared before the empty check, so an emptied folder shows no stale rows.
        this.lb1.Items.Clear();
        if (this.files1.Length == 0) {
            // When the folder is empty, the list stays empty and nothing is selected.
            return;
        }
        this.lb1.BeginUpdate();
        IniFile ini2;
        foreach (string item in this.files1) {
            ini2 = new IniFile(item);
            this.lb1.Items.Add(ini2["source", "title"] + "(" + ini2["source", "allpage"] + "page) " + ini2["source", "writer"]);
        }
        this.lb1.EndUpdate();
        this.lb1.SetSelected(this.li1, true);
        this.lb1.Refresh();
        this.lb1.Focus();
    }

    private void lb1Event(object sender, PreviewKeyDownEventArgs e) {
        if (e.KeyCode == Keys.Escape) {
            this.back();
            return;
        }

        // Ctrl+Enter is left alone here because the "read from the start" menu item owns that
        // shortcut.
        if (e.KeyCode == Keys.Return && !e.Control) {
            this.read1();
        }
    }

    /// <summary>
    /// Writes the selected entry to the settings ini: switch 2, the row index, the ini path, mode
    /// 1, page 1 and cursor 0. Callers that need another mode overwrite it afterwards. Every caller
    /// checks for a selection first, because files1[-1] would throw.
    /// </summary>
    private void SetIni() {
        int idx = this.lb1.SelectedIndex;
        this.ini = new IniFile(this.iniPath);
        this.ini["startup", "switch"] = "2";
        this.ini["startup", "index"] = idx.ToString();
        this.ini["startup", "inifile"] = this.files1[idx];
        this.ini["startup", "mode"] = "1";
        this.ini["startup", "page"] = "1";
        this.ini["startup", "cursor"] = "0";
    }

    /// <summary>
    /// Reads the selected entry in mode 1 with the values SetIni writes.
    /// </summary>
    private void read1() {
        int idx = this.lb1.SelectedIndex;
        if (idx < 0) {
            return;
        }

        this.SetIni();
        Execute.kill("URLDownload.exe");
        Execute.start2(this.exePath, "", 1);
        Application.ExitThread();
    }

    /// <summary>
    /// Same as read1 but in mode 2, starting from page 1.
    /// </summary>
    private void startRead1() {
        int idx = this.lb1.SelectedIndex;
        if (idx < 0) {
            return;
        }

        this.SetIni();
        this.ini["startup", "mode"] = "2";
        Execute.kill("URLDownload.exe");
        Execute.start2(this.exePath, "", 1);
        Application.ExitThread();
    }

    /// <summary>
    /// Mode 2 is written here and PageRead then writes the page the user types. This window is
    /// hidden while the dialog is open.
    /// </summary>
    private void pageRead1() {
        int idx = this.lb1.SelectedIndex;
        if (idx < 0) {
            return;
        }

        this.SetIni();
        this.ini["startup", "mode"] = "2";
        this.Hide();
        PageRead f = new PageRead(this);
        f.ShowDialog();
    }

    /// <summary>
    /// Opens the history dialog on the selected entry; MarkRead writes mode 3 itself when a history
    /// row is chosen.
    /// </summary>
    private void MarkRead() {
        int idx = this.lb1.SelectedIndex;
        if (idx < 0) {
            return;
        }

        this.SetIni();
        this.ini["startup", "mode"] = "2";
        this.Hide();
        MarkRead f = new MarkRead(this);
        f.ShowDialog();
    }

    /// <summary>
    /// First of three steps that refresh the writer and page count: downloads the entry's own URL
    /// and waits with lv 1.
    /// </summary>
    private void total() {
        int idx = this.lb1.SelectedIndex;
        if (idx < 0) {
            return;
        }
        this.li1 = idx;
        this.ini = new IniFile(files1[idx]);
        Execute.kill("URLDownload.exe");
        Execute.process(URLPath, this.ini["source", "URL"], 1, 0);
        scr.PlaySound0(Program.folder + "\\wav\\b1.wav");

        lv = 1;
        timer.Start();
    }

    /// <summary>
    /// Step two. It pulls the writer name out of the downloaded page using the nameMatch,
    /// nameSearch and nameReplace patterns from the settings page section, and stores it in the
    /// entry. It then downloads the info page and waits with lv 3.
    /// </summary>
    private void _total() {
        timer.Stop();
        string temp = current + "\\tool\\tmp.html";
        string content = SetFile.ReadTextFile(temp);
        SetFile.delete(temp);
        this.ini = new IniFile(iniPath);
        content = Analyze.html(content);

        string writer = Analyze.StrTags(content, this.ini["page", "nameMatch"]);
        writer = Regex.Replace(writer, this.ini["page", "nameSearch"], this.ini["page", "nameReplace"]);
        // Strips any tags and entities left over, e.g. "<b>Name</b>&nbsp;" becomes "Name"; the
        // lazy .*? stops each match at the first > or ;.
        writer = Regex.Replace(writer, "<.*?>|&.*?;", "");

        string info = Analyze.StrTags(content, this.ini["page", "infoMatch"]);
        // The result of the info patterns is used as the URL of the next download, not as text to
        // store.
        info = Regex.Replace(info, this.ini["page", "infoSearch"], this.ini["page", "infoReplace"]);

        // li1 rather than the current selection chooses the entry, so the writer lands on the row
        // that started the lookup.
        this.ini = new IniFile(files1[li1]);
        this.ini["source", "writer"] = writer;

        Execute.kill("URLDownload.exe");
        Execute.process(URLPath, info, 1, 0);

        lv = 3;
        timer.Start();
    }

    /// <summary>
    /// Step three. It reads the page count with the count patterns, stores it as allpage in the
    /// entry, reloads the list and speaks the count.
    /// </summary>
    private void __total() {
        timer.Stop();
        string temp = current + "\\tool\\tmp.html";
        string content = SetFile.ReadTextFile(temp);
        SetFile.delete(temp);

        this.ini = new IniFile(iniPath);
        content = Analyze.html(content);
        
        string count = Analyze.StrTags(content, this.ini["page", "countMatch"]);
        count = Regex.Replace(count, this.ini["page", "countSearch"], this.ini["page", "countReplace"]);
        // Commas are removed as well, so "1,234" becomes "1234".
        count = Regex.Replace(count, "<.*?>|&.*?;|,", "");
        
        // The literal text 短編 is stored as a single page.
        if (count == "短編") {
            count = "1";
        }

        this.ini = new IniFile(files1[li1]);
        this.ini["source", "allpage"] = count;
        this.add1();

        scr.PlaySound0(Program.folder + "\\wav\\s02.wav");
        scr.speaking(count + "page");
    }

    /// <summary>
    /// Moves the selected entry's ini and folder to a folder chosen in a dialog. The originals are
    /// deleted only after the move is confirmed and the copies are done.
    /// </summary>
    private void FolMove() {
        int idx = this.lb1.SelectedIndex;
        if (idx < 0) {
            return;
        }
        this.li1 = idx;
        // When the last row is removed, the row before it is selected afterwards; e.g. with 5 rows
        // and row 4 chosen, li1 becomes 3. A single row keeps li1 at 0.
        if (li1 >= this.lb1.Items.Count - 1 && li1 > 0) {
            li1--;
        }
        string target = Path.GetFileNameWithoutExtension(files1[idx]);
        string source = Path.GetDirectoryName(files1[idx]);
        string dir = SetDialog.folder();

        source = source + "\\" + target;
        // TrimEnd keeps a chosen root such as "D:\" from doubling the backslash. E.g. with entry
        // ...\storage\A\x.ini and D:\ chosen, the folder ...\storage\A\x goes to D:\x and the ini
        // to D:\x.ini.
        dir = dir.TrimEnd('\\') + "\\" + target;

        // The confirmation defaults to Yes, unlike the delete prompts.
        DialogResult result = MessageBox.Show(source + "を" + dir + "へ移動してもよろしいですか？",
            "質問",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Warning,
            MessageBoxDefaultButton.Button1);

        if (result == DialogResult.Yes) {
            try {
                // The copies happen first, and the ini and folder are deleted only after them. If a
                // copy fails, the method returns before anything is deleted.
                SetFile.CopyDirectory(source, dir);
                File.Copy(files1[idx], dir + ".ini", true);
            } catch {
                result = MessageBox.Show("移動できませんでした。",
                    "質問",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button2);
                if (result == DialogResult.OK) {
                    return;
                }
            }

            SetFile.delete(files1[idx]);
            SetFile.DeleteDirectory(source);
            this.add1();
            scr.PlaySound0(Program.folder + "\\wav\\s02.wav");
        }
    }

    /// <summary>
    /// Moves the selected entry into the storage subfolder named by fol. Each move is skipped when
    /// a file or folder of that name already exists there.
    /// </summary>
    private void FolderMove() {
        int idx = this.lb1.SelectedIndex;
        if (idx < 0) {
            return;
        }

        if (this.swc == 1) {
            string sourcePath1 = this.files1[idx];
            string destPath = current + "\\storage\\" + this.fol + "\\" + Path.GetFileName(files1[idx]);
            if (!File.Exists(destPath)) {
                File.Move(sourcePath1, destPath);
            }
            
            sourcePath1 = this.files1[idx];
            // Dropping the extension turns the ini path into the path of its folder, e.g.
            // ...\x.ini becomes ...\x.
            sourcePath1 = Path.ChangeExtension(sourcePath1, null);
            destPath = current + "\\storage\\" + this.fol + "\\" + Path.GetFileName(files1[idx]);
            destPath = Path.ChangeExtension(destPath, null);
            if (!Directory.Exists(destPath)) {
                Directory.Move(sourcePath1, destPath);
            }
        }
        if (this.swc == 2) {
            string sourcePath2 = this.files1[idx];
            string destPath = current + "\\storage\\" + this.fol + "\\" + Path.GetFileName(files1[idx]);
            if (!File.Exists(destPath)) {
                File.Move(sourcePath2, destPath);
            }
            
            sourcePath2 = this.files1[idx];
            sourcePath2 = Path.ChangeExtension(sourcePath2, null);
            // In this branch the folder is deleted, not moved, so only the ini reaches the new
            // place.
            if (Directory.Exists(sourcePath2)) {
                SetFile.DeleteDirectory(sourcePath2);
            }
        }
        
        this.add1();
        scr.PlaySound0(Program.folder + "\\wav\\s02.wav");
    }

    private void FolderOpen() {
    }

    /// <summary>
    /// Deletes the selected entry's ini and its folder after a prompt that defaults to No.
    /// </summary>
    private void FolderDelete() {
        int idx = this.lb1.SelectedIndex;
        if (idx < 0) {
            return;
        }

        DialogResult result = MessageBox.Show("このタイトルを削除しますか？",
            "質問",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Warning,
            MessageBoxDefaultButton.Button2);
        if (result == DialogResult.Yes) {
            this.li1 = idx;
            // Same row adjustment as FolMove: deleting the last row selects the one above it.
            if (li1 == this.lb1.Items.Count - 1 && li1 > 0) {
                li1--;
            }

            string targetIni = this.files1[idx];
            FileInfo fileInfo = new FileInfo(targetIni);
            if (fileInfo.Exists) {
                // The read-only flag is cleared first because FileInfo.Delete throws on a
                // read-only file.
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                    fileInfo.Attributes = FileAttributes.Normal;
                }
                fileInfo.Delete();
            }

            targetIni = Path.ChangeExtension(targetIni, null);
            if (Directory.Exists(targetIni)) {
                SetFile.DeleteDirectory(targetIni);
            }

            this.add1();
            scr.PlaySound0(Program.folder + "\\wav\\s02.wav");
        }
    }

    /// <summary>
    /// Deletes every file and every subfolder, with their contents, in the current storage folder,
    /// then empties the list without rescanning.
    /// </summary>
    private void allDelete() {
        DialogResult result = MessageBox.Show("タイトル一覧をすべて削除しますか？",
            "質問",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Warning,
            MessageBoxDefaultButton.Button2);
        if (result == DialogResult.Yes) {
            DirectoryInfo directoryInfo = new DirectoryInfo(this.storagePath);
            foreach (FileInfo fileInfo in directoryInfo.EnumerateFiles()) {
                fileInfo.Delete();
            }

            foreach (DirectoryInfo item in directoryInfo.EnumerateDirectories()) {
                item.Delete(true);
            }

            foreach (DirectoryInfo item in directoryInfo.EnumerateDirectories()) {
                item.Delete(true);
            }

            lb1.Items.Clear();
            lb1.ClearSelected();
        }
    }

    /// <summary>
    /// Downloads the entry's URL and waits with lv 11; the continuation only opens the Kanren
    /// dialog.
    /// </summary>
    private void KanrenList() {
        int idx = this.lb1.SelectedIndex;
        if (idx < 0) {
            return;
        }
        this.ini = new IniFile(files1[idx]);
        Execute.kill("URLDownload.exe");
        Execute.process(URLPath, this.ini["source", "URL"], 1, 0);

        lv = 11;
        timer.Start();
    }

    /// <summary>
    /// Stops polling and shows Kanren modally with this window hidden; tmp.html is not read or
    /// deleted here.
    /// </summary>
    private void _KanrenList() {
        timer.Stop();
        lv = 0;
        this.Hide();
        Kanren f = new Kanren(this);
        f.ShowDialog();
    }

    /// <summary>
    /// Shared first step of the writer list and the bookmark list; the caller sets fol beforehand
    /// to choose which list follows.
    /// </summary>
    private void writerBookmark() {
        int idx = this.lb1.SelectedIndex;
        if (idx < 0) {
            return;
        }
        this.ini = new IniFile(files1[idx]);
        Execute.kill("URLDownload.exe");
        Execute.process(URLPath, this.ini["source", "URL"], 1, 0);

        lv = 12;
        timer.Start();
    }

    /// <summary>
    /// Finds the writer link in the page with the wbm patterns from the settings ini and stores it
    /// as wbm.URL. It then keeps the ID part as wbm.id and downloads the writer or bookmark page
    /// built from it, waiting with lv 13.
    /// </summary>
    private void _writerBookmark1() {
        timer.Stop();
        this.ini = new IniFile(iniPath);
        string temp = current + "\\tool\\tmp.html";
        string content = SetFile.ReadTextFile(temp);
        SetFile.delete(temp);
        content = Analyze.html(content);

        content = Analyze.GetTag(content, this.ini["wbm", "match"], 0);
        content = Regex.Replace(content, this.ini["wbm", "search"], this.ini["wbm", "replace"]);
        this.ini["wbm", "URL"] = content;

        string[] list = content.Split('/');
        this.ini["wbm", "id"] = list[3];
        // The next URL is the base URL from the writer or bookmark section followed by the ID and
        // a slash.
        if (fol == "1") {
            content = this.ini["writer", "URL"] + list[3] + "/";
        } else {
            content = this.ini["bookmark", "URL"] + list[3] + "/";
        }
        Execute.kill("URLDownload.exe");
        Execute.process(URLPath, content, 1, 0);

        lv = 13;
        timer.Start();
    }

    private void _writer2() {
        timer.Stop();
        lv = 0;
        this.Hide();
        Writer f = new Writer(this);
        f.ShowDialog();
    }

    private void _bookmark2() {
        timer.Stop();
        lv = 0;
        this.Hide();
        Bookmark f = new Bookmark(this);
        f.ShowDialog();
    }

    /// <summary>
    /// Writes the selection like SetIni, then sets switch and index back to 0, and opens TextSave
    /// modally while this window stays visible.
    /// </summary>
    private void textsave() {
        int idx = this.lb1.SelectedIndex;
        if (idx < 0) {
            return;
        }

        this.SetIni();
        this.ini["startup", "switch"] = "0";
        this.ini["startup", "index"] = "0";
        TextSave f = new TextSave(this);
        f.ShowDialog();
    }

    /// <summary>
    /// Builds the single top menu. Layout is suspended while the items are added and resumed at the
    /// end.
    /// </summary>
    private void SetMenu1() {
        this.menuStrip1 = new MenuStrip();
        this.SuspendLayout();
        this.menuStrip1.SuspendLayout();

        ToolStripMenuItem top = new ToolStripMenuItem();
        top.Text = "top(&T)";
        this.menuStrip1.Items.Add(top);
        {
            ToolStripMenuItem read = new ToolStripMenuItem();
            // Only a label; this item has no ShortcutKeys, and Enter is handled in lb1Event.
            read.Text = "読み上げ(&R)\tenter";
            read.Click += new EventHandler(this.read_Click);
            top.DropDownItems.Add(read);

            ToolStripMenuItem hist = new ToolStripMenuItem();
            hist.Text = "しおりから読み上げ(&M)\tCtrl + M";
            hist.ShortcutKeys = Keys.M | Keys.Control;
            hist.ShowShortcutKeys = true;
            hist.Click += new EventHandler(this.histread_Click);
            top.DropDownItems.Add(hist);

            ToolStripMenuItem pageread = new ToolStripMenuItem();
            pageread.Text = "ページを指定して読み上げ(&P)\tCtrl + P";
            pageread.ShortcutKeys = Keys.P | Keys.Control;
            pageread.ShowShortcutKeys = true;
            pageread.Click += new EventHandler(this.pageread_Click);
            top.DropDownItems.Add(pageread);

            ToolStripMenuItem fastread = new ToolStripMenuItem();
            fastread.Text = "初めから読み上げ(&F)\tCtrl + enter";
            // Ctrl+Enter reaches this item through ShortcutKeys, which is why lb1Event ignores
            // Enter when Ctrl is held.
            fastread.ShortcutKeys = Keys.Enter | Keys.Control;
            fastread.ShowShortcutKeys = true;
            fastread.Click += new EventHandler(this.fastread_Click);
            top.DropDownItems.Add(fastread);

            ToolStripMenuItem lastpage = new ToolStripMenuItem();
            lastpage.Text = "続きのページ数を取得(&L)\tCtrl + C";
            lastpage.ShortcutKeys = Keys.C | Keys.Control;
            lastpage.ShowShortcutKeys = true;
            lastpage.Click += new EventHandler(this.lastpage_Click);
            top.DropDownItems.Add(lastpage);

            ToolStripMenuItem connection = new ToolStripMenuItem();
            connection.Text = "関連小説リスト";
            connection.Click += new EventHandler(this.connection_Click);
            top.DropDownItems.Add(connection);

            ToolStripMenuItem write = new ToolStripMenuItem();
            write.Text = "作者小説リスト";
            write.Click += new EventHandler(this.write_Click);
            top.DropDownItems.Add(write);

            ToolStripMenuItem book = new ToolStripMenuItem();
            book.Text = "作者ブックマークリスト";
            book.Click += new EventHandler(this.book_Click);
            top.DropDownItems.Add(book);

            ToolStripMenuItem text = new ToolStripMenuItem();
            text.Text = "作品をテキストで保存(&T)\tCtrl + Space";
            text.ShortcutKeys = Keys.Space | Keys.Control;
            text.ShowShortcutKeys = true;
            text.Click += new EventHandler(this.text_Click);
            top.DropDownItems.Add(text);

            ToolStripMenuItem copy = new ToolStripMenuItem();
            copy.Text = "作品を別のフォルダに移動(&S)\tCtrl + S";
            copy.ShortcutKeys = Keys.S | Keys.Control;
            copy.ShowShortcutKeys = true;
            copy.Click += new EventHandler(this.copy_Click);
            top.DropDownItems.Add(copy);

            ToolStripMenuItem del = new ToolStripMenuItem();
            del.Text = "作品を削除\tDelete";
            del.ShortcutKeys = Keys.Delete;
            del.ShowShortcutKeys = true;
            del.Click += new EventHandler(this.del_Click);
            top.DropDownItems.Add(del);

            ToolStripMenuItem alldel = new ToolStripMenuItem();
            alldel.Text = "タイトルリストをすべて削除\tCtrl + Delete";
            alldel.ShortcutKeys = Keys.Delete | Keys.Control;
            alldel.ShowShortcutKeys = true;
            alldel.Click += new EventHandler(this.alldel_Click);
            top.DropDownItems.Add(alldel);
        }
        
        this.Controls.Add(this.menuStrip1);
        this.MainMenuStrip = this.menuStrip1;
        this.menuStrip1.ResumeLayout(false);
        this.menuStrip1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private void t1_Click(object sender, EventArgs e) {
        MessageBox.Show("「開く」が選択されました。");
    }

    private void read_Click(object sender, EventArgs e) {
        this.read1();
    }

    private void histread_Click(object sender, EventArgs e) {
        this.MarkRead();
    }

    private void pageread_Click(object sender, EventArgs e) {
        this.pageRead1();
    }

    private void fastread_Click(object sender, EventArgs e) {
        this.startRead1();
    }

    private void lastpage_Click(object sender, EventArgs e) {
        this.total();
    }

    private void connection_Click(object sender, EventArgs e) {
        this.KanrenList();
    }

    private void write_Click(object sender, EventArgs e) {
        // fol must be set before writerBookmark, because _writerBookmark1 and MyTimer read it
        // later to choose the writer list.
        this.fol = "1";
        this.writerBookmark();
    }

    private void book_Click(object sender, EventArgs e) {
        this.fol = "2";
        this.writerBookmark();
    }

    private void text_Click(object sender, EventArgs e) {
        this.textsave();
    }

    private void copy_Click(object sender, EventArgs e) {
        this.FolMove();
    }

    private void del_Click(object sender, EventArgs e) {
        this.FolderDelete();
    }

    private void alldel_Click(object sender, EventArgs e) {
        this.allDelete();
    }

    private void exit_Click(object sender, EventArgs e) {
        this.back();
    }
}

/// <summary>
/// Asks for a page number, filled in with the entry's allpage count, then writes the entry, mode 2
/// and the typed text as startup.page to the settings and starts the reader. The text is written as
/// typed, without any check.
/// </summary>
class PageRead : Form {
    private MyForm mf;

    private Label ll1;
    private TextBox tb;
    private Button btn1;
    private Button btn2;

    private string file;

    private string current = Program.folder;
    private IniFile ini;

    private MenuStrip menuStrip1;
    private bool userClosingFlag = true;
    
    public PageRead(MyForm _mf) {
        this.mf = _mf;
        this.SetForm();

        ll1 = new Label();
        ll1.AutoSize = true;
        ll1.Location = new Point(80, 100);
        ll1.Name = "ll1";
        ll1.Size = new Size(620, 30);
        ll1.TabIndex = 0;
        ll1.Text = "page数";
        ll1.TextAlign = ContentAlignment.MiddleCenter;

        tb = new TextBox();
        tb.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
        tb.AutoCompleteSource = AutoCompleteSource.FileSystem;
        tb.Location = new Point(10, 130);
        tb.Name = "tb";
        tb.Size = new Size(620, 30);
        tb.TabIndex = 1;
        tb.ImeMode = ImeMode.Off;
        ini = new IniFile(current + "\\netnovel_setings.ini");
        // The entry path comes from startup.inifile, which SetIni wrote before this dialog opened.
        file = ini["startup", "inifile"];
        ini = new IniFile(file);
        tb.Text = ini["source", "allpage"];

        btn1 = new Button();
        btn1.Location = new Point(400, 180);
        btn1.Name = "btn1";
        btn1.Size = new Size(120, 30);
        btn1.TabIndex = 6;
        btn1.Text = "実行";
        btn1.UseVisualStyleBackColor = true;

        btn2 = new Button();
        btn2.Location = new Point(400, 210);
        btn2.Name = "btn1";
        btn2.Size = new Size(120, 30);
        btn2.TabIndex = 6;
        btn2.Text = "キャンセル";
        btn2.UseVisualStyleBackColor = true;
        
        this.Controls.AddRange(new Control[] { ll1, tb, btn1, btn2 });

        tb.PreviewKeyDown += new PreviewKeyDownEventHandler(this.tbEvent);

        btn1.Click += new EventHandler(this.btn1event);
        btn2.Click += new EventHandler(this.btn2event);
    }

    private void tbEvent(object sender, PreviewKeyDownEventArgs e) {
        if (e.KeyCode == Keys.Escape) {
            this.back();
        }
        if (e.KeyCode == Keys.Return) {
            this.page_read();
        }
    }

    private void btn1event(object sender, EventArgs e) {
        this.page_read();
    }

    private void page_read() {
        tb.ImeMode = ImeMode.Off;
        this.ini = new IniFile(current + "\\netnovel_setings.ini");
        this.ini["startup", "inifile"] = file;
        this.ini["startup", "mode"] = "2";
        this.ini["startup", "page"] = tb.Text;

        string exe = current + "\\netnovel_reading1.exe";
        Execute.kill("URLDownload.exe");
        Execute.start2(exe, "", 1);
        Application.ExitThread();
    }

    private void btn2event(object sender, EventArgs e) {
        this.back();
    }

    /// <summary>
    /// The flag is cleared first, so the close that follows is cancelled in OnFormClosing instead
    /// of ending the program. MyForm.Show brings the list back, and Dispose takes this dialog away.
    /// </summary>
    private void back() {
        userClosingFlag = false;
        mf.Show();
        this.Close();
        this.Dispose();
    }

    private void SetForm() {
        this.Text = "pページ数を指定して読み上げ - NetNovel";
        this.BackColor = Color.Aqua;
        this.FormBorderStyle = FormBorderStyle.Fixed3D;
        this.Width = 640;
        this.Height = 480;
        this.MaximizeBox = true;
        this.Font = new Font("ＭＳ Ｐ明朝", 14);
    }
    /// <summary>
    /// Form.Close reports UserClosing, so a close from back is cancelled while the flag is false,
    /// and the window's close box, with the flag true, ends the message loop.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e) {
        base.OnFormClosing(e);
        if (e.CloseReason == CloseReason.UserClosing) {
            if (!this.userClosingFlag) {
                e.Cancel = true;
            } else {
                Application.ExitThread();
            }
        } else {
            Application.ExitThread();
        }
    }
}

/// <summary>
/// Shows the selected entry's reading history. Choosing a row moves it to the top of the history,
/// writes mode 3 and mark 1 to the settings, and starts the reader.
/// </summary>
class MarkRead : Form {
    private MyForm mf;

    private Label ll1;
    private ListBox lb1;
    private Button btn1;

    private string file;
    /// <summary>
    /// The shown rows joined with CRLF, each followed by one, so a row index is also an index into
    /// its split.
    /// </summary>
    private string buf = "";

    private IniFile ini;

    private MenuStrip menuStrip1;
    private bool userClosingFlag = true;
    private string current = Program.folder;

    public MarkRead(MyForm _mf) {
        this.mf = _mf;
        this.SetForm();
        this.ini = new IniFile(current + "\\netnovel_setings.ini");

        ll1 = new Label();
        ll1.AutoSize = true;
        ll1.Location = new Point(80, 50);
        ll1.Name = "ll1";
        ll1.Size = new Size(620, 30);
        ll1.TabIndex = 0;
        ll1.Text = "履歴一覧";
        ll1.TextAlign = ContentAlignment.MiddleCenter;

        lb1 = new ListBox();
        lb1.Location = new Point(10, 80);
        lb1.Name = "lb1";
        lb1.Size = new Size(620, 350);

        btn1 = new Button();
        btn1.Location = new Point(400, 450);
        btn1.Name = "btn1";
        btn1.Size = new Size(120, 30);
        btn1.TabIndex = 6;
        btn1.Text = "キャンセル";
        btn1.UseVisualStyleBackColor = true;

        this.Controls.AddRange(new Control[] { ll1, lb1, btn1 });
        
        this.add();
        lb1.PreviewKeyDown += new PreviewKeyDownEventHandler(this.lb1Event);
        btn1.Click += new EventHandler(this.btn1event);
    }

    /// <summary>
    /// Reads history keys 1 to 10 from the entry and skips empty ones, so a gap in the keys does
    /// not leave a blank row. When no row is found, nothing is selected and Enter does nothing.
    /// </summary>
    private void add() {
        this.ini = new IniFile(current + "\\netnovel_setings.ini");
        this.file = this.ini["startup", "inifile"];
        this.ini = new IniFile(this.file);
        this.buf = "";
        int count = 0;
        for (int i = 1; i < 11; i++) {
            string str = this.ini["history", i.ToString()];
            if (str != "") {
                count++;
                this.lb1.Items.Add(str);
                this.buf = this.buf + str + "\r\n";
            }
        }
        if (count == 0) {
            return;
        }
        this.lb1.SetSelected(0, true);
        this.lb1.Refresh();
        this.lb1.Focus();
    }

    private void lb1Event(object sender, PreviewKeyDownEventArgs e) {
        if (e.KeyCode == Keys.Escape) {
            this.back();
        }
        if (e.KeyCode == Keys.Return) {
            int idx = this.lb1.SelectedIndex;
            if (idx < 0) {
                return;
            }

            this.ini = new IniFile(current + "\\netnovel_setings.ini");
            this.ini["startup", "mode"] = "3";
            this.ini["startup", "mark"] = "1";

            this.ini = new IniFile(file);
            string[] sp = { "\r\n" };
            string[] array = this.buf.Split(sp, StringSplitOptions.None);
            // For example, if buf is "A\r\nB\r\nC\r\n" and row 1 is chosen, the array is A, B, C
            // and "". B is blanked, the rest are joined, and B goes in front. After trimming, the
            // text is "B\r\nA\r\n\r\nC", which is written to keys 1 to 3 as B, A and C, and the
            // keys after them are emptied.
            string tmp = array[idx];
            array[idx] = "";
            this.buf = string.Join("\r\n", array);
            this.buf = tmp + "\r\n" + this.buf;
            this.buf = this.buf.TrimEnd();
            // RemoveEmptyEntries drops the blanked slot, so the chosen item appears only once.
            array = this.buf.Split(sp, StringSplitOptions.RemoveEmptyEntries);
            int n = array.Length;
            if (n > 10) {
                n = 10;
            }
            // All ten keys are written, so keys past the last item are emptied rather than left
            // with old values.
            for (int i = 0; i < 10; i++) {
                this.ini["history", (i + 1).ToString()] = i < n ? array[i] : "";
            }

            string exe = current + "\\netnovel_reading1.exe";
            Execute.kill("URLDownload.exe");
            Execute.start2(exe, "", 1);
            Application.ExitThread();
        }
    }

    private void btn1event(object sender, EventArgs e) {
        this.back();
    }

    private void back() {
        userClosingFlag = false;
        mf.Show();
        this.Close();
        this.Dispose();
    }

    private void SetForm() {
        this.Text = "履歴から読み上げ - NetNovel";
        this.BackColor = Color.Aqua;
        this.FormBorderStyle = FormBorderStyle.Fixed3D;
        this.Width = 640;
        this.Height = 480;
        this.MaximizeBox = true;
        this.Font = new Font("ＭＳ Ｐ明朝", 14);
    }

    /// <summary>
    /// Same close rules as PageRead: a close started by back is cancelled, and any other close ends
    /// the message loop.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e) {
        base.OnFormClosing(e);
        if (e.CloseReason == CloseReason.UserClosing) {
            if (!this.userClosingFlag) {
                e.Cancel = true;
            } else {
                Application.ExitThread();
            }
        } else {
            Application.ExitThread();
        }
    }
}
