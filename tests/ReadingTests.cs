/*
 * Checks how the main, storage and text lists start a reader and how they delete and move works.
 * s.Reader() reads the one line the started reader writes, naming the exe, title, URL or path,
 * mode and start point. Mode 1 starts from the saved page and cursor, mode 2 from a given page,
 * and mode 3 from a history entry. A window hides once it starts a reader, so tests delete
 * reading.log and open a new window before the next start. Deletes and moves are answered through
 * MessageBoxForm and DialogForm handlers and checked on disk.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// Issue 6: reading hand-off to the reader stand-in, and the work lists' file jobs.
public class ReadingTests
{
    const string Cat = "転生したら猫だった";

    /// <summary>
    /// The saved page (5) is larger than allpage (3). The Enter test shows that it is still passed
    /// on unchanged. extra is appended to the ini, for example as a [history] section.
    /// </summary>
    static Form MainWith(Suite s, string extra = "")
    {
        s.Ini("data/" + Cat + ".ini", "[source]\ntitle=" + Cat + "\nURL=" + Suite.Site + "n0001/\nallpage=3\npage=5\ncursor=12\n" + extra);
        Directory.CreateDirectory(Path.Combine(s.Dir, "data", Cat));
        return s.Main();
    }

    [Fact]
    public void EnterStartsReader1AtTheSavedPageAndEndsTheProgram()
    {
        Suite.Run(s =>
        {
            Form f = MainWith(s);
            Suite.Key(f, "lb1Event", Keys.Return);
            Assert.Equal("netnovel_reading1.exe: " + Cat + " " + Suite.Site + "n0001/ mode 1 from page 5 cursor 12", s.Reader());
            // The main window hides once the reader has started.
            Assert.False(f.Visible);
        });
    }

    [Fact]
    public void CtrlEnterStartsFromTheFirstPage()
    {
        Suite.Run(s =>
        {
            Form f = MainWith(s);
            Suite.Key(f, "lb1Event", Keys.Return | Keys.Control);
            Assert.Equal("netnovel_reading1.exe: " + Cat + " " + Suite.Site + "n0001/ mode 2 from page 1", s.Reader());
        });
    }

    [Fact]
    public void PageDialogShowsAllpageCancelsAndHandsTheTypedPage()
    {
        Suite.Run(s =>
        {
            Form f = MainWith(s);
            s.On("PageRead", d =>
            {
                // The page box starts filled with allpage.
                Assert.Equal("3", ((TextBox)Suite.Get(d, "tb")).Text);
                Suite.Key(d, "tbEvent", Keys.Escape);
            });
            Suite.Key(f, "lb1Event", Keys.P | Keys.Control);
            s.Wait();
            // Escape cancels without starting a reader and leaves the main window usable.
            Assert.True(f.Visible && f.Enabled);
            s.On("PageRead", d =>
            {
                ((TextBox)Suite.Get(d, "tb")).Text = "2";
                Suite.Call(d, "btn1event", null, EventArgs.Empty);
            });
            Suite.Key(f, "lb1Event", Keys.P | Keys.Control);
            s.Wait();
            Assert.Equal("netnovel_reading1.exe: " + Cat + " " + Suite.Site + "n0001/ mode 2 from page 2", s.Reader());
        });
    }

    [Fact]
    public void HistoryEntryMovesToTheTopAndIsRead()
    {
        Suite.Run(s =>
        {
            // Entry 2 is empty, so the dialog lists only A, C and D.
            Form f = MainWith(s, "[history]\n1=A\n2=\n3=C\n4=D\n");
            // Trace: picking row 2 (D) from A, C, D moves D to the top, giving D, A, C. Picking
            // row 2 again (C) gives C, D, A. The stored keys become 1=C, 2=D, 3=A, and the gap
            // left by the old empty entry is gone.
            foreach (string[] rows in new[] { new[] { "A", "C", "D" }, new[] { "D", "A", "C" } })
            {
                s.On("MarkRead", d =>
                {
                    Assert.Equal(rows, Suite.Items(d));
                    Suite.Select(d, 2);
                    Suite.Key(d, "lb1Event", Keys.Return);
                });
                Suite.Key(f, "lb1Event", Keys.M | Keys.Control);
                s.Wait();
                Assert.Equal("netnovel_reading1.exe: " + Cat + " " + Suite.Site + "n0001/ mode 3 from history " + rows[2], s.Reader());
                // The reader start hides the window, so the log is cleared and a new main window
                // is opened for the next round.
                File.Delete(Path.Combine(s.Dir, "reading.log"));
                f = s.Main();
            }
            Assert.Equal(new[] { "C", "D", "A", "", "" }, Array.ConvertAll(new[] { "1", "2", "3", "4", "5" }, k => s.IniKey("data/" + Cat + ".ini", "history", k)));
        });
    }

    [Fact]
    public void HistoryEnterDoesNothingWithoutHistory()
    {
        Suite.Run(s =>
        {
            Form f = MainWith(s);
            s.On("MarkRead", d =>
            {
                // With no history rows, Return neither closes the dialog nor starts a reader.
                // btn1event then closes it.
                Suite.Key(d, "lb1Event", Keys.Return);
                Assert.True(d.Visible);
                Suite.Call(d, "btn1event", null, EventArgs.Empty);
            });
            Suite.Key(f, "lb1Event", Keys.M | Keys.Control);
            s.Wait();
            Assert.True(f.Visible);
            Assert.False(File.Exists(Path.Combine(s.Dir, "reading.log")));
        });
    }

    // An empty list, or a work with no history, gives Enter nothing to read.
    [Fact]
    public void EnterWithNothingSelectedDoesNothing()
    {
        Suite.Run(s =>
        {
            Form f = s.Main();
            Suite.Key(f, "lb1Event", Keys.Return);
            Assert.True(f.Visible);
            Form st = s.Storage("all");
            Suite.Key(st, "lb1Event", Keys.Return);
            Assert.True(st.Visible);
            // The storage window is opened again so that it lists the work just created, which has
            // no history.
            s.Work("storage/all", Cat, "n0001");
            st = s.Storage("all");
            s.On("MarkRead", d =>
            {
                Suite.Key(d, "lb1Event", Keys.Return);
                Assert.True(d.Visible);
                Suite.Call(d, "btn1event", null, EventArgs.Empty);
            });
            Suite.Call(st, "histread_Click", null, EventArgs.Empty);
            s.Wait();
            Assert.False(File.Exists(Path.Combine(s.Dir, "reading.log")));
        });
    }

    [Fact]
    public void DeleteAsksAndRemovesTheWorkOrAll()
    {
        Suite.Run(s =>
        {
            Form f = MainWith(s);
            s.Work("data", "星の海を渡る", "n0002");
            // add1 is called so that the list also holds the second work.
            Suite.Call(f, "add1");
            // Row text is title + "(" + type + " " + allpage + "page) " + writer. This ini has no
            // type or writer, so the row is "( 3page) " with a trailing space.
            Suite.Select(f, Array.IndexOf(Suite.Items(f), Cat + "( 3page) "));
            // Answering No must leave the work's ini in place.
            s.On("MessageBoxForm", d => Suite.Answer(d, "No"));
            Suite.Key(f, "lb1Event", Keys.Delete);
            s.Wait();
            Assert.True(File.Exists(Path.Combine(s.Dir, "data", Cat + ".ini")));
            s.On("MessageBoxForm", d => Suite.Answer(d, "Yes"));
            Suite.Key(f, "lb1Event", Keys.Delete);
            s.Wait();
            Assert.False(File.Exists(Path.Combine(s.Dir, "data", Cat + ".ini")));
            Assert.False(Directory.Exists(Path.Combine(s.Dir, "data", Cat)));
            Assert.Equal(new[] { "星の海を渡る(連載 3page) " }, Suite.Items(f));
            s.On("MessageBoxForm", d => Suite.Answer(d, "Yes"));
            // With one row left, Delete removes that last work.
            Suite.Key(f, "lb1Event", Keys.Delete);
            s.Wait();
            Assert.Empty(Suite.Items(f));
            s.Work("data", "星の海を渡る", "n0002");
            Suite.Call(f, "add1");
            s.On("MessageBoxForm", d => Suite.Answer(d, "Yes"));
            // Ctrl+Delete asks once and removes every work in data.
            Suite.Key(f, "lb1Event", Keys.Delete | Keys.Control);
            s.Wait();
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(s.Dir, "data")));
            Assert.Empty(Suite.Items(f));
        });
    }

    // Ctrl+S (menu copy_Click): the folder dialog chooses "moved", the confirmation is answered Yes.
    static string MoveTo(Suite s, Form f)
    {
        string target = Path.Combine(s.Dir, "moved");
        // The folder dialog is answered with this path, so it has to exist first.
        Directory.CreateDirectory(target);
        s.On("DialogForm", d => Suite.Answer(d, "OK", target));
        s.On("MessageBoxForm", d => Suite.Answer(d, "Yes"));
        Suite.Call(f, "copy_Click", null, EventArgs.Empty);
        s.Wait();
        return target;
    }

    [Fact]
    public void MoveToAnotherFolderCopiesThenRemoves()
    {
        Suite.Run(s =>
        {
            Form f = MainWith(s);
            // A page file in the work's folder shows that the folder contents are copied before
            // the originals are removed.
            File.WriteAllText(Path.Combine(s.Dir, "data", Cat, "p00001.txt"), "x");
            string target = MoveTo(s, f);
            Assert.True(File.Exists(Path.Combine(target, Cat, "p00001.txt")));
            Assert.True(File.Exists(Path.Combine(target, Cat + ".ini")));
            Assert.False(File.Exists(Path.Combine(s.Dir, "data", Cat + ".ini")));
            Assert.False(Directory.Exists(Path.Combine(s.Dir, "data", Cat)));
        });
    }

    [Fact]
    public void MoveToASerialFolderMovesIniAndFolder()
    {
        Suite.Run(s =>
        {
            s.Work("data", Cat, "n0001", "9");
            s.Work("data", "星の海を渡る", "n0002", "9");
            Form f = s.Main();
            // Ctrl+C on the last row leaves li1 there; filing that work shortens the list.
            string last = Suite.Items(f)[1];
            // The title is the row text up to the first "(".
            last = last.Substring(0, last.IndexOf('('));
            Suite.Select(f, 1);
            Suite.Key(f, "lb1Event", Keys.C | Keys.Control);
            Suite.Until(() => s.IniKey("data/" + last + ".ini", "source", "allpage") != "9");
            // agyo1_Click files the work into storage/agyou, as both its ini and its folder.
            Suite.Call(f, "agyo1_Click", null, EventArgs.Empty);
            Assert.True(File.Exists(Path.Combine(s.Dir, "storage", "agyou", last + ".ini")));
            Assert.True(Directory.Exists(Path.Combine(s.Dir, "storage", "agyou", last)));
            Assert.False(File.Exists(Path.Combine(s.Dir, "data", last + ".ini")));
            Assert.Single(Suite.Items(f));
            // After the list shrinks, the selection moves to the remaining row 0.
            Assert.Equal(0, ((ListBox)Suite.Get(f, "lb1")).SelectedIndex);
        });
    }

    /// <summary>
    /// Waits until a process with exactly this mono command line is running, then kills it.
    /// </summary>
    static void Ends(Suite s, string exe, string args)
    {
        // With empty args this ends in a space; both sides are trimmed, so the comparison still
        // matches.
        string cmd = "mono " + Path.Combine(s.Dir, exe) + " " + args;
        Suite.Until(() => Array.Exists(Directory.GetDirectories("/proc"), p =>
        {
            // cmdline separates arguments with NUL characters, which are turned into spaces before
            // comparing. Entries with no readable cmdline, or processes that end while being read,
            // count as no match. Kill runs only after the command line matches.
            try { return File.ReadAllText(p + "/cmdline").Replace('\0', ' ').Trim() == cmd.Trim() && Kill(p); } catch { return false; }
        }));
    }

    static bool Kill(string proc)
    {
        // The directory name under /proc is the process id.
        System.Diagnostics.Process.GetProcessById(int.Parse(Path.GetFileName(proc))).Kill();
        return true;
    }

    [Fact]
    public void OpenSerialFolderStartsStorageWhoseEscapeStartsMainAgain()
    {
        Suite.Run(s =>
        {
            Form f = MainWith(s);
            Suite.Call(f, "all3_Click", null, EventArgs.Empty);
            // The folder to open is stored in the settings under startup/storage before the
            // storage exe is started.
            Assert.Equal("all", s.IniKey("netnovel_setings.ini", "startup", "storage"));
            Assert.False(f.Visible);
            // The started storage exe is killed, and the storage window is opened in-process in
            // its place.
            Ends(s, "netnovel_storage.exe", "");
            Form st = s.Storage("all");
            Suite.Key(st, "lb1Event", Keys.Escape);
            // Escape in the storage window starts the main exe with the argument 1.
            Ends(s, "netnovel_main.exe", "1");
        });
    }

    [Fact]
    public void StorageMenuReadsFromPageAndHistory()
    {
        Suite.Run(s =>
        {
            s.Ini("storage/all/" + Cat + ".ini", "[source]\ntitle=" + Cat + "\nURL=" + Suite.Site + "n0001/\nallpage=3\npage=5\ncursor=12\n[history]\n1=A\n2=B\n3=C\n");
            Form st = s.Storage("all");
            // Confirming without typing uses the prefilled allpage, which is 3.
            s.On("PageRead", d => Suite.Call(d, "btn1event", null, EventArgs.Empty));
            Suite.Call(st, "pageread_Click", null, EventArgs.Empty);
            s.Wait();
            Assert.Equal("netnovel_reading1.exe: " + Cat + " " + Suite.Site + "n0001/ mode 2 from page 3", s.Reader());
            File.Delete(Path.Combine(s.Dir, "reading.log"));
            st = s.Storage("all");
            s.On("MarkRead", d => { Suite.Select(d, 1); Suite.Key(d, "lb1Event", Keys.Return); });
            Suite.Call(st, "histread_Click", null, EventArgs.Empty);
            s.Wait();
            Assert.Equal("netnovel_reading1.exe: " + Cat + " " + Suite.Site + "n0001/ mode 3 from history B", s.Reader());
            // Picking B moves it to the top and pushes A down, so the list becomes B, A, C,
            // followed by an empty key.
            Assert.Equal(new[] { "B", "A", "C", "" }, Array.ConvertAll(new[] { "1", "2", "3", "4" }, k => s.IniKey("storage/all/" + Cat + ".ini", "history", k)));
            File.Delete(Path.Combine(s.Dir, "reading.log"));
            st = s.Storage("all");
            // Ctrl+Enter as the list passes it on: its PreviewKeyDown, then the form's menu shortcuts.
            Suite.Key(st, "lb1Event", Keys.Return | Keys.Control);
            Suite.Call(st, "ProcessCmdKey", Message.Create(((Control)Suite.Get(st, "lb1")).Handle, 0x100, IntPtr.Zero, IntPtr.Zero), Keys.Return | Keys.Control);
            Assert.Equal("netnovel_reading1.exe: " + Cat + " " + Suite.Site + "n0001/ mode 2 from page 1", s.Reader());
            File.Delete(Path.Combine(s.Dir, "reading.log"));
            st = s.Storage("all");
            // Plain Return in the storage list starts from the saved page and cursor, as in the
            // main window.
            Suite.Key(st, "lb1Event", Keys.Return);
            Assert.Equal("netnovel_reading1.exe: " + Cat + " " + Suite.Site + "n0001/ mode 1 from page 5 cursor 12", s.Reader());
        });
    }

    [Fact]
    public void StorageMenuDeletesAndMoves()
    {
        Suite.Run(s =>
        {
            s.Work("storage/all", Cat, "n0001");
            s.Work("storage/all", "星の海を渡る", "n0002");
            s.Work("data", "雨の日の手紙", "n0003");
            Form st = s.Storage("all");
            // Storage rows have no space before the page count: "(3page) ".
            Suite.Select(st, Array.IndexOf(Suite.Items(st), Cat + "(3page) "));
            string target = MoveTo(s, st);
            Assert.True(Directory.Exists(Path.Combine(target, Cat)));
            Assert.True(File.Exists(Path.Combine(target, Cat + ".ini")));
            Assert.Equal(new[] { "星の海を渡る(3page) " }, Suite.Items(st));
            s.On("MessageBoxForm", d => Suite.Answer(d, "Yes"));
            // del_Click with Yes removes the one work left.
            Suite.Call(st, "del_Click", null, EventArgs.Empty);
            s.Wait();
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(s.Dir, "storage", "all")));
            Assert.Empty(Suite.Items(st));
            s.Work("storage/all", Cat, "n0001");
            Suite.Call(st, "add1");
            s.On("MessageBoxForm", d => Suite.Answer(d, "Yes"));
            // Delete-all clears only storage/all; the work in data must survive.
            Suite.Call(st, "alldel_Click", null, EventArgs.Empty);
            s.Wait();
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(s.Dir, "storage", "all")));
            Assert.True(File.Exists(Path.Combine(s.Dir, "data", "雨の日の手紙.ini")));
        });
    }

    [Fact]
    public void FolderSelectMakesATextWork()
    {
        Suite.Run(s =>
        {
            string novel = Path.Combine(s.Dir, "小説");
            Directory.CreateDirectory(novel);
            // Three text files in the folder become allpage 3.
            foreach (string n in new[] { "1.txt", "2.txt", "3.txt" }) File.WriteAllText(Path.Combine(novel, n), n);
            Form f = s.Main();
            // Shift+Tab on the list comes before Return, which is then sent to bt1.
            Suite.Key(f, "lb1Event", Keys.Tab | Keys.Shift);
            s.On("DialogForm", d => Suite.Answer(d, "OK", novel));
            Suite.Key(f, "bt1Event", Keys.Return);
            s.Wait();
            // The title is taken from the folder name, and the chosen path is stored as given.
            Assert.Equal(new[] { "小説", novel, "3" }, Array.ConvertAll(new[] { "title", "path", "allpage" }, k => s.IniKey("text/小説.ini", "source", k)));
            Assert.Equal(new[] { "小説(3)" }, Suite.Items(f, "lb3"));
            // After the work is created, lb3 lists it and takes the focus.
            Assert.True(((Control)Suite.Get(f, "lb3")).Focused);
        });
    }

    static Form TextList(Suite s)
    {
        // This work has a saved page and cursor and a history of G, H, I; the second work has
        // neither.
        s.Ini("text/小説.ini", "[source]\ntitle=小説\npath=/novels/小説\nallpage=3\npage=2\ncursor=7\n[history]\n1=G\n2=H\n3=I\n");
        s.Ini("text/随筆.ini", "[source]\ntitle=随筆\npath=/novels/随筆\nallpage=1\npage=1\ncursor=0\n");
        // Each call writes both ini files and opens a new window with 小説(3) selected, since the
        // window hides after every reader start.
        Form f = s.Main("3");
        Suite.Select(f, Array.IndexOf(Suite.Items(f, "lb3"), "小説(3)"), "lb3");
        return f;
    }

    [Fact]
    public void TextListReadsWithReader2()
    {
        Suite.Run(s =>
        {
            Suite.Key(TextList(s), "lb3Event", Keys.Return);
            // Text works are handed to netnovel_reading2.exe with their folder path in place of a
            // URL.
            Assert.Equal("netnovel_reading2.exe: 小説 /novels/小説 mode 1 from page 2 cursor 7", s.Reader());
            File.Delete(Path.Combine(s.Dir, "reading.log"));
            Suite.Key(TextList(s), "lb3Event", Keys.Return | Keys.Control);
            Assert.Equal("netnovel_reading2.exe: 小説 /novels/小説 mode 2 from page 1", s.Reader());
            File.Delete(Path.Combine(s.Dir, "reading.log"));
            s.On("PageRead3", d => { ((TextBox)Suite.Get(d, "tb")).Text = "2"; Suite.Key(d, "tbEvent", Keys.Return); });
            Suite.Key(TextList(s), "lb3Event", Keys.P | Keys.Control);
            s.Wait();
            Assert.Equal("netnovel_reading2.exe: 小説 /novels/小説 mode 2 from page 2", s.Reader());
            File.Delete(Path.Combine(s.Dir, "reading.log"));
            s.On("MarkRead3", d => { Suite.Select(d, 1); Suite.Key(d, "lb1Event", Keys.Return); });
            Suite.Key(TextList(s), "lb3Event", Keys.M | Keys.Control);
            s.Wait();
            Assert.Equal("netnovel_reading2.exe: 小説 /novels/小説 mode 3 from history H", s.Reader());
            Assert.Equal(new[] { "H", "G", "I", "" }, Array.ConvertAll(new[] { "1", "2", "3", "4" }, k => s.IniKey("text/小説.ini", "history", k)));
        });
    }

    [Fact]
    public void TextListDeletesOneOrAll()
    {
        Suite.Run(s =>
        {
            Form f = TextList(s);
            // The first Delete removes the selected 小説. The second removes 随筆, the only row left.
            foreach (string[] left in new[] { new[] { "随筆(1)" }, new string[0] })
            {
                s.On("MessageBoxForm", d => Suite.Answer(d, "Yes"));
                Suite.Key(f, "lb3Event", Keys.Delete);
                s.Wait();
                Assert.Equal(left, Suite.Items(f, "lb3"));
            }
            // The ini is written after the list is already empty and without reloading it.
            // Ctrl+Delete must still clear the whole text folder on disk.
            s.Ini("text/随筆.ini", "[source]\ntitle=随筆\n");
            s.On("MessageBoxForm", d => Suite.Answer(d, "Yes"));
            Suite.Key(f, "lb3Event", Keys.Delete | Keys.Control);
            s.Wait();
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(s.Dir, "text")));
        });
    }
}
