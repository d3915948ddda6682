/*
 * Lists up to ten history entries from the INI file named by startup/inifile in
 * netnovel_setings.ini and starts the reading program with the chosen one. add() fills the list
 * and keeps the same entries in buf, joined with CRLF and in list order. Enter rewrites that
 * history with the chosen row first, sets mode 3 and mark 1 in netnovel_setings.ini, launches
 * netnovel_reading1.exe and ends this thread. Escape or the cancel button returns to the form
 * given to the constructor.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

class MarkRead : Form{

	private MyForm mf;

	private Label ll1;
	private ListBox lb1;
	private Button btn1;
	/// <summary>
	/// True until back() runs; OnFormClosing reads it to tell a return to the calling form apart
	/// from a close that ends the thread.
	/// </summary>
	private bool userClosingFlag=true;
	private string current=Program.folder;
	private string file,buf="";

	private IniFile ini;

	private MenuStrip menuStrip1;


	public MarkRead(MyForm _mf) {
		mf=_mf;

		SetForm();
		ini=new IniFile(current+"\\netnovel_setings.ini");

		ll1=new Label();
		ll1.AutoSize=true;
		ll1.Location=new Point(80,50);
		ll1.Name="ll1";
		ll1.Size=new Size(620,30);
		ll1.TabIndex=0;
		ll1.Text="履歴一覧";
		ll1.TextAlign=ContentAlignment.MiddleCenter;
	
		lb1=new ListBox();
		lb1.Location=new Point(10,80);
		lb1.Name="lb1";
		lb1.Size=new Size(620,350);

		btn1=new Button();
		btn1.Location=new Point(400,450);
		btn1.Name="btn1";
		btn1.Size=new Size(120,30);
		btn1.TabIndex=6;
		btn1.Text="キャンセル";
		btn1.UseVisualStyleBackColor=true;

		Controls.AddRange(new Control[]{ll1,lb1,btn1});
		add();

		lb1.PreviewKeyDown += new PreviewKeyDownEventHandler(this.lb1Event);

		btn1.Click += new EventHandler(this.btn1event);

	}

	private void add(){
		ini=new IniFile(current+"\\netnovel_setings.ini");
		file=ini["startup","inifile"];
		ini=new IniFile(file);
		buf="";
		int cc=0;
		// Empty keys are skipped, so row i of the list always matches line i of buf even when the
		// numbered keys have gaps.
		for(int i=1;i<11;i++){
			string st=ini["history",i.ToString()];
			if(st!=""){
				cc++;
				lb1.Items.Add(st);
				buf+=st+"\r\n";
			}
		}
		// With no entries nothing is selected, and a later Enter stops at the SelectedIndex check.
		if(cc==0){
			return;
		}

		lb1.SetSelected(0,true);
		lb1.Refresh();
		lb1.Focus();
	}

	private void lb1Event(object sender, PreviewKeyDownEventArgs e) {
		if(e.KeyCode==Keys.Escape){
			back();
		} 
		if(e.KeyCode==Keys.Return){
			int idx=lb1.SelectedIndex;
			if(idx<0){return;}
			// The flags go to netnovel_setings.ini, while the reordered history goes to the file
			// whose path was read into file.
			ini=new IniFile(current+"\\netnovel_setings.ini");
			ini["startup","mode"]="3";
			ini["startup","mark"]="1";
			ini=new IniFile(file);
			// Moves the chosen entry to the front. For [A,B,C] with B chosen: [A,"",C], then
			// "B\r\nA\r\n\r\nC"; the blank line where B was is dropped by the second Split.
			string[] items=buf.Split(new[] { "\r\n" }, StringSplitOptions.None);
			string st=items[idx];
			items[idx]="";
			buf=String.Join("\r\n",items);
			buf=st+"\r\n"+buf;
			// Picking the last row leaves a trailing CRLF: C from A, B, C gives C, A, B and then
			// CRLF, and TrimEnd removes it.
			buf=buf.TrimEnd();
			items=buf.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			int cc=items.Length;
			// All ten keys are written; keys beyond the new count are emptied.
			if(cc>10){cc=10;}
			for(int i=0;i<10;i++){
				ini["history",(i+1).ToString()]=i<cc?items[i]:"";
			}			
			Execute.kill("URLDownload.exe");
			string exe=current+"\\netnovel_reading1.exe";
			Execute.start2(exe,"",1);
			Application.ExitThread();	
		} 
	}

	private void btn1event(object sender, EventArgs e) {
		back();
	}

	private void back(){
		userClosingFlag=false;
		mf.Show();
		Close();
		this.Dispose();
	}

	private void SetForm(){
		this.Text="履歴から読み上げ - NetNovel";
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

}
