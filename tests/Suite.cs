using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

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
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from))
            if (!f.EndsWith(".html")) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from))
            if (Path.GetFileName(d) != "data" && Path.GetFileName(d) != "text") Copy(d, Path.Combine(to, Path.GetFileName(d)));
            else Directory.CreateDirectory(Path.Combine(to, Path.GetFileName(d)));
    }

    public void Dispose()
    {
        try { Directory.Delete(Dir, true); } catch { }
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
