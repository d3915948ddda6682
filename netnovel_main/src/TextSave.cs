/// <summary>
/// Shows a dialog for saving a novel's text, filled in from the story INI file whose path is stored
/// under startup/inifile in the main settings file. When the user runs it, the title, URL, page
/// range and save mode are written into the main settings file under "textsave", and one of two
/// helper programs is started. Control then goes back to the main form. The ini field is reused:
/// the constructor opens the main settings to find the story file, add() reopens ini on that story
/// file, and down() reopens the main settings. Leaving through back() clears userClosingFlag so
/// that OnFormClosing does not end the application thread, while closing the window any other way
/// calls ExitThread.
/// </summary>
class TextSave : System.Windows.Forms.Form {	//テキスト保存
    MyForm mf;
    System.Windows.Forms.Label ll1 , ll2 ,ll3 ,ll4 ,ll5;
    System.Windows.Forms.TextBox tb1 , tb2 , tb3 , tb4;
    System.Windows.Forms.ListBox lb;
    System.Windows.Forms.Button b1  , b2;
    string file;
    IniFile ini;
    System.Timers.Timer timer;
    /// <summary>
    /// Stays true until back() clears it. OnFormClosing reads it to decide whether a user close
    /// ends the application thread.
    /// </summary>
    bool userClosingFlag = true;
    /// <summary>
    /// Base folder for the main settings file and the tool subfolder; every path in this class is
    /// built from it with backslash separators.
    /// </summary>
    string current=Program.folder;
    public TextSave(MyForm _mf){
        mf=_mf;
        SetForm();
        // The main settings file is opened here only to read the story file path, which add()
        // opens later.
        ini=new IniFile(current+"\\netnovel_setings.ini");
        file=ini["startup","inifile"];
        SetTimer();
        //追加予定文字列
        this.ll1=new System.Windows.Forms.Label();
        this.ll1.AutoSize = true;
        this.ll1.Location=new System.Drawing.Point(80,50);
        this.ll1.Name="ll1";
        this.ll1.Size=new System.Drawing.Size(500,30);
        this.ll1.Text="title";
        this.ll1.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
        //追加予定edit
        tb1=new System.Windows.Forms.TextBox();
        tb1.AutoCompleteMode=System.Windows.Forms.AutoCompleteMode.SuggestAppend;//入力補完
        tb1.AutoCompleteSource=System.Windows.Forms.AutoCompleteSource.FileSystem;//ファイルパス
        tb1.Location=new System.Drawing.Point(10,80);
        tb1.Name="tb";
        tb1.Size=new System.Drawing.Size(620,30);
        tb1.ImeMode=System.Windows.Forms.ImeMode.Off;
        //追加予定文字列
        this.ll2=new System.Windows.Forms.Label();
        this.ll2.AutoSize = true;
        this.ll2.Location=new System.Drawing.Point(80,130);
        this.ll2.Name="ll2";
        this.ll2.Size=new System.Drawing.Size(500,30);
        this.ll2.Text="URL";
        this.ll2.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
        //追加予定edit
        tb2=new System.Windows.Forms.TextBox();
        tb2.AutoCompleteMode=System.Windows.Forms.AutoCompleteMode.SuggestAppend;//入力補完
        tb2.AutoCompleteSource=System.Windows.Forms.AutoCompleteSource.FileSystem;//ファイルパス
        tb2.Location=new System.Drawing.Point(10,160);
        tb2.Name="tb";
        tb2.Size=new System.Drawing.Size(620,30);
        tb2.ImeMode=System.Windows.Forms.ImeMode.Off;
        //追加予定文字列
        this.ll3=new System.Windows.Forms.Label();
        this.ll3.AutoSize = true;
        this.ll3.Location=new System.Drawing.Point(80,210);
        this.ll3.Name="ll3";
        this.ll3.Size=new System.Drawing.Size(500,30);
        this.ll3.Text="StartPage";
        this.ll3.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
        //追加予定edit
        tb3=new System.Windows.Forms.TextBox();
        tb3.AutoCompleteMode=System.Windows.Forms.AutoCompleteMode.SuggestAppend;//入力補完
        tb3.AutoCompleteSource=System.Windows.Forms.AutoCompleteSource.FileSystem;//ファイルパス
        tb3.Location=new System.Drawing.Point(10,240);
        tb3.Name="tb";
        tb3.Size=new System.Drawing.Size(620,30);
        tb3.ImeMode=System.Windows.Forms.ImeMode.Off;
        //追加予定文字列
        this.ll4=new System.Windows.Forms.Label();
        this.ll4.AutoSize = true;
        this.ll4.Location=new System.Drawing.Point(80,300);
        this.ll4.Name="ll4";
        this.ll4.Size=new System.Drawing.Size(500,30);
        this.ll4.Text="LastPage";
        this.ll4.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
        //追加予定edit
        tb4=new System.Windows.Forms.TextBox();
        tb4.AutoCompleteMode=System.Windows.Forms.AutoCompleteMode.SuggestAppend;//入力補完
        tb4.AutoCompleteSource=System.Windows.Forms.AutoCompleteSource.FileSystem;//ファイルパス
        tb4.Location=new System.Drawing.Point(10,330);
        tb4.Name="tb";
        tb4.Size=new System.Drawing.Size(620,30);
        tb4.ImeMode=System.Windows.Forms.ImeMode.Off;
        //追加予定文字列
        this.ll5=new System.Windows.Forms.Label();
        this.ll5.AutoSize = true;
        this.ll5.Location=new System.Drawing.Point(80,380);
        this.ll5.Name="ll4";
        this.ll5.Size=new System.Drawing.Size(500,30);
        this.ll5.Text="保存形式";
        this.ll5.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
        //追加予定listbox
        this.lb=new System.Windows.Forms.ListBox();
        this.lb.Location=new System.Drawing.Point(80,410);
        this.lb.Name="lb";
        this.lb.Size=new System.Drawing.Size(400,30);
        lb.Items.AddRange(new string[]{"1ページずつ保存" , "一つのファイルに連結して保存"});
        // Makes per-page saving the default, so down() sees index 0 unless the user picks the
        // other entry.
        lb.SetSelected(0,true);

        b1 =new System.Windows.Forms.Button();
        b1.Location = new System.Drawing.Point(300, 450);
        b1.Name = "btn1";
        b1.Size = new System.Drawing.Size(120, 30);
        b1.Text = "実行";
        b1.UseVisualStyleBackColor = true;
        b2 =new System.Windows.Forms.Button();
        b2.Location = new System.Drawing.Point(450, 450);
        b2.Name = "btn1";
        b2.Size = new System.Drawing.Size(120, 30);
        b2.Text = "キャンセル";
        b2.UseVisualStyleBackColor = true;
        Controls.AddRange(new System.Windows.Forms.Control[] {
            ll1,
			tb1,
            ll2,
			tb2,
            ll3,
			tb3,
            ll4,
			tb4,
            ll5,
            lb,
			b1,
            b2
        });
        // add() must run after tb1 to tb4 exist because it writes into them. It also replaces ini
        // with the story file.
        add();
        this.b1.Click += new System.EventHandler(b1event);
        this.b2.Click += new System.EventHandler(b2event);
    }
    void add(){
        ini=new IniFile(file);
        tb1.Text=ini["source","title"];
        tb2.Text=ini["source","URL"];
        // int.Parse throws if the story file has no numeric page value. The suggested start is the
        // page after the saved one, for example saved page 5 gives 6.
        int page=int.Parse(ini["source","page"]);
        page++;
        tb3.Text=page.ToString();
        // The stored total page count is shown unchanged as the last page.
        tb4.Text=ini["source","allpage"];
    }
    void b1event(object sender , System.EventArgs e){
        down();
    }
    void down(){
        // Reopens the main settings, replacing the story-file instance that add() left in ini.
        ini=new IniFile(current+"\\netnovel_setings.ini");
        // All save settings go into the main settings file under "textsave" for the helper program
        // to read.
        ini["textsave","mainIni"]=current+"\\netnovel_setings.ini";
        ini["textsave","inifile"]=file;
        ini["textsave","URL"]=tb2.Text;
        // The output folder sits beside the story file and is named by the title field. For
        // example, file C:\a\b.ini with title X gives C:\a\X.
        ini["textsave","folder"]=System.IO.Path.GetDirectoryName(file)+"\\"+tb1.Text;
        // The start and last page text is stored as typed, without parsing.
        ini["textsave","start"]=tb3.Text;
        ini["textsave","last"]=tb4.Text;
        int idx=lb.SelectedIndex;
        // Index 0 saves each page as its own file with textsave.exe; any other selection,
        // including none (-1), uses textsave2.exe to join pages into one file.
        if(idx==0){
            string exe=current+"\\tool\\textsave.exe";
            Execute.start2(exe,"",0);
        }else{
            string exe=current+"\\tool\\textsave2.exe";
            Execute.start2(exe,"",0);
        }
        // The helper is started and the dialog closes at once, without waiting for the save to
        // finish.
        back();
    }
    void b2event(object sender , System.EventArgs e){
        back();
    }
    void back(){
        // Runs on both the run and cancel paths, before the main form is shown again.
        Execute.kill("URLDownload.exe");
        // Cleared before Close so that OnFormClosing takes the branch that does not call
        // ExitThread, which keeps the message loop alive for mf.
        userClosingFlag = false;
        mf.Show();
        Close();
        Dispose();
	}
    //***タイマーのセット***//
    public void SetTimer(){
        timer = new System.Timers.Timer();
        timer.Elapsed += new System.Timers.ElapsedEventHandler(MyTimer);
        timer.Interval = 30;	//0,03秒間隔で実行
        timer.AutoReset = true;	//trueなら繰返，falseなら1回のみ
    }
    //***タイマーのメソッド***//
    public void MyTimer(object sender, System.Timers.ElapsedEventArgs e){
    }
     //***フォーム設定***//
    void SetForm() {
        this.Text = "キーワードを指定して検索 - NetNovel";
        this.BackColor = System.Drawing.Color.Aqua;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
        this.Width = 640;
        this.Height = 480;
        this.MaximizeBox = false;
        // Child controls that do not set their own font inherit this 14-point font.
        this.Font = new System.Drawing.Font("ＭＳ Ｐ明朝", 14);
    }
    protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e){
        // The base handler runs first, so any FormClosing subscribers see the event before the
        // cancel-or-exit decision below.
        base.OnFormClosing(e);
        // UserClosing covers the title-bar close button, and also Close() calls made from code
        // such as back().
        if(e.CloseReason==System.Windows.Forms.CloseReason.UserClosing){
            if(!userClosingFlag){
                // While the flag is false, a user-reason close is cancelled here instead of ending
                // the thread.
                e.Cancel = true;
                return;
            }
            // A user close while the flag is still true (the window closed directly) ends the
            // message loop of this UI thread.
            System.Windows.Forms.Application.ExitThread();
        }else{
            // Any other close reason, such as Windows shutting down, also ends the message loop.
            System.Windows.Forms.Application.ExitThread();
        }
    }
}
