using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Test helper: a fresh copy of the program folder out/ for each test, and the suite's exes
// loaded as assemblies, driven through their own (private) members.
public class Suite : IDisposable
{
    public static readonly string Out = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "out"));
    public static readonly Encoding Sjis = Encoding.GetEncoding(932);
    public readonly string Dir;

    public Suite()
    {
        Dir = Path.Combine(Path.GetTempPath(), "nn" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Copy(Out, Dir);
        File.Copy(Path.Combine(Out, "..", "netnovel_main", "netnovel_setings.ini"), Path.Combine(Dir, "netnovel_setings.ini"), true);
    }

    public const string Site = "http://127.0.0.1:8931/";

    // A registered work: data\<title>.ini (or another folder's) and its folder.
    public string Work(string folder, string title, string id, string allpage = "3", string writer = "")
    {
        Directory.CreateDirectory(Path.Combine(Dir, folder, title));
        Ini(folder + "/" + title + ".ini", "[source]\ntitle=" + title + "\nwriter=" + writer + "\nURL=" + Site + id + "/\ntype=連載\nallpage=" + allpage + "\npage=1\ncursor=0\n");
        return Path.Combine(Dir, folder, title + ".ini");
    }

    // Reads a key through the program's own IniFile.
    public string IniKey(string file, string section, string key)
    {
        object ini = Activator.CreateInstance(Exe("netnovel_main.exe").GetType("IniFile"), Path.Combine(Dir, file));
        return (string)ini.GetType().GetProperty("Item").GetValue(ini, new object[] { section, key });
    }

    // The main form, started as Program.Main does with argument sw; the keyword page is taken
    // as already fetched today unless fetch is set.
    public Form Main(string sw = "0", bool fetch = false)
    {
        Set(Exe("netnovel_main.exe").GetType("Program"), "sw", sw);
        if (!fetch)
        {
            File.WriteAllText(Path.Combine(Dir, "keyword.html"), "<div class=\"keywords\"><ul><li><a href=\"" + Site + "search?word=%E7%8C%AB&keyword=1\">猫</a></li></ul></div>");
            Setting("date=\r\n", "date=" + DateTime.Now.ToString("yyyy/MM/dd") + "\r\n");
        }
        Form f = (Form)Create("netnovel_main.exe", "MyForm");
        f.Show();
        return f;
    }

    public Form Storage(string fol, string sw = "0")
    {
        Set(Exe("netnovel_storage.exe").GetType("Program"), "sw", sw);
        Setting("storage=all", "storage=" + fol);
        Form f = (Form)Create("netnovel_storage.exe", "MyForm");
        f.Show();
        return f;
    }

    public static string[] Items(object form, string list = "lb1")
    {
        ListBox lb = (ListBox)Get(form, list);
        string[] items = new string[lb.Items.Count];
        lb.Items.CopyTo(items, 0);
        return items;
    }

    public static void Select(object form, int row, string list = "lb1")
    {
        ((ListBox)Get(form, list)).SelectedIndex = row;
    }

    // Runs each step on the next form of its type that shows, from a timer of the test's own,
    // so that steps run inside the program's modal dialogs; Wait() pumps until all have run.
    System.Collections.Generic.Queue<Tuple<string, Action<Form>>> steps = new System.Collections.Generic.Queue<Tuple<string, Action<Form>>>();
    System.Windows.Forms.Timer stepTimer;
    Exception failure;

    public void On(string type, Action<Form> act)
    {
        steps.Enqueue(Tuple.Create(type, act));
        if (stepTimer != null) return;
        stepTimer = new System.Windows.Forms.Timer();
        stepTimer.Interval = 50;
        stepTimer.Tick += delegate
        {
            if (steps.Count == 0) return;
            foreach (Form f in Application.OpenForms)
            {
                if (f.GetType().Name == steps.Peek().Item1 && f.Visible && !f.IsDisposed)
                {
                    stepTimer.Stop();
                    try
                    {
                        steps.Dequeue().Item2(f);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                        steps.Clear();
                        f.Dispose();
                    }
                    stepTimer.Start();
                    return;
                }
            }
        };
        stepTimer.Start();
    }

    // Answers a message box (button "Yes"/"No") or the folder dialog ("OK" with the chosen path)
    // as a user would.
    public static void Answer(Form f, string button, string path = null)
    {
        foreach (Control c in f.Controls)
            if (c.Text == button) ((Button)c).PerformClick();
        if (path != null)
            ((FolderBrowserDialog)f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f)).SelectedPath = path;
    }

    // What the reader stand-in printed, once it has run.
    public string Reader()
    {
        string log = Path.Combine(Dir, "reading.log");
        Until(() => File.Exists(log));
        return File.ReadAllText(log).Trim();
    }

    public void Wait()
    {
        Until(() => steps.Count == 0, 40000);
        stepTimer.Stop();
        stepTimer = null;
        if (failure != null) throw new Exception("step failed", failure);
    }

    // Copies the programs and the folder layout of out/, but none of the works.
    static void Copy(string from, string to, bool works = false)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from))
            if (!works && !f.EndsWith(".ini") && !f.EndsWith(".html") && !f.EndsWith(".log")) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from))
        {
            string name = Path.GetFileName(d);
            if (!works) Copy(d, Path.Combine(to, name), name == "data" || name == "text" || Path.GetFileName(from) == "storage");
        }
    }

    // Folders are removed when the tests end, since a program's sound may still be playing.
    static System.Collections.Generic.List<string> done = new System.Collections.Generic.List<string>();

    public void Dispose()
    {
        if (done.Count == 0)
            AppDomain.CurrentDomain.ProcessExit += delegate { foreach (string d in done) try { Directory.Delete(d, true); } catch { } };
        done.Add(Dir);
    }

    // Runs a test on a thread of its own, since the programs end their thread (Application.ExitThread).
    public static void Run(Action<Suite> body)
    {
        Exception err = null;
        Thread t = new Thread(() =>
        {
            try
            {
                using (Suite s = new Suite()) body(s);
            }
            catch (Exception e)
            {
                err = e;
            }
        });
        t.SetApartmentState(ApartmentState.STA);
        t.Start();
        t.Join();
        if (err != null) throw new Exception("test failed", err);
    }

    public static Assembly Exe(string name)
    {
        return Assembly.LoadFrom(Path.Combine(Out, name));
    }

    // Sets Program.folder of the exe to this folder and creates the named form with args.
    public object Create(string exe, string type, params object[] args)
    {
        Assembly a = Exe(exe);
        Set(a.GetType("Program"), "folder", Dir);
        return Activator.CreateInstance(a.GetType(type), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
    }

    public static void Set(Type t, string field, object value)
    {
        t.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    public static object Get(object o, string field)
    {
        return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    public static object Call(object o, string method, params object[] args)
    {
        return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
    }

    // Sends a key to a control's PreviewKeyDown handler as the form registered it.
    public static void Key(object form, string handler, Keys key)
    {
        Call(form, handler, Get(form, handler.Replace("Event", "")), new PreviewKeyDownEventArgs(key));
    }

    public void Ini(string path, string text)
    {
        File.WriteAllText(Path.Combine(Dir, path), text.Replace("\n", "\r\n"), Sjis);
    }

    // Changes a line of the program folder's netnovel_setings.ini.
    public void Setting(string from, string to)
    {
        File.WriteAllText(Path.Combine(Dir, "netnovel_setings.ini"), Read("netnovel_setings.ini").Replace(from, to), Sjis);
    }

    public string Read(string path)
    {
        return File.ReadAllText(Path.Combine(Dir, path), Sjis);
    }

    // Pumps this thread's messages until cond holds.
    public static void Until(Func<bool> cond, int ms = 20000)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!cond())
        {
            if (sw.ElapsedMilliseconds > ms) throw new TimeoutException();
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }
}
