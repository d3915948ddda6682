/*
 * Four dialogs that are opened from MyForm: a page-number prompt, a reading-history list, a
 * search-result list and a keyword search form. They share state through ini files under
 * Program.folder. The settings file netnovel_setings.ini names the current novel's ini in
 * startup/inifile, and it also holds the KeywordSearch URL and regex settings. The two reading
 * dialogs write startup keys, kill URLDownload.exe, start netnovel_reading2.exe and end the UI
 * thread. The two search dialogs start tool\URLDownload.exe and poll every 30 ms for
 * tool\tmp.html. Each back() clears userClosingFlag, shows mf again and closes the dialog.
 */
using System;
/// <summary>
/// Asks for a page number and starts the reader from it. The text box is pre-filled from the
/// current novel ini, and Enter or the run button does the same thing.
/// </summary>
class PageRead3 : System.Windows.Forms.Form {	//pページ数指定ダイアログ
    MyForm mf;
    System.Windows.Forms.Label ll1;
    System.Windows.Forms.TextBox tb;
    System.Windows.Forms.Button btn1 , btn2;
    string file;
    IniFile ini;
    private System.Windows.Forms.MenuStrip menuStrip1;
    bool userClosingFlag = true;
    /// <summary>
    /// Captured once at construction; every ini, wav and exe path in this dialog is built from it.
    /// </summary>
    string current=Program.folder;
    public PageRead3(MyForm _mf) {
        mf=_mf;
        SetForm();
        //追加予定文字列
        this.ll1=new System.Windows.Forms.Label();
        this.ll1.AutoSize = true;
        this.ll1.Location=new System.Drawing.Point(80,100);
        this.ll1.Name="ll1";
        this.ll1.Size=new System.Drawing.Size(620,30);
        this.ll1.TabIndex=0;
        this.ll1.Text="page数";
        this.ll1.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
        //追加予定edit
        tb=new System.Windows.Forms.TextBox();
        tb.AutoCompleteMode=System.Windows.Forms.AutoCompleteMode.SuggestAppend;//入力補完
        tb.AutoCompleteSource=System.Windows.Forms.AutoCompleteSource.FileSystem;//ファイルパス
        tb.Location=new System.Drawing.Point(10,130);
        tb.Name="tb";
        tb.Size=new System.Drawing.Size(620,30);
        tb.TabIndex=1;
        tb.ImeMode=System.Windows.Forms.ImeMode.Off;
        // Two-step lookup: the settings ini gives the path of the novel ini, and that path is kept
        // in file so page_read can write it back unchanged.
        ini=new IniFile(current+"\\netnovel_setings.ini");
        file=ini["startup","inifile"];
        ini=new IniFile(file);
        tb.Text=ini["source","allpage"];
        
        btn1 =new System.Windows.Forms.Button();
        btn1.Location = new System.Drawing.Point(400, 180);
        btn1.Name = "btn1";
        btn1.Size = new System.Drawing.Size(120, 30);
        btn1.TabIndex = 6;
        btn1.Text = "実行";
        btn1.UseVisualStyleBackColor = true;
        btn2 =new System.Windows.Forms.Button();
        btn2.Location = new System.Drawing.Point(400, 210);
        btn2.Name = "btn1";
        btn2.Size = new System.Drawing.Size(120, 30);
        btn2.TabIndex = 6;
        btn2.Text = "キャンセル";
        btn2.UseVisualStyleBackColor = true;
        Controls.AddRange(new System.Windows.Forms.Control[] {
            ll1,
			tb,
            btn1,
            btn2
        });
        
        // Escape and Enter are caught in PreviewKeyDown on the text box, so the dialog reacts to
        // them while the box has focus.
        this.tb.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(tbEvent);
        this.btn1.Click += new System.EventHandler(btn1event);
        this.btn2.Click += new System.EventHandler(btn2event);  
    }
    //***tbコントロールでのイベントを規定するメソッド***//
    void tbEvent(object sender , System.Windows.Forms.PreviewKeyDownEventArgs e){
        if (e.KeyCode == System.Windows.Forms.Keys.Escape){
            back();
        } 
        if (e.KeyCode == System.Windows.Forms.Keys.Return) {
            page_read();
        } 
    }
    void btn1event(object sender , System.EventArgs e){
        page_read();
    }
	/// <summary>
	/// The text is stored as startup/page verbatim, with no numeric check, so an empty or
	/// non-numeric entry is passed on as it is. All ini writes happen before the reader is started,
	/// so the values are already in the settings file when it launches.
	/// </summary>
	void page_read(){
        tb.ImeMode=System.Windows.Forms.ImeMode.Off;
        // Reopens the settings ini, because the ini field still points at the novel ini from the
        // constructor.
        ini=new IniFile(current+"\\netnovel_setings.ini");
        ini["startup","inifile"]=file;
        ini["startup","mode"]="2";
        ini["startup","page"]=tb.Text;
        // Stops any running downloader before the reader starts. The UI thread then ends, leaving
        // the reader as the next program.
        Execute.kill("URLDownload.exe");
        string exe=current+"\\netnovel_reading2.exe";
        Execute.start2(exe,"",1);
        System.Windows.Forms.Application.ExitThread();
	}
	void btn2event(object sender , System.EventArgs e){
		back();
	}
	/// <summary>
	/// The flag is cleared before Close so OnFormClosing cancels the close instead of ending the
	/// thread, and mf stays usable. The form is then disposed here.
	/// </summary>
	void back(){
		userClosingFlag = false;
		mf.Show();
		Close();
        Dispose();
	}
     //***フォーム設定***//
    void SetForm() {
        this.Text = "pページ数を指定して読み上げ - NetNovel";
        this.BackColor = System.Drawing.Color.Aqua;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
        this.Width = 640;
        this.Height = 480;
        this.MaximizeBox = true;
        this.Font = new System.Drawing.Font("ＭＳ Ｐ明朝", 14);
    }
    /// <summary>
    /// A user close while userClosingFlag is still true (for example the window's close box) ends
    /// the whole UI thread, and so does any other close reason. Only a close made through back(),
    /// with the flag false, is cancelled, and it returns before ExitThread.
    /// </summary>
    protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e){
        base.OnFormClosing(e);
        if(e.CloseReason==System.Windows.Forms.CloseReason.UserClosing){
            if(!userClosingFlag){
                e.Cancel = true;
                return;
            }
            System.Windows.Forms.Application.ExitThread();
        }else{
            System.Windows.Forms.Application.ExitThread();
        }
    }
}
/// <summary>
/// Lists up to ten history entries of the current novel. Enter on an entry moves it to the top of
/// the history, sets startup mode 3 with mark 1, and starts the reader.
/// </summary>
class MarkRead3 : System.Windows.Forms.Form {	//履歴一覧から読み上げ
    MyForm mf;
    System.Windows.Forms.Label ll1;
    System.Windows.Forms.ListBox lb1;
    System.Windows.Forms.Button btn1;
    string file;
    IniFile ini;
    private System.Windows.Forms.MenuStrip menuStrip1;
    bool userClosingFlag = true;
    string current=Program.folder;
    /// <summary>
    /// Newline-joined copy of the non-empty history values in list order. Line n of buf is always
    /// list row n, which lets lb1Event rebuild the history from a row index.
    /// </summary>
    string buf="";
    public MarkRead3(MyForm _mf) {
        mf=_mf;
        SetForm();
        ini=new IniFile(current+"\\netnovel_setings.ini");
        //追加予定文字列
        this.ll1=new System.Windows.Forms.Label();
        this.ll1.AutoSize = true;
        this.ll1.Location=new System.Drawing.Point(80,50);
        this.ll1.Name="ll1";
        this.ll1.Size=new System.Drawing.Size(620,30);
        this.ll1.TabIndex=0;
        this.ll1.Text="履歴一覧";
        this.ll1.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
        //listbox
        this.lb1=new System.Windows.Forms.ListBox();
        this.lb1.Location=new System.Drawing.Point(10,80);
        this.lb1.Name="lb1";
        this.lb1.Size=new System.Drawing.Size(620,350);
        btn1 =new System.Windows.Forms.Button();
        btn1.Location = new System.Drawing.Point(400, 450);
        btn1.Name = "btn1";
        btn1.Size = new System.Drawing.Size(120, 30);
        btn1.TabIndex = 6;
        btn1.Text = "キャンセル";
        btn1.UseVisualStyleBackColor = true;
        Controls.AddRange(new System.Windows.Forms.Control[] {
            ll1,
			lb1,
            btn1
        });
        add();
        this.lb1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(lb1Event);
        this.btn1.Click += new System.EventHandler(btn1event);
    }
    /// <summary>
    /// Empty slots are skipped. With history/1 = A, 2 empty and 3 = B, the list shows A,B and buf
    /// is "A\r\nB\r\n". With no entries it returns early, leaving nothing selected or focused.
    /// </summary>
    void add(){
        ini=new IniFile(current+"\\netnovel_setings.ini");
        file=ini["startup","inifile"];
        ini=new IniFile(file);
        buf="";
        int cnt=0;
        for(int i=1;i<=10;i++){
            string txt=ini["history",i.ToString()];
            if(txt!=""){
                cnt++;
                lb1.Items.Add(txt);
                buf=buf+txt+"\r\n";
            }
        }
        if(cnt==0){
            return;
        }
        lb1.SetSelected(0,true);
        lb1.Refresh();
        lb1.Focus();
    }
    /// <summary>
    /// Escape goes back; Return with no selected row does nothing.
    /// </summary>
    void lb1Event(object sender , System.Windows.Forms.PreviewKeyDownEventArgs e){
        if (e.KeyCode == System.Windows.Forms.Keys.Escape){
            back();
        } 
        if (e.KeyCode == System.Windows.Forms.Keys.Return) {
            int idx=lb1.SelectedIndex;
            if(idx<0){
                return;
            }
            // Only mode and mark are written here; startup/inifile already names the novel file
            // read in add().
            ini=new IniFile(current+"\\netnovel_setings.ini");
            ini["startup","mode"]="3";
            ini["startup","mark"]="1";
            ini=new IniFile(file);
            string[] separator=new string[]{"\r\n"};
            // Because buf ends in "\r\n", Split with None yields one extra empty element:
            // "A\r\nB\r\n" gives ["A","B",""]. idx is always below the entry count, so items[idx]
            // is a real entry.
            String[] items=buf.Split(separator,System.StringSplitOptions.None);
            string picked=items[idx];
            // Moving the picked entry to the front: blank its old slot, rejoin, and prepend it.
            // With history A,B,C and C picked, the result is "C\r\nA\r\nB\r\n\r\n" before
            // trimming; the second Split drops the blank slot wherever it stands.
            items[idx]="";
            buf=string.Join("\r\n",items);
            buf=picked+"\r\n"+buf;
            // TrimEnd removes the trailing separators, and also any trailing spaces of the last
            // entry.
            buf=buf.TrimEnd();
            items=buf.Split(separator,System.StringSplitOptions.RemoveEmptyEntries);
            // The cap keeps the writes to keys 1 through 10, the same range add() reads.
            int count=items.Length;
            if(count>10){
                count=10;
            }
            // Slots beyond count are cleared, so no older value stays in a higher-numbered key.
            for(int i=0;i<10;i++){
                ini["history",(i+1).ToString()]=i<count?items[i]:"";
            }
            // Same launch sequence as PageRead3.page_read: kill the downloader, start the reader,
            // end this thread.
            Execute.kill("URLDownload.exe");
            string exe=current+"\\netnovel_reading2.exe";
            Execute.start2(exe,"",1);
            System.Windows.Forms.Application.ExitThread();
        }
    }
	void btn1event(object sender , System.EventArgs e){
		back();
	}
	void back(){
		userClosingFlag = false;
		mf.Show();
		Close();
        Dispose();
	}
     //***フォーム設定***//
    void SetForm() {
        this.Text = "履歴から読み上げ - NetNovel";
        this.BackColor = System.Drawing.Color.Aqua;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
        this.Width = 640;
        this.Height = 480;
        this.MaximizeBox = true;
        this.Font = new System.Drawing.Font("ＭＳ Ｐ明朝", 14);
    }
    protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e){
        base.OnFormClosing(e);
        if(e.CloseReason==System.Windows.Forms.CloseReason.UserClosing){
            if(!userClosingFlag){
                e.Cancel = true;
                return;
            }
            System.Windows.Forms.Application.ExitThread();
        }else{
            System.Windows.Forms.Application.ExitThread();
        }
    }
}
/// <summary>
/// Parses the downloaded search page tool\tmp.html into result rows, followed by page-link rows.
/// Space on a result row registers that novel under data\. Enter on a page-link row downloads that
/// page and waits for tmp.html to parse it again.
/// </summary>
class KeywordSearch : System.Windows.Forms.Form {	//検索結果一覧
    MyForm mf;
    System.Windows.Forms.Label ll1;
    System.Windows.Forms.ListBox lb1;
	/// <summary>
	/// Set to 1 whenever Space is pressed, and handed to mf.SearchBack when the dialog is left.
	/// </summary>
	int t;
    int idx;
	/// <summary>
	/// title, number, writer and type are parallel to the result rows: index n describes list row
	/// n. After add2, files1 holds the URLs of those rows.
	/// </summary>
	string[] files1 , files2 , title , number , writer , type;
    IniFile ini;
    private System.Windows.Forms.MenuStrip menuStrip1;
    bool userClosingFlag = true;
    System.Timers.Timer timer;
    /// <summary>
    /// 2 while a page-link download is pending; MyTimer ignores ticks in any other state.
    /// </summary>
    int lv;
    string current=Program.folder;
    string html="";
    string item="";
    public KeywordSearch(MyForm _mf){
        mf=_mf;
        SetForm();
        ini=new IniFile(current+"\\netnovel_setings.ini");
        SetTimer();
        ll1 = new System.Windows.Forms.Label();
        ll1.AutoSize = true;
        ll1.Location=new System.Drawing.Point(80,20);
        ll1.Name="ll1";
        ll1.Size=new System.Drawing.Size(200,30);
        ll1.Text="結果一覧";
        lb1 = new System.Windows.Forms.ListBox();
        lb1.Location=new System.Drawing.Point(10,50);
        lb1.Name="lb1";
        lb1.Size=new System.Drawing.Size(620,350);
        add2();
        Controls.AddRange(new System.Windows.Forms.Control[] {
            ll1,
			lb1
        });
        this.lb1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(lb1Event);
    }
    /// <summary>
    /// Stops the timer so no further tick fires during or after the parse. The file is deleted
    /// right after reading, so the next poll waits for a fresh download.
    /// </summary>
    void add2(){
        timer.Stop();
        string file=current+"\\tool\\tmp.html";
        html=SetFile.ReadTextFile(file);
        SetFile.delete(file);
        ini=new IniFile(current+"\\netnovel_setings.ini");
        html=Analyze.html(html);
        // Each match of the configured divTag is one candidate result entry.
        files1=Analyze.GetTags(html,ini["KeywordSearch","divTag"]);
        title=new string[files1.Length];
        number=new string[files1.Length];
        writer=new string[files1.Length];
        type=new string[files1.Length];
        lb1.Items.Clear();
        lb1.ClearSelected();
        lb1.BeginUpdate();
        int cnt=0;
        foreach(string str in files1){
            // Commas are stripped from the raw entry first because the configured replacement
            // pattern is expected to insert commas as field separators; only entries with at
            // least five fields (title, writer, page info, extra, URL) are listed.
            string work=str.Replace(",","");
            // Example: if the pattern turns an entry into "T,W,P,X,U", the row shows "T(W) P X"
            // and files1 gets "U".
            work=System.Text.RegularExpressions.Regex.Replace(work,ini["KeywordSearch","divSearch"],ini["KeywordSearch","divReplace"]);
            // Strips any remaining tags and character entities such as "&amp;" from the fields.
            work=System.Text.RegularExpressions.Regex.Replace(work,"<.*?>|&.*?;","");
            string[] txt=work.Split(',');
            if(txt.Length<5){
                continue;
            }
            txt[0]=txt[0].Trim();
            lb1.Items.Add(txt[0]+"("+txt[1]+") "+txt[2]+" "+txt[3]);
            // files1 is overwritten in place with URLs and cut to the count of result rows below,
            // which later code uses to tell result rows from page-link rows.
            files1[cnt]=txt[4];
            // Removes the characters Windows forbids in file names, plus tags, because touroku
            // uses the title as both a folder name and an ini file name.
            title[cnt]=System.Text.RegularExpressions.Regex.Replace(txt[0],"[\\\\/:*?\"<>|]|<.*?>","");
            // Entries marked as short stories get page count "1". All others take the count from
            // field 2 through the configured numberSearch/numberReplace pattern.
            int t=txt[2].IndexOf("短編");
            if(t==-1){
                number[cnt]=System.Text.RegularExpressions.Regex.Replace(txt[2],ini["KeywordSearch","numberSearch"],ini["KeywordSearch","numberReplace"]);
            }else{
                number[cnt]="1";
            }
            // type is the first of the three words found in field 2, or the empty string when none
            // of them appears.
            System.Text.RegularExpressions.Match m=System.Text.RegularExpressions.Regex.Match(txt[2],"(短編|連載|完結)");
            type[cnt]=m.Value;
            writer[cnt]=txt[1];
            cnt++;
        }
        System.Array.Resize(ref files1,cnt);
        html=Analyze.html(html);
        // Narrows the page to the configured page-navigation block (first match) and then takes
        // each link in it.
        html=Analyze.GetTag(html,ini["KeywordSearch","page"],0);
        html=Analyze.html(html);
        files2=Analyze.GetTags(html,ini["KeywordSearch","pageA"]);
        foreach(string str in files2){
            string page=System.Text.RegularExpressions.Regex.Replace(str,ini["KeywordSearch","pageSearch"],ini["KeywordSearch","pageReplace"]);
            // Removes tags and all half-width spaces, full-width spaces and tabs. Rows left empty
            // are not listed. AddSearch passes the second comma field of the row to the downloader
            // as a URL, so the configured pageReplace must produce "label,URL".
            page=System.Text.RegularExpressions.Regex.Replace(page,"<.*?>|[ \u3000\t]","");
            if(page!=""){
                lb1.Items.Add(page);
                cnt++;
            }
        }
        lb1.EndUpdate();
        // With no results and no page links there is no item 0 to select.
        if(lb1.Items.Count>0){
            lb1.SetSelected(0,true);
        }
        lb1.Refresh();
        lb1.Focus();
        // Plays a sound once the list is built and focused.
        scr.PlaySound0(Program.folder+"\\wav\\s02.wav");
    }
    //***タイマーのセット***//
    public void SetTimer(){
        timer = new System.Timers.Timer();
        timer.SynchronizingObject = this;
        timer.Elapsed += new System.Timers.ElapsedEventHandler(MyTimer);
        timer.Interval = 30;	//0,03秒間隔で実行
        timer.AutoReset = true;	//trueなら繰返，falseなら1回のみ
    }
    //***タイマーのメソッド***//
    public void MyTimer(object sender, System.Timers.ElapsedEventArgs e){
        if(lv==2){
            string file=current+"\\tool\\tmp.html";
            if(System.IO.File.Exists(file)==true){
                _AddSearch();
            }
        }
    }
     //***フォーム設定***//
    void SetForm() {
        this.Text = "検索結果 - NetNovel";
        this.BackColor = System.Drawing.Color.Aqua;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
        this.Width = 640;
        this.Height = 480;
        this.MaximizeBox = true;
        this.Font = new System.Drawing.Font("ＭＳ Ｐ明朝", 14);
    }
    protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e){
        base.OnFormClosing(e);
        if(e.CloseReason==System.Windows.Forms.CloseReason.UserClosing){
            if(!userClosingFlag){
                e.Cancel = true;
                return;
            }
            System.Windows.Forms.Application.ExitThread();
        }else{
            System.Windows.Forms.Application.ExitThread();
        }
    }
    /// <summary>
    /// Escape returns at once, so no other key test runs on a form that is already disposed.
    /// </summary>
    void lb1Event(object sender , System.Windows.Forms.PreviewKeyDownEventArgs e){
        if (e.KeyCode == System.Windows.Forms.Keys.Escape){
            back();
            return;
        } 
        if (e.KeyCode == System.Windows.Forms.Keys.Return) {
            AddSearch();
        }
        if(e.KeyCode == System.Windows.Forms.Keys.Space){
            touroku();
        }
    }
	/// <summary>
	/// Only rows at index files1.Length or above are page links. With 20 results, row 20 is the
	/// first link. Enter on a result row, or with no selection (-1), does nothing.
	/// </summary>
	void AddSearch(){
        idx=lb1.SelectedIndex;
        int cnt=files1.Length;
        if(idx>=cnt){
            item=lb1.SelectedItem.ToString();
            string[] txt=item.Split(',');
            Execute.kill("URLDownload.exe");
            // Starts the download and sets lv to 2, then starts the timer, which sees tmp.html
            // once it appears.
            Execute.process(current+"\\tool\\URLDownload.exe",txt[1],1,0);
            lv=2;
            timer.Start();
        }
	}
    /// <summary>
    /// The timer is stopped and lv reset before parsing, so a tick cannot start a second parse
    /// while add2 runs.
    /// </summary>
    void _AddSearch(){
        timer.Stop();
        lv=0;
        add2();
    }
	//登録
	void touroku(){
        t=1;
		idx=lb1.SelectedIndex;
        if(idx<0||idx>=files1.Length){
            return;
        }
        string txt=current+"\\data\\"+title[idx];
        ini=new IniFile(txt+".ini");
        ini["source","title"]=title[idx];
        ini["source","writer"]=writer[idx];
        ini["source","URL"]=files1[idx];
        ini["source","type"]=type[idx];
        number[idx]=number[idx].Replace(",","");
        ini["source","allpage"]=number[idx];
        ini["source","page"]="1";
        ini["source","cursor"]="0";
        ini["source","markpage"]="1";
        ini["source","markcursor"]="0";
        if(!System.IO.Directory.Exists(txt)){
            System.IO.Directory.CreateDirectory(txt);
        }
        scr.speak("登録");
	}
    /// <summary>
    /// The t value is passed to mf.SearchBack before mf is shown again.
    /// </summary>
    void back(){
        userClosingFlag = false;
        mf.SearchBack(t);
        mf.Show();
		Close();
        Dispose();
	}
        
}
/// <summary>
/// Takes a search keyword and an exclude keyword and builds the search URL from the configured
/// URL1..URL3 pieces. It starts the downloader and, once tool\tmp.html exists, hands over to
/// mf.AllSearchKekka and closes without reading the file itself.
/// </summary>
class AllSearch : System.Windows.Forms.Form {	//キーワードを指定して総合検索ダイアログ
    MyForm mf;
    System.Windows.Forms.Label l1 , l2;
    System.Windows.Forms.TextBox tb = new System.Windows.Forms.TextBox();
    System.Windows.Forms.TextBox tb2 = new System.Windows.Forms.TextBox();
    System.Windows.Forms.Button b1  , b3;
    IniFile ini;
    System.Timers.Timer timer;
    bool userClosingFlag = true;
    string txt="";
    string current=Program.folder;
    public AllSearch(MyForm _mf){
        mf=_mf;
        SetForm();
        ini=new IniFile(current+"\\netnovel_setings.ini");
        SetTimer();
        //text
        l1 = new System.Windows.Forms.Label();
        l1.Location = new System.Drawing.Point(80,20);
        l1.Size = new System.Drawing.Size(300,30);
        l1.Text = "検索キーワード";
        l1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        //入力1
        tb.Location = new System.Drawing.Point(0,50);
        tb.Size = new System.Drawing.Size(640,30);
        tb.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        //text
        l2 = new System.Windows.Forms.Label();
        l2.Location = new System.Drawing.Point(80,100);
        l2.Size = new System.Drawing.Size(300,30);
        l2.Text = "除外キーワード";
        l2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        //入力2
        tb2.Location = new System.Drawing.Point(0,130);
        tb2.Size = new System.Drawing.Size(640,30);
        tb2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        //btn1
        b1 = new System.Windows.Forms.Button();
        b1.Location = new System.Drawing.Point(350,170);
        b1.Size = new System.Drawing.Size(120,30);
        b1.Text = "検索開始";
        b1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        //btn3
        b3 = new System.Windows.Forms.Button();
        b3.Location = new System.Drawing.Point(500,220);
        b3.Size = new System.Drawing.Size(120,30);
        b3.Text = "キャンセル";
        b3.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        //表示部
        Controls.AddRange(new System.Windows.Forms.Control[] {
            l1,
			tb,
			l2,
			tb2,
			b1,
			b3
        });
        KeyPreview = false;
        this.tb.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(tbEvent);	//preview
        this.tb2.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(tb2Event);	//preview
        this.b1.Click += new System.EventHandler(btn1);
        this.b3.Click += new System.EventHandler(btn3);
        KeyPreview = true;
        KeyDown += new System.Windows.Forms.KeyEventHandler(formKeyDown);
    }
    //***タイマーのセット***//
    public void SetTimer(){
        timer = new System.Timers.Timer();
        timer.SynchronizingObject = this;
        timer.Elapsed += new System.Timers.ElapsedEventHandler(MyTimer);
        timer.Interval = 30;	//0,03秒間隔で実行
        timer.AutoReset = true;	//trueなら繰返，falseなら1回のみ
    }
    //***タイマーのメソッド***//
    public void MyTimer(object sender, System.Timers.ElapsedEventArgs e){
        string file=current+"\\tool\\tmp.html";
        if(System.IO.File.Exists(file)==true){
            _allSearch();
        }
    }
     //***フォーム設定***//
    void SetForm() {
        this.Text = "キーワードを指定して検索 - NetNovel";
        this.BackColor = System.Drawing.Color.Aqua;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
        this.Width = 640;
        this.Height = 480;
        this.MaximizeBox = false;
        this.Font = new System.Drawing.Font("ＭＳ Ｐ明朝", 14);
    }
    protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e){
        base.OnFormClosing(e);
        if(e.CloseReason==System.Windows.Forms.CloseReason.UserClosing){
            if(!userClosingFlag){
                e.Cancel = true;
                return;
            }
            System.Windows.Forms.Application.ExitThread();
        }else{
            System.Windows.Forms.Application.ExitThread();
        }
    }
    void formKeyDown(object sender , System.Windows.Forms.KeyEventArgs e){
    }
    //***tbコントロールでのイベントを規定するメソッド***//
    void tbEvent(object sender , System.Windows.Forms.PreviewKeyDownEventArgs e){
        if (e.KeyCode == System.Windows.Forms.Keys.Escape){
            back();
        } 
    }
    //***tbコントロールでのイベントを規定するメソッド***//
    void tb2Event(object sender , System.Windows.Forms.PreviewKeyDownEventArgs e){
        if (e.KeyCode == System.Windows.Forms.Keys.Escape){
            back();
        } 
    }
    void btn1(object sender , System.EventArgs e){
        allSearch();
    }
    void btn3(object sender , System.EventArgs e){
        back();
    }
    /// <summary>
    /// Stops the polling and kills the downloader before returning to mf, so a pending search
    /// cannot trigger _allSearch on a closed form.
    /// </summary>
    void back()
    {
        timer.Stop();
        Execute.kill("URLDownload.exe");
        userClosingFlag = false;
        mf.Show();
        Close();
        Dispose();
    }
    /// <summary>
    /// Both boxes are URL-encoded as UTF-8 before joining: "a b" becomes "a+b", and non-ASCII
    /// characters become %XX byte escapes. An empty box adds an empty segment. Only the start
    /// button starts a search.
    /// </summary>
    void allSearch()
    {
        string keyword=System.Web.HttpUtility.UrlEncode(tb.Text,System.Text.Encoding.UTF8);
        string keyword2=System.Web.HttpUtility.UrlEncode(tb2.Text,System.Text.Encoding.UTF8);
        string url=ini["KeywordSearch","URL1"]+keyword+ini["KeywordSearch","URL2"]+keyword2+ini["KeywordSearch","URL3"];
        Execute.process(current+"\\tool\\URLDownload.exe",url,1,0);
        timer.Start();
    }
    /// <summary>
    /// The timer stops first, because tmp.html still exists and the next tick would call this
    /// again. Clearing the flag keeps Close from ending the thread, so mf can carry on with the
    /// result.
    /// </summary>
    void _allSearch(){
        timer.Stop();
        userClosingFlag = false;
        mf.AllSearchKekka();
        Close();
        Dispose();
    }
    
}
