/*
 * Lets only one instance run: a named mutex taken without waiting makes a second launch return at
 * once. The first instance stores its folder, file name and first argument in static fields, runs
 * MyForm, plays a closing sound once the form's loop ends, and then releases the mutex.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;

class Program
{
    public static string folder = "";
    public static string filename = "";
    public static string[] cmds;
    public static string sw = "0";
    [STAThread]
    public static void Main(string[] args)
    {
        string mutexName = "netnovel_C#_hsp";
        System.Threading.Mutex mutex = new System.Threading.Mutex(false, mutexName);
        bool hasHandle = false;
        try
        {
            try
            {
                // A zero timeout returns false at once when another instance holds the mutex.
                hasHandle = mutex.WaitOne(0, false);
            }
            catch (AbandonedMutexException)
            {
                // The previous holder ended without releasing it, and this thread now owns the
                // mutex.
                hasHandle = true;
            }
            if (hasHandle == false)
            {
                return;
            }
            string path = Application.ExecutablePath;
            folder = Path.GetDirectoryName(path);
            filename = Path.GetFileName(path);
            cmds = Environment.GetCommandLineArgs();
            try
            {
                // Index 0 is the executable path, so with no argument this throws and sw becomes
                // "0".
                sw = cmds[1];
            }
            catch
            {
                sw = "0";
            }
        
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MyForm());
            Program pg = new Program();
            pg.ending();
        }

        finally
        {
            if (hasHandle)
            {
                mutex.ReleaseMutex();
            }
            mutex.Close();
        }
    }
    void ending()
    {
        scr.PlaySound2(folder + "\\wav\\s6.wav");
    }
}
