/*
 * Three result lists are built from a page saved at tool\tmp.html. The page is read, deleted and
 * cut into entries with regex settings from the kanren, writer or bookmark section of
 * netnovel_setings.ini. Each form keeps title, page count, type and URL arrays indexed by list
 * row, and Space writes the selected row to data\title.ini, resets its reading position and
 * creates a folder of the same name. The writer and bookmark lists add page-link rows after their
 * cc work rows. Enter on such a row runs URLDownload.exe on its URL, sets lv to 2 and starts a 30
 * ms timer that reloads the list once tmp.html reappears. Escape passes t to SearchBack on the
 * calling form and shows that form again.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

class Kanren : Form{

	private MyForm mf;

	private Label ll1;
	private ListBox lb1;
	private int idx=0;
	private int lv=0;
	/// <summary>
	/// Set to 1 by every Space press, even with no row selected, and handed to SearchBack when
	/// leaving.
	/// </summary>
	private int t=0;
	private bool userClosingFlag=true;
	private string current=Program.folder;
	private string[] files1;
	private string[] title;
	private string[] number;
	private string[] type;

	private IniFile ini;

	private MenuStrip menuStrip1;

	private System.Timers.Timer timer;

	private string writer="";


	public Kanren(MyForm _mf) {
		mf=_mf;

		SetForm();
		// The timer must exist before add2() runs, because add2() stops it first.
		SetTimer();

		ll1=new Label();
		ll1.AutoSize=true;
		ll1.Location=new Point(80,20);
		ll1.Name="ll1";
		ll1.Size=new Size(200,30);
		ll1.Text="結果一覧";
		
		lb1=new ListBox();
		lb1.Location=new Point(10,50);
		lb1.Name="lb1";
		lb1.Size=new Size(620,350);

		// The list is filled before it is placed on the form.
		add2();

		Controls.AddRange(new Control[]{ll1,lb1});

		lb1.PreviewKeyDown += new PreviewKeyDownEventHandler(this.lb1Event);

	}

	private void add2(){
		timer.Stop();
		string f=current+"\\tool\\tmp.html";
		string str=SetFile.ReadTextFile(f);
		SetFile.delete(f);
		ini=new IniFile(current+"\\netnovel_setings.ini");
		str=Analyze.html(str);
		files1=Analyze.GetTags(str,ini["kanren","match"]);
		// Sized to every match, but only the first cc slots are filled; the rest stay null.
		title=new string[files1.Length];
		number=new string[files1.Length];
		type=new string[files1.Length];
		lb1.Items.Clear();
		lb1.ClearSelected();
		lb1.BeginUpdate();
		int cc=0;
		foreach(string f1 in files1){
			// Commas are removed first, so the only commas left are the field separators that the
			// replace pattern adds. Only fragments with at least four fields are listed: title,
			// status, text and URL.
			string f2=f1.Replace(",","");
			f2=System.Text.RegularExpressions.Regex.Replace(f2,ini["kanren","search"],ini["kanren","replace"]);
			if(f2.Split(',').Length>=4){
				f2=System.Text.RegularExpressions.Regex.Replace(f2,"<.*?>|&.*?;","");
				string[] ls=f2.Split(',');
				lb1.Items.Add(ls[0]+"("+ls[1]+") "+ls[2]);
				// Entries are compacted, so files1[cc] is overwritten with the URL for list row
				// cc. Other fragments are skipped, which keeps the row index and the array
				// index in step.
				files1[cc]=ls[3];
				// Characters that Windows rejects in file names are removed, since the title names
				// data\title.ini and a folder; A/B:C becomes ABC.
				title[cc]=System.Text.RegularExpressions.Regex.Replace(ls[0],"[\\\\/:*?\"<>|]|<.*?>","");
				// A status containing 短編 gives a page count of 1; any other status is turned into
				// a count by the KeywordSearch number pattern.
				int kk=ls[1].IndexOf("短編");
				if(kk==-1){
					number[cc]=System.Text.RegularExpressions.Regex.Replace(ls[1],ini["KeywordSearch","numberSearch"],ini["KeywordSearch","numberReplace"]);
				}else{
					number[cc]="1";
				}
				// type is the first of 短編, 連載 or 完結 found in the status, or empty when none
				// appears.
				var mh=System.Text.RegularExpressions.Regex.Match(ls[1],"(短編|連載|完結)");
				type[cc]=mh.Value;
				cc++;
			}
		}
		lb1.EndUpdate();
		// SetSelected(0) on an empty list would throw, hence the count check.
		if(lb1.Items.Count>0){
			lb1.SetSelected(0,true);
		}
		lb1.Refresh();
		lb1.Focus();
		scr.PlaySound0(Program.folder+"\\wav\\s02.wav");
	}
	
	// タイマーインスタンスを作成
	public void SetTimer()
	{
		timer = new System.Timers.Timer();
		// 30ミリ秒ごとに指定したイベントハンドラを実行する
		timer.Elapsed += new System.Timers.ElapsedEventHandler(MyTimer);
		timer.Interval = 30;
		timer.AutoReset = true;
	}	

	// タイマーのイベントハンドラ
	public void MyTimer(object sender, System.Timers.ElapsedEventArgs e)
	{
		if(lv==2){
				string f=current+"\\tool\\tmp.html";
				System.IO.File.Exists(f);
		}
	}	

	private void SetForm(){
		this.Text="検索結果 - NetNovel";
		BackColor=Color.Aqua;	// 背景色
		FormBorderStyle = FormBorderStyle.Fixed3D;
		Width = 640;	// 横幅
		Height = 480;	// 高さ
		MaximizeBox = true;	// 最大化ボタン
		Font=new Font("ＭＳ Ｐ明朝",14);	// 全体のフォント
	}

	protected override void OnFormClosing(FormClosingEventArgs e){
		base.OnFormClosing(e);

		// フォームを閉じる原因によって処理を変える
		if( e.CloseReason==CloseReason.UserClosing){
			// 戻る操作で閉じたかどうか
			if( !userClosingFlag ){
				// だったらキャンセルして閉じない
				e.Cancel = true;
				return;
			}
		    Application.ExitThread();

		}else{
            Application.ExitThread();
        }
	}

	private void lb1Event(object sender, PreviewKeyDownEventArgs e) {
		if(e.KeyCode==Keys.Escape){
			// Returning right away keeps the disposed form from acting on the key.
			back();return;
		} 
		if(e.KeyCode==Keys.Space){
			touroku();
		} 
	}

	private void back(){
		userClosingFlag=false;
		// SearchBack receives t before the calling form is shown again.
		mf.SearchBack(t);
		mf.Show();
		Close();
		this.Dispose();
	}

	// 登録
	private void touroku(){
		t=1;
		int index=lb1.SelectedIndex;
		if(index<0){
			return;
		}
		// Works whose cleaned titles match share one INI file, and the later registration
		// overwrites its keys.
		string dir1=current+"\\data\\"+title[index];
		ini=new IniFile(dir1+".ini");
		ini["source","title"]=title[index];
		ini["source","URL"]=files1[index];
		ini["source","type"]=type[index];
		ini["source","allpage"]=number[index].Replace(",","");
		// Page, cursor and their marked copies are reset to 1 and 0 on every registration,
		// including a repeat of the same work.
		ini["source","page"]="1";
		ini["source","cursor"]="0";
		ini["source","markpage"]="1";
		ini["source","markcursor"]="0";
		if(!Directory.Exists(dir1)){
			Directory.CreateDirectory(dir1);
		}
		scr.speak("登録");
	}

}

class Writer : Form{

	private MyForm mf;

	private Label ll1;
	private ListBox lb1;
	private int idx=0;
	private int lv=0;
	private int t=0;
	private bool userClosingFlag=true;
	private string current=Program.folder;
	/// <summary>
	/// Number of work rows from the last add2(). Rows at or past it are page links, and AddSearch
	/// and touroku split on this boundary.
	/// </summary>
	private int cc;
	private string[] files1,files2;
	private string[] title;
	private string[] number;
	private string[] type;
	private string[] writer;
	private string writerName;
	private string item;

	private IniFile ini;

	private MenuStrip menuStrip1;

	private System.Timers.Timer timer;


	public Writer(MyForm _mf) {
		mf=_mf;

		SetForm();
		SetTimer();

		ll1=new Label();
		ll1.AutoSize=true;
		ll1.Location=new Point(80,20);
		ll1.Name="ll1";
		ll1.Size=new Size(200,30);
		ll1.Text="結果一覧";
		
		lb1=new ListBox();
		lb1.Location=new Point(10,50);
		lb1.Name="lb1";
		lb1.Size=new Size(620,350);

		add2();

		Controls.AddRange(new Control[]{ll1,lb1});

		lb1.PreviewKeyDown += new PreviewKeyDownEventHandler(this.lb1Event);

	}

	private void add2(){
		timer.Stop();
		string f=current+"\\tool\\tmp.html";
		string str=SetFile.ReadTextFile(f);
		// Deleting the page straight after reading lets MyTimer treat a reappearing tmp.html as
		// the next download.
		SetFile.delete(f);
		ini=new IniFile(current+"\\netnovel_setings.ini");
		str=Analyze.html(str);
		files1=Analyze.GetTags(str,ini["writer","match"]);
		title=new string[files1.Length];
		number=new string[files1.Length];
		writer=new string[files1.Length];
		type=new string[files1.Length];
		// One author name is read from the whole page and copied to every row.
		writerName=Analyze.StrTags(str,ini["writer","name"]);
		writerName=System.Text.RegularExpressions.Regex.Replace(writerName,"<.*?>|&.*?;","");
		lb1.Items.Clear();
		lb1.ClearSelected();
		lb1.BeginUpdate();
		cc=0;
		foreach(string f1 in files1){
			// Commas and writer/delete matches are stripped first, so the only commas left come
			// from writer/replace.
			string f2=System.Text.RegularExpressions.Regex.Replace(f1,",|"+ini["writer","delete"],"");
			f2=System.Text.RegularExpressions.Regex.Replace(f2,ini["writer","search"],ini["writer","replace"]);
			f2=System.Text.RegularExpressions.Regex.Replace(f2,"<.*?>|&.*?;","");
			string[] ls=f2.Split(',');
			// Exactly four fields are required here, whereas the kanren list accepts four or more.
			if(ls.Length==4){
				lb1.Items.Add(ls[0]+"("+ls[1]+") "+ls[2]);
				files1[cc]=ls[3];
				title[cc]=System.Text.RegularExpressions.Regex.Replace(ls[0],"[\\\\/:*?\"<>|]|<.*?>","");
				int kk=ls[1].IndexOf("短編");
				if(kk==-1){
					number[cc]=System.Text.RegularExpressions.Regex.Replace(ls[1],ini["KeywordSearch","numberSearch"],ini["KeywordSearch","numberReplace"]);
				}else{
					number[cc]="1";
				}
				var mh=System.Text.RegularExpressions.Regex.Match(ls[1],"(短編|連載|完結)");
				type[cc]=mh.Value;
				writer[cc]=writerName;
				cc++;
			}
		}


		str=Analyze.html(str);
		// The cleaned page is narrowed with writer/page and cleaned again before the link rows are
		// sought.
		str=Analyze.GetTag(str,ini["writer","page"],0);
		str=Analyze.html(str);

		files2=Analyze.GetTags(str,ini["writer","aMatch"]);
		foreach(string f2 in files2){
			string f3=System.Text.RegularExpressions.Regex.Replace(f2,ini["writer","aSearch"],ini["writer","aReplace"]);
			// Tags, spaces, ideographic spaces and tabs are stripped from the link text.
			f3=System.Text.RegularExpressions.Regex.Replace(f3,"<.*?>|[ \u3000\t]","");
			if(f3.Contains(",")){
				string[] ls=f3.Split(',');
				// Page-link rows follow the cc work rows. With ls of 2 and p2, writer/URL U and
				// wbm/id I, the row reads 2page,UI/p2, and AddSearch later takes the second
				// comma-separated field as the address.
				lb1.Items.Add(ls[0]+"page,"+ini["writer","URL"]+ini["wbm","id"]+"/"+ls[1]);
			}
		}


		lb1.EndUpdate();
		if(lb1.Items.Count>0){
			lb1.SetSelected(0,true);
		}
		lb1.Refresh();
		lb1.Focus();
		scr.PlaySound0(Program.folder+"\\wav\\s02.wav");
	}
	
	// タイマーインスタンスを作成
	public void SetTimer()
	{
		timer = new System.Timers.Timer();
		// SynchronizingObject runs Elapsed on the form's thread, so MyTimer can rebuild the list
		// directly.
		timer.SynchronizingObject = this;
		// 30ミリ秒ごとに指定したイベントハンドラを実行する
		timer.Elapsed += new System.Timers.ElapsedEventHandler(MyTimer);
		timer.Interval = 30;
		timer.AutoReset = true;
	}	

	// タイマーのイベントハンドラ
	public void MyTimer(object sender, System.Timers.ElapsedEventArgs e)
	{
		// While lv is 2, each 30 ms tick checks for tmp.html; the first hit stops the timer and
		// reloads the list.
		if(lv==2){
				string f=current+"\\tool\\tmp.html";
				if(System.IO.File.Exists(f)){
					_AddSearch();
				}
		}
	}	

	private void SetForm(){
		this.Text="検索結果 - NetNovel";
		BackColor=Color.Aqua;	// 背景色
		FormBorderStyle = FormBorderStyle.Fixed3D;
		Width = 640;	// 横幅
		Height = 480;	// 高さ
		MaximizeBox = true;	// 最大化ボタン
		Font=new Font("ＭＳ Ｐ明朝",14);	// 全体のフォント
	}

	protected override void OnFormClosing(FormClosingEventArgs e){
		base.OnFormClosing(e);

		// フォームを閉じる原因によって処理を変える
		if( e.CloseReason==CloseReason.UserClosing){
			// 戻る操作で閉じたかどうか
			if( !userClosingFlag ){
				// だったらキャンセルして閉じない
				e.Cancel = true;
				return;
			}
		    Application.ExitThread();

		}else{
            Application.ExitThread();
        }
	}

	private void lb1Event(object sender, PreviewKeyDownEventArgs e) {
		if(e.KeyCode==Keys.Escape){
			back();return;
		} 

		if(e.KeyCode==Keys.Return){
			AddSearch();
		} 

		if(e.KeyCode==Keys.Space){
			touroku();
		} 
	}

	private void back(){
		userClosingFlag=false;
		mf.SearchBack(t);
		mf.Show();
		Close();
		this.Dispose();
	}

	// 検索
	private void AddSearch(){
		int idx=lb1.SelectedIndex;
		// Work rows are 0 to cc-1, so only page-link rows pass; -1 for no selection never does.
		if(idx>=cc){
			item=lb1.SelectedItem.ToString();
			Execute.kill("URLDownload.exe");
			// The row is split on commas, and the second field is the address passed to
			// URLDownload.exe.
			string[] f=item.Split(',');
			Execute.process(current+"\\tool\\URLDownload.exe",f[1],1,0);
			// lv set to 2 and the running timer make MyTimer wait for the download's tmp.html.
			lv=2;
			timer.Start();
		}
	}

	private void _AddSearch(){
		timer.Stop();
		// With lv back at 0, later ticks do nothing until Enter is pressed on another page-link
		// row.
		lv=0;
		add2();
	}

	// 登録
	private void touroku(){
		t=1;
		int index=lb1.SelectedIndex;
		// Page-link rows and an empty selection have no work to register.
		if(index<0||index>=cc){
			return;
		}
		string dir1=current+"\\data\\"+title[index];
		ini=new IniFile(dir1+".ini");
		ini["source","title"]=title[index];
		ini["source","writer"]=writer[index];
		ini["source","URL"]=files1[index];
		ini["source","type"]=type[index];
		ini["source","allpage"]=number[index].Replace(",","");
		ini["source","page"]="1";
		ini["source","cursor"]="0";
		ini["source","markpage"]="1";
		ini["source","markcursor"]="0";
		if(!Directory.Exists(dir1)){
			Directory.CreateDirectory(dir1);
		}
		scr.speak("登録");
	}

}

class Bookmark : Form{

	private MyForm mf;

	private Label ll1;
	private ListBox lb1;
	private int idx=0;
	private int lv=0;
	private int t=0;
	private bool userClosingFlag=true;
	private string current=Program.folder;
	private int cc;
	private string[] files1,files2;
	private string[] title;
	private string[] number;
	private string[] type;
	private string[] writer;
	private string item;

	private IniFile ini;

	private MenuStrip menuStrip1;

	private System.Timers.Timer timer;


	public Bookmark(MyForm _mf) {
		mf=_mf;

		SetForm();
		SetTimer();

		ll1=new Label();
		ll1.AutoSize=true;
		ll1.Location=new Point(80,20);
		ll1.Name="ll1";
		ll1.Size=new Size(200,30);
		ll1.Text="結果一覧";
		
		lb1=new ListBox();
		lb1.Location=new Point(10,50);
		lb1.Name="lb1";
		lb1.Size=new Size(620,350);

		add2();

		Controls.AddRange(new Control[]{ll1,lb1});

		lb1.PreviewKeyDown += new PreviewKeyDownEventHandler(this.lb1Event);

	}

	private void add2(){
		timer.Stop();
		string f=current+"\\tool\\tmp.html";
		string str=SetFile.ReadTextFile(f);
		SetFile.delete(f);

		ini=new IniFile(current+"\\netnovel_setings.ini");
		str=Analyze.html(str);
		files1=Analyze.GetTags(str,ini["bookmark","match"]);
		title=new string[files1.Length];
		number=new string[files1.Length];
		writer=new string[files1.Length];
		type=new string[files1.Length];
		lb1.Items.Clear();
		lb1.ClearSelected();
		lb1.BeginUpdate();
		cc=0;
		foreach(string f1 in files1){
			string f2=System.Text.RegularExpressions.Regex.Replace(f1,",|"+ini["bookmark","delete"],"");
			f2=System.Text.RegularExpressions.Regex.Replace(f2,ini["bookmark","search"],ini["bookmark","replace"]);
			f2=System.Text.RegularExpressions.Regex.Replace(f2,"<.*?>|&.*?;","");
			string[] ls=f2.Split(',');
			// Five fields are required. ls[1] is kept as the writer and ls[2] gives the page count
			// and type, where the other two lists use ls[1].
			if(ls.Length==5){
				// The row shows the title, the writer in parentheses, then the status and the
				// fourth field.
				lb1.Items.Add(ls[0]+"("+ls[1]+") "+ls[2]+" "+ls[3]);
				files1[cc]=ls[4];
				title[cc]=System.Text.RegularExpressions.Regex.Replace(ls[0],"[\\\\/:*?\"<>|]|<.*?>","");
				int kk=ls[2].IndexOf("短編");
				if(kk==-1){
					number[cc]=System.Text.RegularExpressions.Regex.Replace(ls[2],ini["KeywordSearch","numberSearch"],ini["KeywordSearch","numberReplace"]);
				}else{
					number[cc]="1";
				}
				var mh=System.Text.RegularExpressions.Regex.Match(ls[2],"(短編|連載|完結)");
				type[cc]=mh.Value;
				writer[cc]=ls[1];
				cc++;
			}
		}

		str=Analyze.html(str);
		// Works as in the writer list, but the page is narrowed with bookmark/page and matched
		// with bookmark/aMatch.
		str=Analyze.GetTag(str,ini["bookmark","page"],0);
		str=Analyze.html(str);

		files2=Analyze.GetTags(str,ini["bookmark","aMatch"]);
		foreach(string f2 in files2){
			string f3=System.Text.RegularExpressions.Regex.Replace(f2,ini["writer","aSearch"],ini["writer","aReplace"]);
			f3=System.Text.RegularExpressions.Regex.Replace(f3,"<.*?>|[ \u3000\t]","");
			if(f3.Contains(",")){
				string[] ls=f3.Split(',');
				// Link rows use bookmark/URL as their base, in the same label, page, comma and URL
				// form that AddSearch splits.
				lb1.Items.Add(ls[0]+"page,"+ini["bookmark","URL"]+ini["wbm","id"]+"/"+ls[1]);
			}
		}


		lb1.EndUpdate();
		if(lb1.Items.Count>0){
			lb1.SetSelected(0,true);
		}
		lb1.Refresh();
		lb1.Focus();
		scr.PlaySound0(Program.folder+"\\wav\\s02.wav");
	}
	
	// タイマーインスタンスを作成
	public void SetTimer()
	{
		timer = new System.Timers.Timer();
		timer.SynchronizingObject = this;
		// 30ミリ秒ごとに指定したイベントハンドラを実行する
		timer.Elapsed += new System.Timers.ElapsedEventHandler(MyTimer);
		timer.Interval = 30;
		timer.AutoReset = true;
	}	

	// タイマーのイベントハンドラ
	public void MyTimer(object sender, System.Timers.ElapsedEventArgs e)
	{
		if(lv==2){
				string f=current+"\\tool\\tmp.html";
				if(System.IO.File.Exists(f)){
					_AddSearch();
				}
		}
	}	

	private void SetForm(){
		this.Text="検索結果 - NetNovel";
		BackColor=Color.Aqua;	// 背景色
		FormBorderStyle = FormBorderStyle.Fixed3D;
		Width = 640;	// 横幅
		Height = 480;	// 高さ
		MaximizeBox = true;	// 最大化ボタン
		Font=new Font("ＭＳ Ｐ明朝",14);	// 全体のフォント
	}

	protected override void OnFormClosing(FormClosingEventArgs e){
		base.OnFormClosing(e);

		// フォームを閉じる原因によって処理を変える
		if( e.CloseReason==CloseReason.UserClosing){
			// 戻る操作で閉じたかどうか
			if( !userClosingFlag ){
				// だったらキャンセルして閉じない
				e.Cancel = true;
				return;
			}
		    Application.ExitThread();

		}else{
            Application.ExitThread();
        }
	}

	private void lb1Event(object sender, PreviewKeyDownEventArgs e) {
		if(e.KeyCode==Keys.Escape){
			back();return;
		} 

		if(e.KeyCode==Keys.Return){
			AddSearch();
		} 

		if(e.KeyCode==Keys.Space){
			touroku();
		} 
	}

	private void back(){
		userClosingFlag=false;
		mf.SearchBack(t);
		mf.Show();
		Close();
		this.Dispose();
	}

	// 検索
	private void AddSearch(){
		int idx=lb1.SelectedIndex;
		// Same boundary as in the writer list: only rows at or past cc start a download.
		if(idx>=cc){
			item=lb1.SelectedItem.ToString();
			Execute.kill("URLDownload.exe");
			string[] f=item.Split(',');
			Execute.process(current+"\\tool\\URLDownload.exe",f[1],1,0);
			lv=2;
			timer.Start();
		}
	}

	private void _AddSearch(){
		timer.Stop();
		lv=0;
		add2();
	}

	// 登録
	private void touroku(){
		t=1;
		int index=lb1.SelectedIndex;
		// Page-link rows and an empty selection have no work to register.
		if(index<0||index>=cc){
			return;
		}
		string dir1=current+"\\data\\"+title[index];
		ini=new IniFile(dir1+".ini");
		ini["source","title"]=title[index];
		// writer comes from the row's own second field, not from one name for the whole page.
		ini["source","writer"]=writer[index];
		ini["source","URL"]=files1[index];
		ini["source","type"]=type[index];
		ini["source","allpage"]=number[index].Replace(",","");
		ini["source","page"]="1";
		ini["source","cursor"]="0";
		ini["source","markpage"]="1";
		ini["source","markcursor"]="0";
		if(!Directory.Exists(dir1)){
			Directory.CreateDirectory(dir1);
		}
		scr.speak("登録");
	}

}
