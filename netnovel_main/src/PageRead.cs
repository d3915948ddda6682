/*
 * Asks for a page count and starts the reading program at it. The constructor follows
 * startup/inifile in netnovel_setings.ini to another INI file and fills the box with that file's
 * source/allpage value. Enter or the run button calls page_read(). It writes that path, mode 2 and
 * the box text as startup/page back to netnovel_setings.ini, launches netnovel_reading1.exe and
 * ends the thread. Escape or cancel returns to the calling form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

class PageRead : Form{

	private MyForm mf;

	private Label ll1;
	private TextBox tb;
	private Button btn1,btn2;
	private bool userClosingFlag=true;
	private string current=Program.folder;
	/// <summary>
	/// Path read from startup/inifile; page_read() writes the same path back so the reader opens
	/// that file.
	/// </summary>
	private string file;

	private IniFile ini;

	private MenuStrip menuStrip1;


	public PageRead(MyForm _mf) {
		mf=_mf;

		SetForm();

		ll1=new Label();
		ll1.AutoSize=true;
		ll1.Location=new Point(80,100);
		ll1.Name="ll1";
		ll1.Size=new Size(620,30);
		ll1.TabIndex=0;
		ll1.Text="page数";
		ll1.TextAlign=ContentAlignment.MiddleCenter;
	
		tb=new TextBox();
		tb.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
		tb.AutoCompleteSource = AutoCompleteSource.FileSystem;
		tb.Location=new Point(10,130);
		tb.Name="tb";
		tb.Size=new Size(620,30);
		tb.TabIndex=1;
		tb.ImeMode=ImeMode.Off;

		ini=new IniFile(current+"\\netnovel_setings.ini");
		file=ini["startup","inifile"];
		ini=new IniFile(file);
		// The box starts at the stored total, so pressing Enter at once passes that value on.
		tb.Text=ini["source","allpage"];

		btn1=new Button();
		btn1.Location=new Point(400,180);
		btn1.Name="btn1";
		btn1.Size=new Size(120,30);
		btn1.TabIndex=6;
		btn1.Text="実行";
		btn1.UseVisualStyleBackColor=true;

		btn2=new Button();
		btn2.Location=new Point(400,210);
		btn2.Name="btn1";
		btn2.Size=new Size(120,30);
		btn2.TabIndex=6;
		btn2.Text="キャンセル";
		btn2.UseVisualStyleBackColor=true;

		Controls.AddRange(new Control[]{ll1,tb,btn1,btn2});

		tb.PreviewKeyDown += new PreviewKeyDownEventHandler(this.tbEvent);

		btn1.Click += new EventHandler(this.btn1event);
		btn2.Click += new EventHandler(this.btn2event);

	}

	private void tbEvent(object sender, PreviewKeyDownEventArgs e) {
		if(e.KeyCode==Keys.Escape){
			back();
		} 
		if(e.KeyCode==Keys.Return){
			page_read();
		} 
	}

	private void btn1event(object sender, EventArgs e) {
		page_read();
	}

	private void page_read(){
		tb.ImeMode=ImeMode.Off;
		ini=new IniFile(current+"\\netnovel_setings.ini");
		ini["startup","inifile"]=file;
		ini["startup","mode"]="2";
		// Whatever the box holds is written as is, including an empty string.
		ini["startup","page"]=tb.Text;
		Execute.kill("URLDownload.exe");
		string exe=current+"\\netnovel_reading1.exe";
		Execute.start2(exe,"",1);
		Application.ExitThread();	
	}

	private void btn2event(object sender, EventArgs e) {
		back();
	}

	private void back(){
		userClosingFlag=false;
		mf.Show();
		Close();
		this.Dispose();
	}

	private void SetForm(){
		this.Text="pページ数を指定して読み上げ - NetNovel";
		BackColor=Color.Aqua;	// 背景色
		FormBorderStyle = FormBorderStyle.Fixed3D;
		Width = 640;	// 横幅
		Height = 480;	// 高さ
		MaximizeBox = true;	// 最大化ボタン
		Font=new Font("ＭＳ Ｐ明朝",14);	// 全体のフォント
	}

	/// <summary>
	/// back() clears userClosingFlag, so the close it starts is cancelled here and ExitThread is
	/// not reached, while the calling form it showed keeps running. Any other close ends the
	/// thread.
	/// </summary>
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

}
