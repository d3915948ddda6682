/*
 * A dialog that takes a page number and builds a URL from two entries in the ini file. It starts
 * the external URLDownload tool with that URL, then polls every 30 ms for tool\tmp.html. Once that
 * file appears, it hands control to the main form's AllSearchKekka and closes itself. Cancel or
 * Escape stops the polling, kills the downloader and shows the main form again.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Timers;

class PageSearch : Form
{
    MyForm mf;

    Label l1;
    TextBox tb = new TextBox();

    Button b1;
    Button b3;

    IniFile ini;

    System.Timers.Timer timer;

    /// <summary>
    /// Stays true unless back or _allSearch clears it before calling Close. While true, a user
    /// close ends the message loop; while false, a UserClosing close is cancelled and the following
    /// Dispose removes the form.
    /// </summary>
    bool userClosingFlag = true;

    /// <summary>
    /// Base folder under which both the ini file and the tool directory are found.
    /// </summary>
    string current = Program.folder;

    string txt = "";

    public PageSearch(MyForm _mf)
    {
        mf = _mf;

        SetForm();

        ini = new IniFile(current + "\\netnovel_setings.ini");

        SetTimer();

        l1 = new Label();
        l1.Location = new System.Drawing.Point(80, 20);
        l1.Size = new System.Drawing.Size(300, 30);
        l1.Text = "ページ数";
        l1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

        tb.Location = new System.Drawing.Point(0, 50);
        tb.Size = new System.Drawing.Size(640, 30);
        tb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

        b1 = new Button();
        b1.Location = new System.Drawing.Point(350, 170);
        b1.Size = new System.Drawing.Size(120, 30);
        b1.Text = "検索開始";
        b1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
        
        b3 = new Button();
        b3.Location = new System.Drawing.Point(500, 220);
        b3.Size = new System.Drawing.Size(120, 30);
        b3.Text = "キャンセル";
        b3.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

        Controls.AddRange(new Control[] { l1, tb, b1, b3 });

        this.KeyPreview = false;
        // Handling keys on the text box itself lets Escape and Return act while it has focus.
        tb.PreviewKeyDown += new PreviewKeyDownEventHandler(tbEvent);

        b1.Click += btn1;
        b3.Click += btn3;

        this.KeyPreview = true;
        this.KeyDown += formKeyDown;
    }

    void formKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
        
        }
    }

    void tbEvent(object sender, PreviewKeyDownEventArgs e)
    {
        switch (e.KeyCode)
        {
            case Keys.Escape:
                back();
                break;

            case Keys.Return:
                pageSearch();
                break;
        }
    }

    void btn1(object sender, EventArgs e)
    {
        pageSearch();
    }


    void btn3(object sender, EventArgs e)
    {
        back();
    }

    void back()
    {
        // Stops the polling and any running download before returning, so its page cannot trigger
        // results later.
        timer.Stop();
        // Kills by process name, so every running URLDownload.exe is ended, not only the one this
        // dialog started.
        Execute.kill("URLDownload.exe");
        userClosingFlag = false;
        mf.Show();
        this.Close();
        this.Dispose();
    }

    void pageSearch()
    {
        // Reloading on each search picks up ini edits made after the dialog opened.
        ini = new IniFile(current + "\\netnovel_setings.ini");

        // For example, if URL1 is "x?q=a&keyword=1", URL2 is "&p=" and the text is "3", the URL
        // becomes "x?q=a&p=3".
        string tmp_url1 = ini["pagesearch", "URL1"].Replace("&keyword=1", "");
        string tmp_url2 = ini["pagesearch", "URL2"];

        int page;
        // Empty or non-numeric text returns here, before any download starts or the timer runs.
        if (!int.TryParse(tb.Text, out page))
        {
            return;
        }

        string url = tmp_url1 + tmp_url2 + page;

        Execute.process(current + "\\tool\\URLDownload.exe", url, 1, 0);

        // Polling only begins once the downloader has been launched.
        timer.Start();
    }

    void _allSearch()
    {
        // Stopping first keeps the repeating timer from entering this method again while the form
        // closes.
        timer.Stop();

        userClosingFlag = false;
        mf.AllSearchKekka();
        this.Close();
        this.Dispose();
    }

    public void SetTimer()
    {
        timer = new System.Timers.Timer();
        // Raising Elapsed on the form's thread lets MyTimer close the form and call the main form
        // directly.
        timer.SynchronizingObject = this;
        timer.Elapsed += new System.Timers.ElapsedEventHandler(MyTimer);
        timer.Interval = 30;
        timer.AutoReset = true;
    }

    /// <summary>
    /// Runs every 30 ms on the form's thread until tool\tmp.html exists; the file's existence is the
    /// only sign the download finished, so a leftover file from an earlier run ends the wait at
    /// once.
    /// </summary>
    public void MyTimer(object sender, System.Timers.ElapsedEventArgs e)
    {
        string file = current + "\\tool\\tmp.html";

        if (File.Exists(file))
        {
            _allSearch();
        }
    }

    private void SetForm()
    {
        this.Text = "ページを指定して検索 - NetNovel";
        this.BackColor = Color.Aqua;
        this.FormBorderStyle = FormBorderStyle.Fixed3D;
        this.Width = 640;
        this.Height = 480;
        this.MaximizeBox = false;
        this.Font = new Font("ＭＳ Ｐ明朝", 14);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        base.OnFormClosing(e);

        // Closes for any other reason, such as a Windows shutdown, always end the thread.
        if (e.CloseReason == CloseReason.UserClosing)
        {
            if (userClosingFlag == false)
            {
                e.Cancel = true;
            }
            else
            {
                //親も閉じる
                Application.ExitThread();
            }
        }
        else
        {
            //上記以外の場合
            Application.ExitThread();
        }
    }
}
