/*
 * Runs the main window of a novel reading program as four pages on one form: a title list built
 * from data\*.ini, a keyword list parsed from a downloaded page, a text list built from
 * text\*.ini, and a folder-select button. Only one page is visible at a time. Tab and Shift+Tab
 * move around a ring of pages, and each switch rebuilds the menu strip. Actions either write a
 * handoff into the shared settings ini, start a separate program and exit, or hide this form and
 * open a modal dialog that later calls back into Show or SearchBack. Downloads run in a helper
 * process that writes tool\tmp.html, and a 500 ms timer polls for that file and dispatches on lv
 * to the next step.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

/// <summary>
/// All page state lives in fields shared by every handler. ini is reassigned by nearly every method
/// and points at whichever file was opened last, so code that writes through ini after calling
/// another method relies on that method having left it on the right file. startRead1 relies on
/// SetIni leaving it on the settings ini, for example.
/// </summary>
class MyForm : Form
{
    
    private Label ll1,ll2,ll3;
    /// <summary>
    /// The three lists share one position and size. Only their Visible flags decide which one is on
    /// screen.
    /// </summary>
    private ListBox lb1,lb2,lb3;
    private Button bt1;
    /// <summary>
    /// lv is the download-wait state that MyTimer reads. 0 means nothing is pending, and each
    /// download sets its own code before starting the timer.
    /// </summary>
    private int idx, lv, swc;
    /// <summary>
    /// li1 to li3 hold the row each list selects after it is reloaded. li2 is never assigned in
    /// this class, so the keyword list selects its first row.
    /// </summary>
    private int li1, li2, li3;
    
    /// <summary>
    /// Every path in this class is built from this folder: data, text, storage, tool, wav and the
    /// settings ini.
    /// </summary>
    private string current     = Program.folder;
    private string filename    = Program.filename;
    private string URLPath     = Program.folder + "\\tool\\URLDownload.exe";
    private string iniPath     = Program.folder + "\\netnovel_setings.ini";
    private string exePath     = Program.folder + "\\netnovel_reading1.exe";
    private string exePath2    = Program.folder + "\\netnovel_reading2.exe";
    /// <summary>
    /// files1 and files3 hold the ini path behind each row of lb1 and lb3, in row order, so
    /// SelectedIndex indexes them directly. After _add2, files2 holds the download target behind
    /// each lb2 row.
    /// </summary>
    private string[] files1    = null;
    private string[] files2    = null;
    private string[] files3    = null;
    private string buf = "";
    private string html= "";
    private string item= "";
    private string fol = "";
    private IniFile ini;
    private MenuStrip menuStrip1;
    /// <summary>
    /// Polls for download completion. Every download step starts it, and every follow-up step stops
    /// it.
    /// </summary>
    private System.Timers.Timer timer;
    
    /// <summary>
    /// Builds the three list pages and the folder-select button on one form, only one visible at a
    /// time. When started with sw "3", the text list is shown first.
    /// </summary>
    public MyForm()
    {
        SetForm();
        SetMenu1();
        SetTimer();
        
        // The startup section of the settings ini is the handoff area shared with the reading
        // programs. A non-numeric index value makes Int32.Parse throw a FormatException here.
        ini  = new IniFile(iniPath);
        
        // sw "1" restores the title-list row and sw "3" the text-list row. The index is the one
        // SetIni or SetIni3 wrote when a reader was last launched.
        if( Program.sw == "1" ){
            li1 = Int32.Parse(ini["startup", "index"]);
        }
        if( Program.sw == "3" ){
            li3 = Int32.Parse(ini["startup", "index"]);
        }
        
        // All three labels sit at the same point. As with the lists, only visibility tells them
        // apart.
        ll1 = new Label();
        ll1.AutoSize = true;
        ll1.Location = new Point(80, 20);
        ll1.Size     = new Size(200, 30);
        ll1.Text     = "title一覧";
        
        lb1          = new ListBox();
        lb1.Location = new Point(10, 50);
		lb1.Name     = "lb1";
        lb1.Size     = new Size(620, 350);
        
        ll2 = new Label();
        ll2.AutoSize = true;
        ll2.Location = new Point(80, 20);
        ll2.Size     = new Size(200, 30);
        ll2.Text     = "keyword一覧";
        ll2.Visible  = false;
        
        lb2          = new ListBox();
        lb2.Location = new Point(10, 50);
		lb2.Name     = "lb1";
        lb2.Size     = new Size(620, 350);
        lb2.Visible  = false;
        // This placeholder row stays until _add2 clears the list. On a new day that can be well
        // after the form is shown.
        lb2.Items.Add("データを取得中、しばらくお待ちください");
        lb2.SetSelected(0, true);
        lb2.Refresh();
        lb2.Focus();
        
        ll3 = new Label();
        ll3.AutoSize = true;
        ll3.Location = new Point(80, 20);
        ll3.Size     = new Size(200, 30);
        ll3.Text     = "text一覧";
        ll3.Visible  = false;
        
        lb3          = new ListBox();
        lb3.Location = new Point(10, 50);
		lb3.Name     = "lb1";
        lb3.Size     = new Size(620, 350);
        lb3.Visible  = false;
        
        // The button is the only control on the folder page. Pressing Return or Space on it opens
        // the folder picker through select4.
        bt1          = new Button();
		bt1.Location = new Point(625, 37);
		bt1.Name     = "bt1";
		bt1.Size     = new Size(75, 23);
		bt1.TabIndex = 6;
		bt1.Text     = "folderの参照";
		bt1.UseVisualStyleBackColor = true;
        bt1.Visible  = false;

        // Every control is added once here. Switching pages only toggles Visible and never adds or
        // removes a list.
        Controls.AddRange(new System.Windows.Forms.Control[] {ll1,lb1,ll2,lb2,ll3,lb3,bt1});
        
        // add2 may only start a download and return. In that case list 2 is filled later by the
        // timer, after the constructor has finished.
        add1();
        add2();
        add3();
        
        // back3 runs after add3, so the text page opens with its list already filled and li3
        // selected.
        if( Program.sw == "3" ){
            back3();
        }
        
        // startup switch and index are reset only after the lists have used them, so the next
        // launch starts from the first row unless something writes them again.
        ini = new IniFile(iniPath);
        ini["startup", "switch"] = "0";
        ini["startup", "index"]  = "0";
        
		// Keys are not routed through the form first. Each page's keys go to the PreviewKeyDown
		// handler of its own list or button.
		this.KeyPreview = false;
        
		// PreviewKeyDown fires before the control handles the key, so Tab and the arrow keys reach
		// these handlers instead of being consumed by focus or list navigation.
		lb1.PreviewKeyDown += new PreviewKeyDownEventHandler( lb1Event );
		lb2.PreviewKeyDown += new PreviewKeyDownEventHandler( lb2Event );
		lb3.PreviewKeyDown += new PreviewKeyDownEventHandler( lb3Event );
        bt1.PreviewKeyDown += new PreviewKeyDownEventHandler( bt1Event );
        
        
    }
    
    ///<summary>
    ///タイマーの設定
    ///</summary>
    public void SetTimer()
    {
        // The timer is created stopped. Nothing polls until a download step calls Start.
        this.timer = new System.Timers.Timer();
        // With SynchronizingObject set to the form, Elapsed is marshalled onto the form's thread,
        // so MyTimer can update list boxes and open dialogs directly.
        this.timer.SynchronizingObject = this;
        this.timer.Elapsed  += new  System.Timers.ElapsedEventHandler( MyTimer );
        this.timer.Interval = 500;  // 500ミリ秒
        this.timer.AutoReset = true;          // 継続してタイマーを実行するならTrue
        
    }
    /// <summary>
    /// Runs every 500 ms while a download is pending and acts as a small state machine keyed on lv.
    /// The appearance of tool\tmp.html is the only sign that the download helper has finished. lv
    /// is set back to 0 before each follow-up step, so later ticks cannot start the same step twice
    /// while it is still running.
    /// </summary>
    public void MyTimer( object sender , System.Timers.ElapsedEventArgs e )
    {
        // Every step waits on this one path, so only one download can be awaited at a time.
        // Starting another download changes lv and replaces the earlier wait.
        string stat = current + "\\tool\\tmp.html";
        
        // The checks are separate ifs run in this order, not an else-if chain. A step that sets a
        // new lv, such as _total moving to 3 or _writerBookmark1 to 13, is tested again in the
        // same tick. It waits only because that step has already deleted tmp.html before starting
        // the next download.
        if( lv == 1 ){
            if( System.IO.File.Exists( stat ) ){
                lv = 0;
                _total();
            }
        }
        if( lv == 3 ){
            if( System.IO.File.Exists( stat ) ){
                lv = 0;
                __total();
            }
        }
		if( lv == 11 ){
            if( System.IO.File.Exists( stat ) ){
                lv = 0;
                _KanrenList();
            }
        }
		if( lv == 12 ){
            if( System.IO.File.Exists( stat ) ){
                lv = 0;
                _writerBookmark1();
            }
        }
        // lv 13 is shared by the writer list and the bookmark list. fol, set by the menu handler
        // ("1" or "2"), decides which dialog opens.
        if( lv == 13 ){
            if( System.IO.File.Exists( stat ) ){
                lv = 0;
                if( fol == "1" ){
                    _writer2();
                } else {
                    _bookmark2();
                }
            }
        }
        // lv 2 is the daily keyword download started by add2. _add2 moves tmp.html to
        // keyword.html, so the file is gone by the next tick.
        if( lv == 2 ){
            if( System.IO.File.Exists( stat ) ){
                lv = 0;
                _add2();
            }
        }
        // lv 22 follows KeywordSearch. Unlike the page-count steps, _KeywordSearch leaves tmp.html
        // in place.
        if( lv == 22 ){
            if( System.IO.File.Exists( stat ) ){
                lv = 0;
                _KeywordSearch();
            }
        }
        
    }
    
    ///<summary>
    ///フォームの設定
    ///</summary>
    private void SetForm() {
        // 初期設定
        this.Text            = "タイトル一覧 - NetNovel";
        this.BackColor       = Color.Aqua;
        // A Fixed3D border turns off resizing by dragging the edges, although MaximizeBox still
        // shows the maximize button.
        this.FormBorderStyle = FormBorderStyle.Fixed3D;
        this.Width           = 640;
        this.Height          = 480;
        this.MaximizeBox     = true;
        // The form font is ambient, so labels, lists and the button inherit it because they set no
        // font of their own.
        this.Font            = new Font("ＭＳ Ｐ明朝", 14);
    }
    
    ///<summary>
    ///終了時の処理
    ///</summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // The base call runs first so any FormClosing handlers still see the event. ExitThread
        // then ends this thread's message loop.
        base.OnFormClosing(e);
        Application.ExitThread();
    }

    ///<summary>
    ///リスト１に書き込む
    ///</summary>
    public void add1(){
        // Rows follow the order Directory.GetFiles returns, and files1 keeps that same order, so
        // row i and files1[i] refer to the same work.
        files1 = Directory.GetFiles(current + "\\data", "*.ini");
        lb1.Items.Clear();
        // An empty data folder leaves the list empty and skips the selection below, so li1 is not
        // applied.
        if( files1.Length == 0 ){
            return;
        }
        
        // BeginUpdate and EndUpdate hold redrawing until every row is added, instead of repainting
        // once per item.
        lb1.BeginUpdate();
        IniFile ini;
        foreach( string f in files1 ){
            ini  = new IniFile(f);
            // Row text is title(type allpage page) writer. Title Foo, type T, allpage 12 and
            // writer Bar give "Foo(T 12page) Bar".
            lb1.Items.Add( ini["source", "title"] + "(" + ini["source", "type"] + " " + ini["source", "allpage"] + "page) " + ini["source", "writer"] );
        }
        
        lb1.EndUpdate();
        // li1 must be a valid row index here, otherwise selection fails. The delete and move paths
        // adjust it before calling this.
        lb1.SetSelected(li1, true);
        lb1.Refresh();
        lb1.Focus();
    }

    ///<summary>
    ///リスト２に書き込む
    ///</summary>
    private void add2(){
        DateTime d = DateTime.Now; //現在の日付と時刻
        string today = d.ToString("yyyy/MM/dd");           //文字列に変換して今日の日付を求める
        ini = new IniFile(iniPath);
        
        // When today's date is already recorded, keyword.html from an earlier run is parsed
        // directly, and no download or timer is started.
        if( ini["startup", "date"] == today ){
            _add2();
            return;
        }
        
        string URL = ini["keyword", "URL"];
        // Any running helper is stopped first, so only one download writes tmp.html at a time. The
        // same pattern appears before every download below.
        Execute.kill("URLDownload.exe");
        Execute.process( URLPath , URL , 1 ,  0);
        // lv 2 makes MyTimer call _add2 once tmp.html appears.
        lv = 2;
        this.timer.Start();
        
    }
    
    /// <summary>
    /// Builds the keyword list. Outside add2 it is only reached from the timer once a fresh
    /// tmp.html exists. When the stored date is not today, the download becomes keyword.html and
    /// today's date is recorded, so later starts on the same day reuse the cached page and do not
    /// download again.
    /// </summary>
    private void _add2(){
        DateTime d = DateTime.Now;                         //現在の日付と時刻
        string today = d.ToString("yyyy/MM/dd");           //文字列に変換して今日の日付を求める
        ini = new IniFile(iniPath);
        
        // Only a new day's download replaces keyword.html. When the date already matches, the
        // existing file is parsed as is.
        if( ini["startup", "date"] != today ){
            // The timer is stopped here rather than in MyTimer. The same-day path from add2 never
            // started it.
            this.timer.Stop();
            lv = 0;
            
            ini["startup", "date"] = today;
            
            SetFile.delete( current + "\\keyword.html");
            SetFile.fMove( current + "\\tool\\tmp.html", current + "\\keyword.html");
        }
        string fileName = current + "\\keyword.html";
        // Each step below is driven by patterns from the keyword section of the settings ini.
        // files2 ends up with one string per matched aTag entry.
        string html     = SetFile.ReadTextFile( fileName );
        html            = Analyze.html(      html );
        html            = Analyze.StrTags(   html    , ini["keyword", "page"]   );
        html            = Analyze.html(      html );
        files2          = Analyze.GetTags(   html    , ini["keyword", "aTag"]   );
        
        lb2.Items.Clear();
        lb2.ClearSelected();
        lb2.BeginUpdate();
        
        int num = 0;
        foreach( string f in files2 ){
            // aSearch and aReplace must turn each entry into "label,target". items[0] becomes the
            // row text and items[1] overwrites the entry in files2, so files2[i] is the download
            // target for row i. A result "Fantasy,/k/3" shows Fantasy and stores /k/3. An entry
            // without a comma makes items[1] throw.
            string str2 = Regex.Replace( f, ini["keyword", "aSearch"], ini["keyword", "aReplace"]);
            string[] items = str2.Split(',');
            lb2.Items.Add( items[0] );
            files2[num] = items[1];
            num++;
        }
        lb2.EndUpdate();
        lb2.SetSelected(li2, true);
        lb2.Refresh();
        lb2.Focus();
        // The sound plays only after the list is filled and focused, as an audible sign that the
        // keyword page is ready.
        scr.PlaySound0(Program.folder + "\\wav\\s02.wav");
        
    }
    
    /// <summary>
    /// Lists the text works as "title(allpage)". Like add1, an empty folder leaves the list empty.
    /// </summary>
    public void add3(){
        files3 = Directory.GetFiles(current + "\\text", "*.ini");
        lb3.Items.Clear();
        if( files3.Length == 0 ){
            return;
        }
        
        // ClearSelected drops the previous selection before reloading, so only li3 ends up
        // selected.
        lb3.ClearSelected();
        lb3.BeginUpdate();
        IniFile ini;
        foreach( string f in files3 ){
            ini  = new IniFile(f);
            // Text rows show title(allpage) with no type or writer. Title Foo with 12 pages gives
            // "Foo(12)".
            lb3.Items.Add( ini["source", "title"] + "(" + ini["source", "allpage"] + ")" );
        }
        
        lb3.EndUpdate();
        lb3.SetSelected(li3, true);
        lb3.Refresh();
        lb3.Focus();
    }
    
    //-------------------------
    //リスト１用のイベントハンドラ
    private void lb1Event( object sender, PreviewKeyDownEventArgs e ){
        // Escape ends the whole program through back and does not return to another page.
        if(e.KeyCode == Keys.Escape){
            back();
            return;
        }
        // Modifier combinations are checked before the plain key. The plain Return test ignores
        // modifiers and would also catch Ctrl+Return. The same order holds for Ctrl+Delete before
        // Delete and Shift+Tab before Tab.
        if( e.Control && e.KeyCode == Keys.Return){
            startRead1();
            return;
        }
        if( e.KeyCode == Keys.Return){
            read1();
            return;
        }
        if( e.Control && e.KeyCode == Keys.P){
            pageRead1();
            return;
        }
        if( e.Control && e.KeyCode == Keys.M ){
            MarkRead();
            return;
        }
        if( e.Control && e.KeyCode == Keys.C){
            total();
            return;
        }
        if( e.Control && e.KeyCode == Keys.Delete){
            allDelete();
            return;
        }
        if( e.KeyCode == Keys.Delete){
            FolderDelete();
            return;
        }
        // From the title page, Shift+Tab goes to the folder page and Tab to the keyword page. With
        // the other handlers this forms the ring title, keyword, text, folder and back to title.
        if( e.Shift && e.KeyCode == Keys.Tab){
            back4();
            return;
        }
        if( e.KeyCode == Keys.Tab){
            back2();
            return;
        }
    }
    
    //-------------------------
    //画面切り替え用のメソッド
    private void back1(){
        // Each back method rebuilds the menu for its page and then shows only its own label and
        // control.
        this.Text = "タイトル一覧 - NetNovel";
        SetMenu1();
        ll1.Visible = true;
        lb1.Visible = true;
        ll2.Visible = false;
        lb2.Visible = false;
        ll3.Visible = false;
        lb3.Visible = false;
        bt1.Visible = false;
    }
    
    //-------------------------
    //使用メソッド
    private void SetIni(){
        // num is not checked here. Callers must ensure a row is selected, because files1[num] is
        // read directly.
        int num = lb1.SelectedIndex;
        ini = new IniFile(iniPath);
        ini["startup", "switch"] = "0";
        // index lets the constructor reselect this row when the program is next started with sw
        // "1".
        ini["startup", "index"]  = num.ToString();
        ini["startup", "inifile"]= files1[num];
        // mode 1 is the default. startRead1, pageRead1 and MarkRead change it to 2 afterwards
        // through ini, which still points at the settings file.
        ini["startup", "mode"]   = "1";
        ini["startup", "page"]   = "1";
        ini["startup", "cursor"] = "0";
    }
    
    /// <summary>
    /// Plain reading writes the mode 1 handoff, starts the first reading program and then exits
    /// this program through back.
    /// </summary>
    private void read1(){
        int num = lb1.SelectedIndex;
        if( num < 0 ){
            return;
        }
        SetIni();
        Execute.start2( exePath, "" , 1);
        back();
    }
    private void startRead1(){
        int num = lb1.SelectedIndex;
        if( num < 0 ){
            return;
        }
        
        SetIni();
        ini["startup", "mode"] = "2";
        Execute.start2( exePath, "" , 1);
        back();
    }
    
    private void pageRead1(){
        int num = lb1.SelectedIndex;
        if( num < 0 ){
            return;
        }
        
        SetIni();
        ini["startup", "mode"] = "2";
        
        // The form hides before the modal dialog opens. The dialog receives this form and returns
        // through Show.
        this.Hide();
        PageRead frm = new PageRead(this);
        frm.ShowDialog();
    }
    
    private void MarkRead(){

        int num = lb1.SelectedIndex;
        if( num < 0 ){
            return;
        }
        
        SetIni();
        ini["startup", "mode"] = "2";
        
        this.Hide();
        MarkRead frm = new MarkRead(this);
        frm.ShowDialog();
    }
    
    /// <summary>
    /// Starts the page-count refresh for the selected work. It remembers the row in li1 and waits
    /// at lv 1 for the download.
    /// </summary>
    private void total(){
        int num = lb1.SelectedIndex;
        if( num < 0 ){
            return;
        }
        li1 = num;
        ini = new IniFile(files1[num]);
        
        Execute.kill("URLDownload.exe");
        // The work's own ini supplies the page to download. The selected row is fixed in li1 so
        // later steps write back to the same work.
        Execute.process( URLPath , ini["source","URL"] , 1 ,  0);
        scr.PlaySound0(Program.folder + "\\wav\\b1.wav");
        
        lv = 1;
        this.timer.Start();
    }
    
    /// <summary>
    /// First stage of the page-count refresh (lv 1). It reads the work's page, stores the author in
    /// the work's ini and starts a second download of the info page whose URL is cut from the same
    /// page. It then waits at lv 3. tmp.html is deleted after reading so that the lv 3 wait only
    /// sees the next download.
    /// </summary>
    private void _total(){
        this.timer.Stop();
        string tmpfile = current + "\\tool\\tmp.html";
        string str     = SetFile.ReadTextFile( tmpfile );
        SetFile.delete( tmpfile );
        ini = new IniFile(iniPath);
        // Both values are cut with the same method. A Match pattern picks a fragment, then the
        // matching Search and Replace patterns rewrite it.
        str = Analyze.html( str );
        
        string writer       = Analyze.StrTags(   str     , ini["page", "nameMatch"]);
        writer              = Regex.Replace( writer, ini["page", "nameSearch"], ini["page", "nameReplace"]);
        // The lazy patterns strip each tag and entity on its own, so "<b>Name</b>&nbsp;" becomes
        // "Name".
        writer              = Regex.Replace( writer, @"<.*?>|&.*?;", "");
        string URL          = Analyze.StrTags(  str, ini["page", "infoMatch"]);
        // The rewritten fragment is the address of the info page that holds the page count, and it
        // becomes the next download target.
        URL = Regex.Replace( URL, ini["page", "infoSearch"], ini["page", "infoReplace"]);
        
        // li1 was fixed in total() when the download started, so the result is written to the work
        // that was selected then, even if the selection has moved since.
        ini = new IniFile(files1[li1]);
        ini["source", "writer"] = writer;
        Execute.kill("URLDownload.exe");
        Execute.process( URLPath , URL , 1 ,  0);
        lv = 3;
        this.timer.Start();
        
    }
    /// <summary>
    /// Second stage (lv 3). It extracts the page count and saves it as allpage, then reloads list 1
    /// so the new count shows.
    /// </summary>
    private void __total(){
        this.timer.Stop();
        string tmpfile      = current + "\\tool\\tmp.html";
        string str          = SetFile.ReadTextFile( tmpfile );
        SetFile.delete( tmpfile );
        ini = new IniFile(iniPath);
        str = Analyze.html( str );
        
        string num      = Analyze.StrTags(    str     , ini["page", "countMatch"]);
        num             = Regex.Replace( num, ini["page", "countSearch"], ini["page", "countReplace"]);
        // Tags, entities and thousands separators are stripped, so "1,234" becomes "1234". A work
        // marked 短編 has no count and is stored as 1 page.
        num             = Regex.Replace( num, @"<.*?>|&.*?;|,", "");
        if( num == "短編" ){
            num = "1";
        }
        
        ini = new IniFile(files1[li1]);
        // The count is stored as text exactly as the patterns leave it. add1 then shows it in the
        // row text and reselects li1.
        ini["source", "allpage"] = num;
        add1();
        scr.PlaySound0(Program.folder + "\\wav\\s02.wav");
        // The count is also spoken, so 1234 is read out as "1234page".
        scr.speaking( num + "page" );
    }
    
    /// <summary>
    /// Moves the selected work's folder to a user-chosen location. The copy comes first. The ini
    /// file and the source folder are deleted only after the copy has not thrown. On a failed copy
    /// or a "No", nothing is removed.
    /// </summary>
    private void FolMove(){
        int num = lb1.SelectedIndex;
        if( num < 0 ){
            return;
        }
        // The moved row is remembered so add1 can select the row now in its place.
        li1     = num;
        
        // When the last row is being moved, the remembered index steps back by one, so add1 can
        // still select a row that exists after the list shrinks.
        if( li1 >= lb1.Items.Count-1 && li1 > 0 ){
            li1--;
        }
        string filename = Path.GetFileNameWithoutExtension( files1[num] );
        string folname  = Path.GetDirectoryName(   files1[num] );
        // The destination comes from a folder dialog before the confirmation, so the question can
        // show both full paths.
        string fol2     = SetDialog.folder();
        // Both paths end in the ini's base name. For data\abc.ini chosen into D:\x, the folder
        // data\abc is copied to D:\x\abc and the ini to D:\x\abc.ini.
        folname         = folname + "\\" + filename;
        fol2            = fol2.TrimEnd('\\') + "\\" + filename;
        DialogResult result = MessageBox.Show(folname + "を" + fol2 + "へ移動してもよろしいですか？",
        "質問",
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Warning,
        MessageBoxDefaultButton.Button1);

        if (result == DialogResult.Yes) {
            
            try{
                SetFile.CopyDirectory( folname, fol2 );
                File.Copy( files1[num], fol2 + ".ini", true );
            } catch {
                // An OK-only message box returns OK, so a failed copy always returns here, and the
                // source ini and folder are left untouched.
                result = MessageBox.Show( "移動できませんでした。", 
                "質問",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button2);
                if(result == DialogResult.OK){
                    return;
                }
            }
            
        } else {
            return;
        }
        
        SetFile.delete(files1[num]);
        SetFile.DeleteDirectory( folname );
        
        add1();
        scr.PlaySound0(Program.folder + "\\wav\\s02.wav");
    }

    /// <summary>
    /// Files the selected work under storage\&lt;fol&gt;. The .ini file and the folder of the same
    /// base name move separately. Each move's failure is swallowed, so one failing does not stop
    /// the other, and the list is reloaded either way.
    /// </summary>
    private void FolderMove(){
        int num     = lb1.SelectedIndex;
        if( num < 0 ){
            return;
        }
        li1         = num;
        // As in FolMove, moving the last row steps li1 back one, so add1 selects the row that
        // becomes last.
        if( li1 >= lb1.Items.Count-1 && li1 > 0 ){
            li1--;
        }
        string str1 = files1[num];
        // The work keeps its file name under storage\fol. data\abc.ini with fol "kagyou" goes to
        // storage\kagyou\abc.ini, and its folder goes to storage\kagyou\abc.
        string str2 = current + "\\storage\\" + fol + "\\" + Path.GetFileName( files1[num]);
        
        try{
            // File.Move throws when the target already exists or the source is missing. The empty
            // catch swallows that, so the folder move below still runs.
            File.Move( str1, str2 );
        } catch{}
        
        // Dropping the extension gives the work's folder path, so data\abc.ini becomes data\abc.
        str1 = Path.ChangeExtension( str1, null );
        str2 = Path.ChangeExtension( str2, null );
        
        try{
            Directory.Move( str1, str2 );
        } catch{}
        
        add1();
        scr.PlaySound0(Program.folder + "\\wav\\s02.wav");
    }
    
    private void FolderOpen(){
        // The handoff is the reading handoff plus the storage subfolder taken from fol. The
        // storage program then starts and this program exits.
        SetIni();
        ini["startup", "storage"] = fol;
        Execute.start2( current + "\\netnovel_storage.exe", "" , 1);
        back();
    }
    
    /// <summary>
    /// Deletes one work: its ini file and, if present, the folder of the same base name.
    /// </summary>
    private void FolderDelete(){
        int num = lb1.SelectedIndex;
        if( num < 0 ){
            return;
        }
        
        DialogResult result = MessageBox.Show("このタイトルを削除しますか？", 
        "質問",
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Warning,
        MessageBoxDefaultButton.Button2);

        if (result == DialogResult.Yes) {
            
            // With 5 rows, deleting row 4 leaves li1 at 3. Deleting row 2 keeps li1 at 2, which
            // then shows the work that followed.
            li1 = num;
            
            // After deleting the last row, the selection index steps back one so add1 selects a
            // row that still exists.
            if( li1 == lb1.Items.Count-1 && li1 > 0 ){
                li1--;
            }
            
            string str = files1[num];
            
            FileInfo file = new FileInfo(str);
            if (file.Exists != false) {
                // FileInfo.Delete throws on read-only files, so the attribute is cleared first.
                if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                        file.Attributes = FileAttributes.Normal;
                }
                file.Delete();
            }
            
            str = Path.ChangeExtension( str, null );
            // A work that never had a folder only loses its ini file.
            if( Directory.Exists( str ) ){
                SetFile.DeleteDirectory( str );
            }
            
            add1();
            scr.PlaySound0(Program.folder + "\\wav\\s02.wav");
        } else {
            return;
        }
    }
    
    /// <summary>
    /// Empties the data folder, files first and then subfolders recursively, and clears list 1 to
    /// match.
    /// </summary>
    private void allDelete(){

        DialogResult result = MessageBox.Show("タイトル一覧をすべて削除しますか？", 
        "質問",
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Warning,
        MessageBoxDefaultButton.Button2);

        if (result == DialogResult.Yes) {
            
            // Only the contents of data are removed. The folder itself stays, so add1 can still
            // list it later.
            DirectoryInfo InstallDir = new DirectoryInfo(current + "\\data");
            
            foreach (FileInfo file in InstallDir.EnumerateFiles())
                file.Delete();
            
            // Delete(true) removes each subfolder together with everything inside it.
            foreach (DirectoryInfo dir in InstallDir.EnumerateDirectories())
                dir.Delete(true);
            
            foreach (DirectoryInfo dir in InstallDir.EnumerateDirectories())
                dir.Delete(true);
            
            // The list is cleared directly rather than reloaded through add1, since the folder is
            // now empty.
            lb1.Items.Clear();
            lb1.ClearSelected();
        } else {
            return;
        }

    }
    
    /// <summary>
    /// Downloads the selected work's page and opens the related-novel dialog when it arrives (lv
    /// 11).
    /// </summary>
    private void KanrenList(){
        int num      = lb1.SelectedIndex;
        if( num < 0 ){
            return;
        }
        ini          = new IniFile(files1[num]);
        
        Execute.kill("URLDownload.exe");
        Execute.process( URLPath , ini["source","URL"] , 1 ,  0);
        
        // lv 11 makes MyTimer open the related-novel dialog once tmp.html appears.
        lv = 11;
        this.timer.Start();
    }
    
    private void _KanrenList(){
        this.timer.Stop();
        lv = 0;
        // Unlike _total and _writerBookmark1, tmp.html is not deleted before the dialog opens.
        this.Hide();
        Kanren frm = new Kanren(this);
        frm.ShowDialog();
    }
    
    /// <summary>
    /// Downloads the selected work's page as the first step toward the writer or bookmark list. fol
    /// must already be "1" or "2".
    /// </summary>
    private void writerBookmark(){
        int num      = lb1.SelectedIndex;
        if( num < 0 ){
            return;
        }
        ini          = new IniFile(files1[num]);
        
        Execute.kill("URLDownload.exe");
        Execute.process( URLPath , ini["source","URL"] , 1 ,  0);
        
        lv = 12;
        this.timer.Start();
    }
    
    /// <summary>
    /// Finds the author link on the downloaded work page. It stores the link and the id from it,
    /// then downloads either the writer list (fol "1") or the bookmark list (any other fol) for
    /// that id, and waits at lv 13.
    /// </summary>
    private void _writerBookmark1(){
        this.timer.Stop();
        ini = new IniFile(iniPath);
        string tmpfile      = current + "\\tool\\tmp.html";
        string str          = SetFile.ReadTextFile( tmpfile );
        SetFile.delete( tmpfile );
        str              = Analyze.html( str );
        
        // The first match of the wbm match pattern is taken, then rewritten by search and replace
        // into the author link that is saved as wbm URL.
        str = Analyze.GetTag(      str     , ini["wbm","match"], 0);
        str = Regex.Replace( str, ini["wbm","search"], ini["wbm","replace"]);
        ini["wbm","URL"] = str;
        string[] list    = str.Split( '/' );
        ini["wbm","id"]  = list[3];
        if( fol == "1" ){
            str = ini["writer", "URL"] + list[3] + "/";
        } else {
            str = ini["bookmark", "URL"] + list[3] + "/";
        }
        Execute.kill("URLDownload.exe");
        // The list address is the configured writer or bookmark base URL followed by the id and a
        // slash.
        Execute.process( URLPath , str , 0 ,  0);
        lv = 13;
        this.timer.Start();
    }
    
    private void _writer2(){
        // The timer stops before the dialog opens. The writer and bookmark dialogs differ only in
        // the class they create.
        this.timer.Stop();
        lv = 0;
        this.Hide();
        Writer frm = new Writer(this);
        frm.ShowDialog();
    }
    private void _bookmark2(){
        this.timer.Stop();
        lv = 0;
        this.Hide();
        Bookmark frm = new Bookmark(this);
        frm.ShowDialog();
    }
    
    private void textsave(){
        int num = lb1.SelectedIndex;
        if( num < 0 ){
            return;
        }
        SetIni();
        // switch and index are written as 0 after SetIni, so this handoff does not carry the
        // selected row's index as reading does.
        ini["startup", "switch"] = "0";
        ini["startup", "index"]  = "0";
        // This dialog opens without hiding the form first, unlike the read and search dialogs.
        TextSave frm = new TextSave(this);
        frm.ShowDialog();
    }

    //-------------------------
    //リスト２用のイベントハンドラ
    private void lb2Event( object sender, PreviewKeyDownEventArgs e ){
        if(e.KeyCode == Keys.Escape){
            back();
        }
        // Return or Right downloads the page behind the selected keyword. The dialog opens only
        // once that download lands, at lv 22.
        if(e.KeyCode == Keys.Return || e.KeyCode == Keys.Right){
            KeywordSearch();
            return;
        }
        // Space opens the free search dialog straight away, without a download.
        if(e.KeyCode == Keys.Space){
            AllSearch();
            return;
        }
        if( e.Control && e.KeyCode == Keys.P){
            pageSearch();
            return;
        }
        // Shift+Tab returns to the title page and Tab goes on to the text page.
        if( e.Shift && e.KeyCode == Keys.Tab){
            back1();
            return;
        }
        if( e.KeyCode == Keys.Tab){
            back3();
            return;
        }
    }
    
    //-------------------------
    //画面切り替え用のメソッド
    private void back2(){
        this.Text = "キーワード検索 - NetNovel";
        SetMenu2();
        ll2.Visible = true;
        lb2.Visible = true;
        ll1.Visible = false;
        lb1.Visible = false;
        ll3.Visible = false;
        lb3.Visible = false;
        bt1.Visible = false;
    }

    //-------------------------
    //キーワード検索用
    private void KeywordSearch(){
        int num = lb2.SelectedIndex;
        if( num < 0 ){
            return;
        }
        Execute.kill("URLDownload.exe");
        // files2[num] is the target that _add2 cut from the keyword entry, not the row text.
        Execute.process( URLPath , files2[num] , 1 ,  0);
        lv = 22;
        this.timer.Start();
    }
    
    private void _KeywordSearch(){
        this.timer.Stop();
        // The timer is stopped before the dialog opens. lv was already set to 0 by MyTimer.
        this.Hide();
        KeywordSearch frm = new KeywordSearch(this);
        frm.ShowDialog();
    }
    
    //
    //全件検索
    //
    private void AllSearch(){
        this.Hide();
        AllSearch frm = new AllSearch(this);
        frm.ShowDialog();
    }
    
    private void pageSearch(){
        int num = lb2.SelectedIndex;
        if( num < 0 ){
            return;
        }
        ini = new IniFile(iniPath);
        // The page search dialog reads its starting target from pagesearch URL1. This form stays
        // visible while the dialog is open.
        ini["pagesearch", "URL1"]  = files2[num];
        PageSearch frm = new PageSearch(this);
        frm.ShowDialog();
    }

    
    public void AllSearchKekka(){
        // Opens the keyword result dialog the same way as _KeywordSearch, but it starts no
        // download and does not touch the timer.
        this.Hide();
        KeywordSearch frm = new KeywordSearch(this);
        frm.ShowDialog();
    }
    
    /// <summary>
    /// Every dialog returns through Show. Under Mono a dialog that is disposed rather than closed
    /// leaves the form it disabled disabled, so Show enables it again.
    /// </summary>
    public new void Show(){
        // new hides Form.Show instead of overriding it, so this version runs only when called
        // through a MyForm reference.
        Enabled = true;
        base.Show();
    }
    
    /// <summary>
    /// Called when a sub-dialog returns. t 1 reloads the title list in case the dialog changed it.
    /// </summary>
    public void SearchBack(int t = 0){
        if(t==1){
            add1();
        }
        // Focus returns to the keyword list whatever t is, even when the title list was reloaded.
        lb2.Focus();
    }

    //-------------------------
    //リスト３用のイベントハンドラ
    private void lb3Event( object sender, PreviewKeyDownEventArgs e ){
        if(e.KeyCode == Keys.Escape){
            back();
            return;
        }
        // Same ordering as lb1Event: Ctrl+Return is tested before Return, and Ctrl+Delete before
        // Delete.
        if( e.Control && e.KeyCode == Keys.Return){
            startRead3();
            return;
        }
        if( e.KeyCode == Keys.Return){
            read3();
            return;
        }
        if( e.Control && e.KeyCode == Keys.P){
            pageRead3();
            return;
        }
        if( e.Control && e.KeyCode == Keys.M ){
            MarkRead3();
            return;
        }
        if( e.Control && e.KeyCode == Keys.Delete){
            allDelete3();
            return;
        }
        if( e.KeyCode == Keys.Delete){
            FolderDelete3();
            return;
        }
        // Shift+Tab returns to the keyword page and Tab goes on to the folder page.
        if( e.Shift && e.KeyCode == Keys.Tab){
            back2();
            return;
        }
        if( e.KeyCode == Keys.Tab){
            back4();
            return;
        }
    }
    
    //-------------------------
    //画面切り替え用のメソッド
    private void back3(){
        this.Text = "テキスト一覧 - NetNovel";
        SetMenu3();
        ll3.Visible = true;
        lb3.Visible = true;
        ll1.Visible = false;
        lb1.Visible = false;
        ll2.Visible = false;
        lb2.Visible = false;
        bt1.Visible = false;
    }
    
    /// <summary>
    /// Same handoff as SetIni, but for the text list, and read by the second reading program.
    /// </summary>
    private void SetIni3(){
        int num = lb3.SelectedIndex;
        ini = new IniFile(iniPath);
        ini["startup", "switch"] = "0";
        ini["startup", "index"]  = num.ToString();
        // files3 supplies the ini path, so the reader opens a text work built by select4 rather
        // than a downloaded title.
        ini["startup", "inifile"]= files3[num];
        ini["startup", "mode"]   = "1";
        ini["startup", "page"]   = "1";
        ini["startup", "cursor"] = "0";
    }
    
    private void read3(){
        int num = lb3.SelectedIndex;
        if( num < 0 ){
            return;
        }
        SetIni3();
        // The text list starts the second reading program, and then this program exits.
        Execute.start2( exePath2, "" , 1);
        back();
    }
    private void startRead3(){
        int num = lb3.SelectedIndex;
        if( num < 0 ){
            return;
        }
        
        SetIni3();
        ini["startup", "mode"] = "2";
        Execute.start2( exePath2, "" , 1);
        back();
    }
    
    private void pageRead3(){
        int num = lb3.SelectedIndex;
        if( num < 0 ){
            return;
        }
        
        SetIni3();
        ini["startup", "mode"] = "2";
        
        this.Hide();
        PageRead3 frm = new PageRead3(this);
        frm.ShowDialog();
    }
    
    private void MarkRead3(){

        int num = lb3.SelectedIndex;
        if( num < 0 ){
            return;
        }
        
        SetIni3();
        ini["startup", "mode"] = "2";
        
        this.Hide();
        MarkRead3 frm = new MarkRead3(this);
        frm.ShowDialog();
    }

    /// <summary>
    /// Same as FolderDelete, but for the text list and the text folder.
    /// </summary>
    private void FolderDelete3(){
        int num = lb3.SelectedIndex;
        if( num < 0 ){
            return;
        }
        
        DialogResult result = MessageBox.Show("このタイトルを削除しますか？", 
        "質問",
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Warning,
        MessageBoxDefaultButton.Button2);

        if (result == DialogResult.Yes) {
            
            li3 = num;
            
            // Same rule as FolderDelete: deleting the last row steps li3 back one, so add3 selects
            // a row that still exists.
            if( li3 == lb3.Items.Count-1 && li3 > 0 ){
                li3--;
            }
            
            string str = files3[num];
            
            FileInfo file = new FileInfo(str);
            if (file.Exists != false) {
                if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                        file.Attributes = FileAttributes.Normal;
                }
                file.Delete();
            }
            
            str = Path.ChangeExtension( str, null );
            if( Directory.Exists( str ) ){
                SetFile.DeleteDirectory( str );
            }
            
            add3();
            scr.PlaySound0(Program.folder + "\\wav\\s02.wav");
        } else {
            return;
        }
    }
    
    /// <summary>
    /// Same as allDelete, but for the text folder and list 3.
    /// </summary>
    private void allDelete3(){

        DialogResult result = MessageBox.Show("タイトル一覧をすべて削除しますか？", 
        "質問",
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Warning,
        MessageBoxDefaultButton.Button2);

        if (result == DialogResult.Yes) {
            
            // Only the contents of text are removed. The folder itself stays for add3 and select4.
            DirectoryInfo InstallDir = new DirectoryInfo(current + "\\text");
            
            foreach (FileInfo file in InstallDir.EnumerateFiles())
                file.Delete();
            
            foreach (DirectoryInfo dir in InstallDir.EnumerateDirectories())
                dir.Delete(true);
            
            foreach (DirectoryInfo dir in InstallDir.EnumerateDirectories())
                dir.Delete(true);
            
            lb3.Items.Clear();
            lb3.ClearSelected();
        } else {
            return;
        }

    }

    //-------------------------
    //ボタン４用のイベントハンドラ
    private void bt1Event( object sender, PreviewKeyDownEventArgs e ){
        if(e.KeyCode == Keys.Escape){
            Application.ExitThread();
        }
        // Return or Space opens the folder picker and registers the chosen folder as a text work.
        if( e.KeyCode == Keys.Return || e.KeyCode == Keys.Space ){
            select4();
        }
        if( e.Shift && e.KeyCode == Keys.Tab){
            back3();
            return;
        }
        if( e.KeyCode == Keys.Tab){
            // Shift+Tab goes back to the text page and Tab wraps around to the title page.
            back1();
            return;
        }
    }
    
    //-------------------------
    //画面切り替え用のメソッド
    private void back4(){
        this.Text = "フォルダ選択 - NetNovel";
        SetMenu4();
        // The folder page shows the button with no label, and its menu offers only exit and page
        // switching.
        bt1.Visible = true;
        ll1.Visible = false;
        lb1.Visible = false;
        ll2.Visible = false;
        lb2.Visible = false;
        ll3.Visible = false;
        lb3.Visible = false;
    }
    
    //-------------------------
    //終了用のメソッド
    private void back(){
        // The download helper is stopped first, so a pending download does not keep running after
        // the program ends.
        Execute.kill("URLDownload.exe");
        Application.ExitThread();
    }
    
    //-------------------------
    //使用メソッド
    private void select4(){
        string filename = SetDialog.folder();
        // The ini is built as plain text with CRLF line ends: a source section with title, path,
        // allpage, page 1 and cursor 0, followed by an empty history section.
        string buf = "[source]\r\n";
            buf = buf + "title=" + Path.GetFileName( filename ) + "\r\n";
            buf = buf + "path="  + filename + "\r\n";
        // GetFiles counts only files directly in the chosen folder, not in its subfolders, so a
        // folder holding 12 page files gives allpage=12.
        string[] files = Directory.GetFiles( filename );
            buf = buf + "allpage=" + files.Length.ToString() + "\r\n";
            buf = buf + "page=1\r\n";
            buf = buf + "cursor=0\r\n";
            buf = buf + "[history]\r\n";
        // The ini is named after the folder, so a chosen folder Foo becomes text\Foo.ini with
        // title Foo.
        SetFile.sSave( current + "\\text\\" + Path.GetFileName( filename ) + ".ini", buf );
        
        // The text list is reloaded and shown right away, so the new work appears as soon as the
        // folder is chosen.
        add3();
        back3();
        lb3.Focus();
    }
    
    //-------------------------
    //メニュー
    //
    private void SetMenu1(){
        // Each page switch replaces the whole strip, removing the old one before adding the new
        // one, so only one menu strip is ever on the form.
        Controls.Remove( menuStrip1 );
        menuStrip1 = new MenuStrip();
        // Layout is suspended for both the form and the strip while items are added, then resumed
        // once at the end.
        SuspendLayout();
        menuStrip1.SuspendLayout();
        
        //第１階層に表示される見出し
        ToolStripMenuItem leve0 = new ToolStripMenuItem();
        leve0.Text = "top(&T)";
        menuStrip1.Items.Add(leve0);
        //第３階層１項目目
        ToolStripMenuItem leve2 = new ToolStripMenuItem();
        // The key after the tab is display text only. The key itself is handled in lb1Event.
        leve2.Text = "読み上げ(&R)\tenter";
        leve2.Click += new EventHandler(read_Click);
        leve0.DropDownItems.Add(leve2);
        //第３階層２項目目
        ToolStripMenuItem leve3 = new ToolStripMenuItem();
        leve3.Text = "しおりから読み上げ(&M)\tCtrl + M";
        leve3.Click += new EventHandler(histread_Click);
        leve0.DropDownItems.Add(leve3);
        //第３階層３項目目
        ToolStripMenuItem leve4 = new ToolStripMenuItem();
        leve4.Text = "ページを指定して読み上げ(&P)\tCtrl + P";
        leve4.Click += new EventHandler(pageread_Click);
        leve0.DropDownItems.Add(leve4);
        //第３階層４項目目
        ToolStripMenuItem leve5 = new ToolStripMenuItem();
        leve5.Text = "初めから読み上げ(&F)\tCtrl + enter";
        leve5.Click += new EventHandler(fastread_Click);
        leve0.DropDownItems.Add(leve5);
        //第３階層５項目目
        ToolStripMenuItem leve67 = new ToolStripMenuItem();
        leve67.Text = "続きのページ数を取得(&L)\tCtrl + C";
        leve67.Click += new EventHandler(lastpage_Click);
        leve0.DropDownItems.Add(leve67);
        //第３階層６項目目
        ToolStripMenuItem leve68 = new ToolStripMenuItem();
        leve68.Text = "関連小説リスト";
        leve68.Click += new EventHandler(connection_Click);
        leve0.DropDownItems.Add(leve68);
        //第３階層７項目目
        ToolStripMenuItem leve6 = new ToolStripMenuItem();
        leve6.Text = "作者小説リスト";
        leve6.Click += new EventHandler(write_Click);
        leve0.DropDownItems.Add(leve6);
        //第３階層７項目目
        ToolStripMenuItem leve7 = new ToolStripMenuItem();
        leve7.Text = "作者ブックマークリスト";
        leve7.Click += new EventHandler(book_Click);
        leve0.DropDownItems.Add(leve7);
        //第３階層８項目目
        ToolStripMenuItem leve69 = new ToolStripMenuItem();
        leve69.Text = "作品をテキストで保存(&T)\tCtrl + Space";
        // Unlike the other entries, this one binds its key, so Ctrl+Space works only while menu 1
        // is on the form.
        leve69.ShortcutKeys = System.Windows.Forms.Keys.Space | System.Windows.Forms.Keys.Control;
        leve69.ShowShortcutKeys = true;
        leve69.Click += new EventHandler(text_Click);
        leve0.DropDownItems.Add(leve69);
        //第３階層９項目目
        ToolStripMenuItem leve8 = new ToolStripMenuItem();
        leve8.Text = "作品を別のフォルダに移動(&S)\tCtrl + S";
        // Ctrl+S is bound here rather than in lb1Event, so the move is reachable by key only from
        // the title page.
        leve8.ShortcutKeys = System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control;
        leve8.ShowShortcutKeys = true;
        leve8.Click += new EventHandler(copy_Click);
        leve0.DropDownItems.Add(leve8);
        //第３階層１０項目目
        ToolStripMenuItem leve9 = new ToolStripMenuItem();
        leve9.Text = "作品を削除\tDelete";
        leve9.Click += new EventHandler(del_Click);
        leve0.DropDownItems.Add(leve9);
        //第３階層１１項目目
        ToolStripMenuItem leve10 = new ToolStripMenuItem();
        leve10.Text = "タイトルリストをすべて削除\tCtrl + Delete";
        leve10.Click += new EventHandler(alldel_Click);
        leve0.DropDownItems.Add(leve10);
        
        //第３階層１２項目目
        ToolStripMenuItem leve11 = new ToolStripMenuItem();
        // Each entry in this submenu sets fol to a storage subfolder name and calls FolderMove.
        // "all" is a subfolder name like the others.
        leve11.Text = "作品を連載フォルダに移動";
        leve0.DropDownItems.Add(leve11);
        //第４階層
        ToolStripMenuItem leve12 = new ToolStripMenuItem();
        leve12.Text = "all";
        leve12.Click += new EventHandler(all1_Click);
        leve11.DropDownItems.Add(leve12);
        ToolStripMenuItem leve13 = new ToolStripMenuItem();
        leve13.Text = "ア行";
        leve13.Click += new EventHandler(agyo1_Click);
        leve11.DropDownItems.Add(leve13);
        ToolStripMenuItem leve14 = new ToolStripMenuItem();
        leve14.Text = "か行";
        leve14.Click += new EventHandler(kagyo1_Click);
        leve11.DropDownItems.Add(leve14);
        ToolStripMenuItem leve15 = new ToolStripMenuItem();
        leve15.Text = "さ行";
        leve15.Click += new EventHandler(sagyo1_Click);
        leve11.DropDownItems.Add(leve15);
        ToolStripMenuItem leve16 = new ToolStripMenuItem();
        leve16.Text = "た行";
        leve16.Click += new EventHandler(tagyo1_Click);
        leve11.DropDownItems.Add(leve16);
        ToolStripMenuItem leve17 = new ToolStripMenuItem();
        leve17.Text = "な行";
        leve17.Click += new EventHandler(nagyo1_Click);
        leve11.DropDownItems.Add(leve17);
        ToolStripMenuItem leve18 = new ToolStripMenuItem();
        leve18.Text = "は行";
        leve18.Click += new EventHandler(hagyo1_Click);
        leve11.DropDownItems.Add(leve18);
        ToolStripMenuItem leve19 = new ToolStripMenuItem();
        leve19.Text = "ま行";
        leve19.Click += new EventHandler(magyo1_Click);
        leve11.DropDownItems.Add(leve19);
        ToolStripMenuItem leve20 = new ToolStripMenuItem();
        leve20.Text = "や行";
        leve20.Click += new EventHandler(yagyo1_Click);
        leve11.DropDownItems.Add(leve20);
        ToolStripMenuItem leve21 = new ToolStripMenuItem();
        leve21.Text = "ら行";
        leve21.Click += new EventHandler(ragyo1_Click);
        leve11.DropDownItems.Add(leve21);
        ToolStripMenuItem leve22 = new ToolStripMenuItem();
        leve22.Text = "わ行";
        leve22.Click += new EventHandler(wagyo1_Click);
        leve11.DropDownItems.Add(leve22);
        ToolStripMenuItem leve23 = new ToolStripMenuItem();
        leve23.Text = "0-9";
        leve23.Click += new EventHandler(number1_Click);
        leve11.DropDownItems.Add(leve23);
        ToolStripMenuItem leve24 = new ToolStripMenuItem();
        leve24.Text = "a-z";
        leve24.Click += new EventHandler(eigo1_Click);
        leve11.DropDownItems.Add(leve24);
        
        //第３階層１３項目目
        ToolStripMenuItem leve25 = new ToolStripMenuItem();
        // These entries set the same subfolder names in fol but open the storage program through
        // FolderOpen instead of moving the work.
        leve25.Text = "連載フォルダを開く";
        leve0.DropDownItems.Add(leve25);
        //第４階層
        ToolStripMenuItem leve26 = new ToolStripMenuItem();
        leve26.Text = "all";
        leve26.Click += new EventHandler(all3_Click);
        leve25.DropDownItems.Add(leve26);
        ToolStripMenuItem leve27 = new ToolStripMenuItem();
        leve27.Text = "ア行";
        leve27.Click += new EventHandler(agyo3_Click);
        leve25.DropDownItems.Add(leve27);
        ToolStripMenuItem leve28 = new ToolStripMenuItem();
        leve28.Text = "か行";
        leve28.Click += new EventHandler(kagyo3_Click);
        leve25.DropDownItems.Add(leve28);
        ToolStripMenuItem leve29 = new ToolStripMenuItem();
        leve29.Text = "さ行";
        leve29.Click += new EventHandler(sagyo3_Click);
        leve25.DropDownItems.Add(leve29);
        ToolStripMenuItem leve30 = new ToolStripMenuItem();
        leve30.Text = "た行";
        leve30.Click += new EventHandler(tagyo3_Click);
        leve25.DropDownItems.Add(leve30);
        ToolStripMenuItem leve31 = new ToolStripMenuItem();
        leve31.Text = "な行";
        leve31.Click += new EventHandler(nagyo3_Click);
        leve25.DropDownItems.Add(leve31);
        ToolStripMenuItem leve32 = new ToolStripMenuItem();
        leve32.Text = "は行";
        leve32.Click += new EventHandler(hagyo3_Click);
        leve25.DropDownItems.Add(leve32);
        ToolStripMenuItem leve33 = new ToolStripMenuItem();
        leve33.Text = "ま行";
        leve33.Click += new EventHandler(magyo3_Click);
        leve25.DropDownItems.Add(leve33);
        ToolStripMenuItem leve34 = new ToolStripMenuItem();
        leve34.Text = "や行";
        leve34.Click += new EventHandler(yagyo3_Click);
        leve25.DropDownItems.Add(leve34);
        ToolStripMenuItem leve35 = new ToolStripMenuItem();
        leve35.Text = "ら行";
        leve35.Click += new EventHandler(ragyo3_Click);
        leve25.DropDownItems.Add(leve35);
        ToolStripMenuItem leve36 = new ToolStripMenuItem();
        leve36.Text = "わ行";
        leve36.Click += new EventHandler(wagyo3_Click);
        leve25.DropDownItems.Add(leve36);
        ToolStripMenuItem leve37 = new ToolStripMenuItem();
        leve37.Text = "0-9";
        leve37.Click += new EventHandler(number3_Click);
        leve25.DropDownItems.Add(leve37);
        ToolStripMenuItem leve38 = new ToolStripMenuItem();
        leve38.Text = "a-z";
        leve38.Click += new EventHandler(eigo3_Click);
        leve25.DropDownItems.Add(leve38);
        
        //第３階層１４項目目
        ToolStripMenuItem leve51 = new ToolStripMenuItem();
        leve51.Text = "終了(&X)\tEscape";
        leve51.Click += new EventHandler(exit_Click);
        leve0.DropDownItems.Add(leve51);
        
        //第２階層１項目目
        ToolStripMenuItem leve60 = new ToolStripMenuItem();
        // The page-switch menu is identical on all four pages and calls the same back methods that
        // Tab uses.
        leve60.Text = "移動(&M)";
        menuStrip1.Items.Add(leve60);
        //第３階層３項目目
        ToolStripMenuItem leve61 = new ToolStripMenuItem();
        leve61.Text = "タイトル一覧へ";
        leve61.Click += new EventHandler(tl1_Click);
        leve60.DropDownItems.Add(leve61);
        //第３階層１項目目
        ToolStripMenuItem leve62 = new ToolStripMenuItem();
        leve62.Text = "キーワード検索へ";
        leve62.Click += new EventHandler(kw_Click);
        leve60.DropDownItems.Add(leve62);
        //第３階層２項目目
        ToolStripMenuItem leve63 = new ToolStripMenuItem();
        leve63.Text = "テキスト一覧へ";
        leve63.Click += new EventHandler(tl3_Click);
        leve60.DropDownItems.Add(leve63);
        //第３階層２項目目
        ToolStripMenuItem leve64 = new ToolStripMenuItem();
        leve64.Text = "フォルダ選択へ";
        leve64.Click += new EventHandler(fs_Click);
        leve60.DropDownItems.Add(leve64);
        
        

        Controls.Add( menuStrip1 );
        // MainMenuStrip points at the new strip so the form's menu keys go to it and not to the
        // removed one.
        MainMenuStrip = menuStrip1;
        menuStrip1.ResumeLayout(false);
        menuStrip1.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
        
    }
    
    private void tl1_Click(object sender, EventArgs e){
        back1();
    }
    private void kw_Click(object sender, EventArgs e){
        back2();
    }
    private void tl3_Click(object sender, EventArgs e){
        back3();
    }
    private void fs_Click(object sender, EventArgs e){
        back4();
    }
    /// <summary>
    /// fol doubles as the storage subfolder name here. It is the same field that write_Click and
    /// book_Click set to "1" or "2".
    /// </summary>
    private void number1_Click(object sender, EventArgs e){
        fol = "0-9";
        swc = 1;
        // Moves the selected title into storage\0-9. swc is set alongside fol but is not read
        // anywhere in this class.
        FolderMove();
    }
    private void eigo1_Click(object sender, EventArgs e){
        fol = "a-z";
        swc = 1;
        FolderMove();
    }
    private void all1_Click(object sender, EventArgs e){
        fol = "all";
        swc = 1;
        FolderMove();
    }
    private void agyo1_Click(object sender, EventArgs e){
        fol = "agyou";
        swc = 1;
        FolderMove();
    }
    private void kagyo1_Click(object sender, EventArgs e){
        fol = "kagyou";
        swc = 1;
        FolderMove();
    }
    private void sagyo1_Click(object sender, EventArgs e){
        fol = "sagyou";
        swc = 1;
        FolderMove();
    }
    private void tagyo1_Click(object sender, EventArgs e){
        fol = "tagyou";
        swc = 1;
        FolderMove();
    }
    private void nagyo1_Click(object sender, EventArgs e){
        fol = "nagyou";
        swc = 1;
        FolderMove();
    }
    private void hagyo1_Click(object sender, EventArgs e){
        fol = "hagyou";
        swc = 1;
        FolderMove();
    }
    private void magyo1_Click(object sender, EventArgs e){
        fol = "magyou";
        swc = 1;
        FolderMove();
    }
    private void yagyo1_Click(object sender, EventArgs e){
        fol = "yagyou";
        swc = 1;
        FolderMove();
    }
    private void ragyo1_Click(object sender, EventArgs e){
        fol = "ragyou";
        swc = 1;
        FolderMove();
    }
    private void wagyo1_Click(object sender, EventArgs e){
        fol = "wagyou";
        swc = 1;
        FolderMove();
    }
    
    private void number2_Click(object sender, EventArgs e){
        fol = "0-9";
        swc = 2;
        FolderMove();
    }
    private void eigo2_Click(object sender, EventArgs e){
        fol = "a-z";
        swc = 2;
        FolderMove();
    }
    private void all2_Click(object sender, EventArgs e){
        fol = "all";
        swc = 2;
        FolderMove();
    }
    private void agyo2_Click(object sender, EventArgs e){
        fol = "agyou";
        swc = 2;
        FolderMove();
    }
    private void kagyo2_Click(object sender, EventArgs e){
        fol = "kagyou";
        swc = 2;
        FolderMove();
    }
    private void sagyo2_Click(object sender, EventArgs e){
        fol = "sagyou";
        swc = 2;
        FolderMove();
    }
    private void tagyo2_Click(object sender, EventArgs e){
        fol = "tagyou";
        swc = 2;
        FolderMove();
    }
    private void nagyo2_Click(object sender, EventArgs e){
        fol = "nagyou";
        swc = 2;
        FolderMove();
    }
    private void hagyo2_Click(object sender, EventArgs e){
        fol = "hagyou";
        swc = 2;
        FolderMove();
    }
    private void magyo2_Click(object sender, EventArgs e){
        fol = "magyou";
        swc = 2;
        FolderMove();
    }
    private void yagyo2_Click(object sender, EventArgs e){
        fol = "yagyou";
        swc = 2;
        FolderMove();
    }
    private void ragyo2_Click(object sender, EventArgs e){
        fol = "ragyou";
        swc = 2;
        FolderMove();
    }
    private void wagyo2_Click(object sender, EventArgs e){
        fol = "wagyou";
        swc = 2;
        FolderMove();
    }
    
    /// <summary>
    /// The storage program reads the chosen subfolder from startup storage, written by FolderOpen.
    /// </summary>
    private void number3_Click(object sender, EventArgs e){
        fol = "0-9";
        FolderOpen();
    }
    private void eigo3_Click(object sender, EventArgs e){
        fol = "a-z";
        FolderOpen();
    }
    private void all3_Click(object sender, EventArgs e){
        fol = "all";
        FolderOpen();
    }
    private void agyo3_Click(object sender, EventArgs e){
        fol = "agyou";
        FolderOpen();
    }
    private void kagyo3_Click(object sender, EventArgs e){
        fol = "kagyou";
        FolderOpen();
    }
    private void sagyo3_Click(object sender, EventArgs e){
        fol = "sagyou";
        FolderOpen();
    }
    private void tagyo3_Click(object sender, EventArgs e){
        fol = "tagyou";
        FolderOpen();
    }
    private void nagyo3_Click(object sender, EventArgs e){
        fol = "nagyou";
        FolderOpen();
    }
    private void hagyo3_Click(object sender, EventArgs e){
        fol = "hagyou";
        FolderOpen();
    }
    private void magyo3_Click(object sender, EventArgs e){
        fol = "magyou";
        FolderOpen();
    }
    private void yagyo3_Click(object sender, EventArgs e){
        fol = "yagyou";
        FolderOpen();
    }
    private void ragyo3_Click(object sender, EventArgs e){
        fol = "ragyou";
        FolderOpen();
    }
    private void wagyo3_Click(object sender, EventArgs e){
        fol = "wagyou";
        FolderOpen();
    }
    
    private void t1_Click(object sender, EventArgs e){
        MessageBox.Show("「開く」が選択されました。");
    }
    private void read_Click(object sender, EventArgs e){
        read1();
    }
    private void histread_Click(object sender, EventArgs e){
        MarkRead();
    }
    private void pageread_Click(object sender, EventArgs e){
        pageRead1();
    }
    private void fastread_Click(object sender, EventArgs e){
        startRead1();
    }
    private void lastpage_Click(object sender, EventArgs e){
        total();
    }
    private void connection_Click(object sender, EventArgs e){
        KanrenList();
    }
    /// <summary>
    /// fol "1" selects the writer list in _writerBookmark1 and _writer2. Any other value leads to
    /// the bookmark list.
    /// </summary>
    private void write_Click(object sender, EventArgs e){
        fol = "1";
        writerBookmark();
    }
    private void book_Click(object sender, EventArgs e){
        fol = "2";
        writerBookmark();
    }
    private void text_Click(object sender, EventArgs e){
        textsave();
    }
    private void copy_Click(object sender, EventArgs e){
        FolMove();
    }
    private void del_Click(object sender, EventArgs e){
        FolderDelete();
    }
    private void alldel_Click(object sender, EventArgs e){
        allDelete();
    }
    
    
    private void SetMenu2(){
        Controls.Remove( menuStrip1 );
        menuStrip1 = new MenuStrip();
        SuspendLayout();
        menuStrip1.SuspendLayout();
        
        //第１階層に表示される見出し
        ToolStripMenuItem leve0 = new ToolStripMenuItem();
        leve0.Text = "top(&T)";
        menuStrip1.Items.Add(leve0);
        //第２階層１項目目
        ToolStripMenuItem leve1 = new ToolStripMenuItem();
        // Search start downloads the page behind the selected keyword, exactly as Return or Right
        // does in lb2Event.
        leve1.Text = "検索開始(&S)\tenter";
        leve1.Click += new EventHandler(sear_Click);
        leve0.DropDownItems.Add(leve1);
        //第２階層２項目目
        ToolStripMenuItem leve2 = new ToolStripMenuItem();
        // Space in lb2Event and this entry both open the free search dialog.
        leve2.Text = "キーワードを指定して検索(&A)\tSpace";
        leve2.Click += new EventHandler(aSear_Click);
        leve0.DropDownItems.Add(leve2);
        //第２階層１項目目
        ToolStripMenuItem leve5 = new ToolStripMenuItem();
        leve5.Text = "移動(&M)";
        menuStrip1.Items.Add(leve5);
        //第３階層３項目目
        ToolStripMenuItem leve6 = new ToolStripMenuItem();
        leve6.Text = "タイトル一覧へ";
        leve6.Click += new EventHandler(tl1_Click);
        leve5.DropDownItems.Add(leve6);
        //第３階層１項目目
        ToolStripMenuItem leve7 = new ToolStripMenuItem();
        leve7.Text = "キーワード検索へ";
        leve7.Click += new EventHandler(kw_Click);
        leve5.DropDownItems.Add(leve7);
        //第３階層２項目目
        ToolStripMenuItem leve3 = new ToolStripMenuItem();
        leve3.Text = "テキスト一覧へ";
        leve3.Click += new EventHandler(tl3_Click);
        leve5.DropDownItems.Add(leve3);
        //第３階層２項目目
        ToolStripMenuItem leve4 = new ToolStripMenuItem();
        leve4.Text = "フォルダ選択へ";
        leve4.Click += new EventHandler(fs_Click);
        leve5.DropDownItems.Add(leve4);

        
        

        Controls.Add( menuStrip1 );
        MainMenuStrip = menuStrip1;
        menuStrip1.ResumeLayout(false);
        menuStrip1.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
        
    }
    
    private void sear_Click(object sender, EventArgs e){
        KeywordSearch();
    }
    private void pSear_Click(object sender, EventArgs e){
    }
    private void aSear_Click(object sender, EventArgs e){
        AllSearch();
    }
    
    
    
    //
    //メニュー-３
    //
    private void SetMenu3(){
        Controls.Remove( menuStrip1 );
        menuStrip1 = new MenuStrip();
        SuspendLayout();
        menuStrip1.SuspendLayout();
        //第１階層に表示される見出し
        ToolStripMenuItem leve0 = new ToolStripMenuItem();
        leve0.Text = "top(&T)";
        menuStrip1.Items.Add(leve0);
        //第２階層１項目目
        ToolStripMenuItem leve1 = new ToolStripMenuItem();
        // The text page's read entries mirror menu 1 but call the list 3 methods, which start the
        // second reading program.
        leve1.Text = "読み上げ(&R)\tenter";
        leve1.Click += new EventHandler(tr3_Click);
        leve0.DropDownItems.Add(leve1);
        //第２階層２項目目
        ToolStripMenuItem leve2 = new ToolStripMenuItem();
        leve2.Text = "しおりから読み上げ(&M)\tCtrl + M";
        leve2.Click += new EventHandler(mr3_Click);
        leve0.DropDownItems.Add(leve2);
        //第２階層３項目目
        ToolStripMenuItem leve3 = new ToolStripMenuItem();
        leve3.Text = "ページを指定して読み上げ(&R)\tCtrl + P";
        leve3.Click += new EventHandler(pr3_Click);
        leve0.DropDownItems.Add(leve3);
        //第２階層４項目目
        ToolStripMenuItem leve4 = new ToolStripMenuItem();
        leve4.Text = "初めから読み上げ(&R)\tCtrl + enter";
        leve4.Click += new EventHandler(sr3_Click);
        leve0.DropDownItems.Add(leve4);
        //第２階層５項目目
        ToolStripMenuItem leve7 = new ToolStripMenuItem();
        leve7.Text = "作品を削除\tDelete";
        leve7.Click += new EventHandler(del3_Click);
        leve0.DropDownItems.Add(leve7);
        //第２階層６項目目
        ToolStripMenuItem leve8 = new ToolStripMenuItem();
        leve8.Text = "テキストリストをすべて削除\tCtrl + Delete";
        leve8.Click += new EventHandler(alldel3_Click);
        leve0.DropDownItems.Add(leve8);
        
        //第２階層１項目目
        ToolStripMenuItem leve5 = new ToolStripMenuItem();
        leve5.Text = "移動(&M)";
        menuStrip1.Items.Add(leve5);
        //第３階層３項目目
        ToolStripMenuItem leve6 = new ToolStripMenuItem();
        leve6.Text = "タイトル一覧へ";
        leve6.Click += new EventHandler(tl1_Click);
        leve5.DropDownItems.Add(leve6);
        //第３階層１項目目
        ToolStripMenuItem leve9 = new ToolStripMenuItem();
        leve9.Text = "キーワード検索へ";
        leve9.Click += new EventHandler(kw_Click);
        leve5.DropDownItems.Add(leve9);
        //第３階層２項目目
        ToolStripMenuItem leve10 = new ToolStripMenuItem();
        leve10.Text = "テキスト一覧へ";
        leve10.Click += new EventHandler(tl3_Click);
        leve5.DropDownItems.Add(leve10);
        //第３階層２項目目
        ToolStripMenuItem leve11 = new ToolStripMenuItem();
        leve11.Text = "フォルダ選択へ";
        leve11.Click += new EventHandler(fs_Click);
        leve5.DropDownItems.Add(leve11);

        Controls.Add( menuStrip1 );
        MainMenuStrip = menuStrip1;
        menuStrip1.ResumeLayout(false);
        menuStrip1.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
        
    }
    
    //-------------------------
    //メニュー
    //
    private void SetMenu4(){
        Controls.Remove( menuStrip1 );
        menuStrip1 = new MenuStrip();
        SuspendLayout();
        menuStrip1.SuspendLayout();
        //第１階層に表示される見出し
        ToolStripMenuItem leve0 = new ToolStripMenuItem();
        leve0.Text = "top(&T)";
        menuStrip1.Items.Add(leve0);
        //第２階層１項目目
        ToolStripMenuItem leve1 = new ToolStripMenuItem();
        // Exit goes through back, so the download helper is stopped before the thread ends.
        leve1.Text = "終了(&X)\tEscape";
        leve1.Click += new EventHandler(exit_Click);
        leve0.DropDownItems.Add(leve1);
        ToolStripMenuItem leve2 = new ToolStripMenuItem();
        leve2.Text = "移動(&M)";
        menuStrip1.Items.Add(leve2);
        //第３階層３項目目
        ToolStripMenuItem leve3 = new ToolStripMenuItem();
        leve3.Text = "タイトル一覧へ";
        leve3.Click += new EventHandler(tl1_Click);
        leve2.DropDownItems.Add(leve3);
        //第３階層１項目目
        ToolStripMenuItem leve4 = new ToolStripMenuItem();
        leve4.Text = "キーワード検索へ";
        leve4.Click += new EventHandler(kw_Click);
        leve2.DropDownItems.Add(leve4);
        //第３階層２項目目
        ToolStripMenuItem leve5 = new ToolStripMenuItem();
        leve5.Text = "テキスト一覧へ";
        leve5.Click += new EventHandler(tl3_Click);
        leve2.DropDownItems.Add(leve5);
        //第３階層２項目目
        ToolStripMenuItem leve6 = new ToolStripMenuItem();
        leve6.Text = "フォルダ選択へ";
        leve6.Click += new EventHandler(fs_Click);
        leve2.DropDownItems.Add(leve6);

        Controls.Add( menuStrip1 );
        MainMenuStrip = menuStrip1;
        menuStrip1.ResumeLayout(false);
        menuStrip1.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
        
    }
    
    

    
    private void tRead_Click(object sender, EventArgs e){
    }
    private void exit_Click(object sender, EventArgs e){
        back();
    }
    /// <summary>
    /// The text-page handlers only forward to the list 3 methods. Any selection check happens
    /// there.
    /// </summary>
    private void tr3_Click(object sender, EventArgs e){
        read3();
    }
    private void mr3_Click(object sender, EventArgs e){
        MarkRead3();
    }
    private void pr3_Click(object sender, EventArgs e){
        pageRead3();
    }
    private void sr3_Click(object sender, EventArgs e){
        startRead3();
    }
    private void del3_Click(object sender, EventArgs e){
        FolderDelete3();
    }
    private void alldel3_Click(object sender, EventArgs e){
        allDelete3();
    }
    
    
}
