using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

// The suite's downloader: tool\URLDownload.exe URL leaves the page, bytes as received, as
// tmp.html in its own folder. The file is written under another name and then renamed, so
// tmp.html appears only when complete.
class URLDownload
{
    public static int Main(string[] args)
    {
        string folder = Path.GetDirectoryName(Application.ExecutablePath);
        string part = Path.Combine(folder, "tmp.html.part");
        string done = Path.Combine(folder, "tmp.html");
        WebClient wc = new WebClient();
        wc.Headers.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.3; Trident/7.0; rv:11.0) like Gecko");
        File.WriteAllBytes(part, wc.DownloadData(args[0]));
        File.Delete(done);
        File.Move(part, done);
        return 0;
    }
}
