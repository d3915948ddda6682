using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Forms;

class Program
{
    public static string folder = "";
    public static string txt = "";
    public static string html;
    public static string buf;
    public static string inipath = "";
    public static string filepath;
    public static IniFile ini;
    [STAThread]
    public static void Main(string[] args)
    {
        string path = Application.ExecutablePath;
        folder = Path.GetDirectoryName(path);
        DirectoryInfo di = new DirectoryInfo( folder );
        DirectoryInfo parent = di.Parent;
        // The settings file sits in the parent of the executable's folder.
        inipath = parent.FullName + @"\netnovel_setings.ini";
        ini = new IniFile(inipath);
        /*---------------------------- S E T I N G S --------------------------------*/
        string inifile = ini["textsave","inifile"];
        string source = ini["textsave","URL"];
        string savef = ini["textsave","folder"];
        
        int start = int.Parse(ini["textsave","start"]);
        int last = int.Parse(ini["textsave","last"]);


        // Inclusive range: start 3 and last 5 fetch pages 3, 4 and 5. If start exceeds last,
        // nothing is fetched, yet an empty file is still saved and last is still recorded.
        for(int i=start;i<last+1;i++){
            string url = source + i +"/";
            html = "";
            	WebClient wc = new WebClient();
                wc.Headers.Add("User-Agent",
                               "Mozilla/5.0 (Windows NT 6.3; Trident/7.0; rv:11.0) like Gecko");
				Byte[] httpData = wc.DownloadData( url );
				wc.Dispose();
			Encoding enc = Encoding.UTF8;
			html = enc.GetString(httpData);

            /*--------------------------- D A T A ---------------------------------*/
            html = html.Replace("\n","");
            html = html.Replace("\r","");
            html = Analyze.html(html);
            buf = "";
            buf = Analyze.GetTag(html,ini["page","pageTag"],0);
            buf += Analyze.GetTag(html,ini["page","subTitle"],0);
            buf += Analyze.GetTag(html,ini["page","honbun"],0);
            
        	// Breaks must be inserted before tags are stripped, or paragraph boundaries vanish
        	// with the markup.
        	buf = Regex.Replace(buf, "<br />|</div>|</p>", "\r\n");
            // Breaks after each 。, keeping a following 」 or " on the same line.
            buf = Regex.Replace(buf, "。([」\"]?)", "。$1\r\n");
		// タグはすべて取る
			buf = Regex.Replace(buf, "<(\".*?\"|'.*?'|[^'\"])*?>", ""); // タグ
		// 先頭が改行ならそれは除去
			buf = Regex.Replace(buf, "^\r\n", "");
			buf = Regex.Replace(buf, @"\([・,、.]+\)", "・");
			buf = Regex.Replace(buf, "&quot;", "\"");
			buf = Regex.Replace(buf, "&amp;", "&");
			buf = Regex.Replace(buf, "&lt;", "<");
			buf = Regex.Replace(buf, "&gt;", ">");
			buf = Regex.Replace(buf, "&nbsp;", " ");
			buf = Regex.Replace(buf, "&ensp;", " ");
			buf = Regex.Replace(buf, "&emsp;", " ");
			buf = Regex.Replace(buf, "&thinsp;", " ");
			buf = Regex.Replace(buf, "&copy;", "c");
			buf = Regex.Replace(buf, "&laquo;", "≪");
			buf = Regex.Replace(buf, "&raquo;", "≫");
            
            // Drops lines holding only spaces or tabs.
            buf = Regex.Replace(buf, "^[ \t]*\r\n", "", RegexOptions.Multiline);
            txt +="\r\n<"+ i +"page>\r\n"+ buf +"\r\n";
#if TEXTSAVE
            // tool\textsave.exe: one file a page, p<page>.txt, instead of the joined file.
            SetFile.sSave(savef + @"\p"+String.Format("{0:00000}",i) +".txt",txt);
            txt = "";
#endif
            scr.PlaySound0(folder + @"\wav\b2.wav");
        }
        // Start 12 and last 345 give p00012_00345.txt.
#if !TEXTSAVE
        filepath = savef +  @"\p"+String.Format("{0:00000}_{1:00000}",start,last) +".txt";
		SetFile.sSave(filepath,txt);
#endif
        scr.PlaySound2(folder + @"\wav\s02.wav");

		// Switches to the settings file named by the inifile key to record the last page.
		ini = new IniFile(inifile);
		ini["source","page"] = last.ToString();
    }

    
}
