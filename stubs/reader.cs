using System;
using System.IO;
using System.Windows.Forms;

// Stand-in for the reader programs netnovel_reading1.exe (title and serial-folder lists) and
// netnovel_reading2.exe (text list), which are not part of this source: it reads the hand-off in
// [startup] of netnovel_setings.ini beside it and prints which work it would read and from where
// (also appended to reading.log in its folder).
class Reader
{
    static void Main()
    {
        string folder = Path.GetDirectoryName(Application.ExecutablePath);
        IniFile ini = new IniFile(folder + "\\netnovel_setings.ini");
        IniFile work = new IniFile(ini["startup", "inifile"]);
        string mode = ini["startup", "mode"];
        string from = mode == "1" ? "page " + work["source", "page"] + " cursor " + work["source", "cursor"]
            : mode == "2" ? "page " + ini["startup", "page"]
            : "history " + work["history", ini["startup", "mark"]];
        string where = work["source", "URL"] != "" ? work["source", "URL"] : work["source", "path"];
        string line = Path.GetFileName(Application.ExecutablePath) + ": " + work["source", "title"] + " " + where + " mode " + mode + " from " + from;
        Console.WriteLine(line);
        File.AppendAllText(Path.Combine(folder, "reading.log"), line + "\n");
    }
}
