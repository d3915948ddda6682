/*
 * Drives the main and storage windows through keys, menu handlers and dialog callbacks, and checks
 * what the network jobs leave behind. Results are read from list rows and from ini files under the
 * test directory. Each test opens a window with Suite, registers a handler for a dialog with s.On,
 * triggers the action, and calls s.Wait before asserting. Registration checks share
 * AssertRegistered, and the paged writer and bookmark lists share PagedList.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// Issue 4: the network jobs from the main window (and the storage window) against the site stand-in.
public class NetworkTests
{
    /// <summary>
    /// Returns the index of the first row starting with the prefix, or -1 if no row matches.
    /// </summary>
    static int Row(object form, string start, string list = "lb1")
    {
        return Array.FindIndex(Suite.Items(form, list), i => i.StartsWith(start));
    }

    /// <summary>
    /// A fresh registration must store the URL as site + id + "/" and reset page and markpage to 1
    /// and both cursors to 0. It must also create data/&lt;title&gt; as a folder for the work.
    /// </summary>
    static void AssertRegistered(Suite s, string title, string writer, string id, string type, string allpage)
    {
        string ini = "data/" + title + ".ini";
        Assert.Equal(new[] { title, writer, Suite.Site + id + "/", type, allpage, "1", "0", "1", "0" },
            Array.ConvertAll(new[] { "title", "writer", "URL", "type", "allpage", "page", "cursor", "markpage", "markcursor" }, k => s.IniKey(ini, "source", k)));
        Assert.True(Directory.Exists(Path.Combine(s.Dir, "data", title)));
    }

    static void FantasyKeyword(Suite s)
    {
        // Writes a keyword list with a single entry into the test directory.
        File.WriteAllText(Path.Combine(s.Dir, "keyword.html"), "<div class=\"keywords\"><ul><li><a href=\"" + Suite.Site + "search?word=%E3%83%95%E3%82%A1%E3%83%B3%E3%82%BF%E3%82%B8%E3%83%BC&keyword=1\">ファンタジー</a></li></ul></div>");
    }

    // Started on a later day: the old keyword.html gives way to the new download.
    [Fact]
    public void KeywordPageIsFetchedOnceADayAndListed()
    {
        Suite.Run(s =>
        {
            FantasyKeyword(s);
            // The empty date in the settings file is replaced with yesterday's date, so startup
            // finds it stale. Both dates use the same format, so the check at the end compares
            // like with like.
            s.Setting("date=\r\n", "date=" + DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd") + "\r\n");
            Form f = s.Main("0", true);
            // The list is filled asynchronously, so the test waits for more than the one entry
            // from the old file.
            Suite.Until(() => Suite.Items(f, "lb2").Length > 1);
            Assert.Equal(new[] { "SF", "ファンタジー", "宇宙", "恋愛", "猫", "魔法", "魔王" }, Suite.Items(f, "lb2"));
            // After the download, the temporary page must be gone and the stored date must be
            // today.
            Assert.False(File.Exists(Path.Combine(s.Dir, "tool", "tmp.html")));
            Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), s.IniKey("netnovel_setings.ini", "startup", "date"));
            f.Dispose();
        });
    }

    [Fact]
    public void KeywordSearchListsPagesAndRegisters()
    {
        Suite.Run(s =>
        {
            Form f = s.Main();
            // keyword.html is written after the window has opened, so _add2 is called before
            // Return on lb2 opens the search.
            FantasyKeyword(s);
            Suite.Call(f, "_add2");
            s.On("KeywordSearch", d =>
            {
                Assert.Equal(new[] { "転生したら猫だった(山田太郎) 連載 全3部分 ファンタジー 猫", "魔王の休日(佐藤花子) 連載 全4部分 ファンタジー 魔王" }, Suite.Items(d).Take(2));
                Suite.Select(d, 1);
                Suite.Key(d, "lb1Event", Keys.Space);
                AssertRegistered(s, "魔王の休日", "佐藤花子", "n0004", "連載", "4");
                // Return on a "2page," row replaces the list with that result page; the wait ends
                // once its first work appears.
                Suite.Select(d, Row(d, "2page,"));
                Suite.Key(d, "lb1Event", Keys.Return);
                Suite.Until(() => Suite.Items(d)[0].StartsWith("猫と魔法使い"));
                Suite.Key(d, "lb1Event", Keys.Escape);
            });
            Suite.Key(f, "lb2Event", Keys.Return);
            s.Wait();
            // After the dialog closes, the new work is listed in the main window and the window is
            // enabled again.
            Assert.Contains("魔王の休日(連載 4page) 佐藤花子", Suite.Items(f));
            Assert.True(f.Enabled);
            f.Dispose();
        });
    }

    [Fact]
    public void SearchByTypedWordsLeavesOutTheExcludedWord()
    {
        Suite.Run(s =>
        {
            Form f = s.Main();
            s.On("AllSearch", d =>
            {
                ((TextBox)Suite.Get(d, "tb")).Text = "猫";
                ((TextBox)Suite.Get(d, "tb2")).Text = "魔法";
                Suite.Call(d, "btn1", null, EventArgs.Empty);
            });
            s.On("KeywordSearch", d =>
            {
                // The search yields one work plus one page row. The page row's URL carries the
                // typed word as the word parameter, the excluded word as notword, and p=1.
                Assert.Equal(new[] { "転生したら猫だった(山田太郎) 連載 全3部分 ファンタジー 猫", "1page," + Suite.Site + "search?word=%E7%8C%AB&notword=%E9%AD%94%E6%B3%95&p=1" }, Suite.Items(d));
                Suite.Key(d, "lb1Event", Keys.Space);
                Suite.Key(d, "lb1Event", Keys.Escape);
            });
            Suite.Key(f, "lb2Event", Keys.Space);
            s.Wait();
            AssertRegistered(s, "転生したら猫だった", "山田太郎", "n0001", "連載", "3");
            // The same dialog is opened a second time to check cancelling.
            Cancel(s, f, "AllSearch", Keys.Space);
            f.Dispose();
        });
    }

    [Fact]
    public void PageSearchLoadsTheTypedPageAndIgnoresText()
    {
        Suite.Run(s =>
        {
            Form f = s.Main();
            FantasyKeyword(s);
            Suite.Call(f, "_add2");
            s.On("PageSearch", d =>
            {
                ((TextBox)Suite.Get(d, "tb")).Text = "二";
                Suite.Call(d, "btn1", null, EventArgs.Empty);
                Assert.False(((System.Timers.Timer)Suite.Get(d, "timer")).Enabled);
                ((TextBox)Suite.Get(d, "tb")).Text = "2";
                Suite.Call(d, "btn1", null, EventArgs.Empty);
            });
            s.On("KeywordSearch", d =>
            {
                Assert.StartsWith("猫と魔法使い(鈴木一郎) 連載 全2部分", Suite.Items(d)[0]);
                Suite.Key(d, "lb1Event", Keys.Escape);
            });
            Suite.Key(f, "lb2Event", Keys.P | Keys.Control);
            s.Wait();
            Cancel(s, f, "PageSearch", Keys.P | Keys.Control);
            f.Dispose();
        });
    }

    // Cancelling while the download runs stops the polling.
    static void Cancel(Suite s, Form f, string dialog, Keys key)
    {
        s.On(dialog, d =>
        {
            ((TextBox)Suite.Get(d, "tb")).Text = "2";
            // btn1 starts the download and btn3 cancels it at once. The dialog's timer must then
            // be off.
            Suite.Call(d, "btn1", null, EventArgs.Empty);
            Suite.Call(d, "btn3", null, EventArgs.Empty);
            Assert.False(((System.Timers.Timer)Suite.Get(d, "timer")).Enabled);
        });
        Suite.Key(f, "lb2Event", key);
        s.Wait();
    }

    // Pages as the downloader leaves them: with nothing to list each result list opens empty, and
    // a title holding a backslash is registered inside data.
    [Fact]
    public void ResultListsOpenEmptyAndRegisterInsideData()
    {
        Suite.Run(s =>
        {
            Form f = s.Main();
            string tmp = Path.Combine(s.Dir, "tool", "tmp.html");
            // Each pair is the window method that opens a result list and the name of the dialog
            // it shows.
            foreach (string[] list in new[] { new[] { "_KanrenList", "Kanren" }, new[] { "_writer2", "Writer" }, new[] { "_bookmark2", "Bookmark" }, new[] { "AllSearchKekka", "KeywordSearch" } })
            {
                // tmp.html is rewritten before every round, so each list is built from an empty
                // page.
                File.WriteAllText(tmp, "<html></html>");
                s.On(list[1], d =>
                {
                    Assert.Empty(Suite.Items(d));
                    // Space and Escape on an empty list must only close the dialog.
                    Suite.Key(d, "lb1Event", Keys.Space);
                    Suite.Key(d, "lb1Event", Keys.Escape);
                });
                Suite.Call(f, list[0]);
                s.Wait();
            }
            File.WriteAllText(tmp, "<li class=\"kanren_item\"><a href=\"" + Suite.Site + "n0001/\">猫\\犬</a><span>連載 全3部分</span><span>山田太郎</span></li>");
            s.On("Kanren", d => { Suite.Key(d, "lb1Event", Keys.Space); Suite.Key(d, "lb1Event", Keys.Escape); });
            Suite.Call(f, "_KanrenList");
            s.Wait();
            Assert.True(File.Exists(Path.Combine(s.Dir, "data", "猫犬.ini")));
            f.Dispose();
        });
    }

    [Fact]
    public void PageCountUpdatesWriterAndAllpageAndCountsAShortStoryAsOne()
    {
        Suite.Run(s =>
        {
            // Each work starts with allpage 9, so any other value shows that the count has been
            // rewritten.
            s.Work("data", "転生したら猫だった", "n0001", "9");
            s.Work("data", "雨の日の手紙", "n0003", "9");
            Form f = s.Main();
            foreach (string title in new[] { "転生したら猫だった", "雨の日の手紙" })
            {
                Suite.Select(f, Row(f, title));
                Suite.Key(f, "lb1Event", Keys.C | Keys.Control);
                // Ctrl+C counts pages in the background, so the test waits for the ini value to
                // change.
                Suite.Until(() => s.IniKey("data/" + title + ".ini", "source", "allpage") != "9");
            }
            Assert.Equal("3", s.IniKey("data/転生したら猫だった.ini", "source", "allpage"));
            // The short story is stored with allpage 1, while the serial gets its real page count.
            Assert.Equal("1", s.IniKey("data/雨の日の手紙.ini", "source", "allpage"));
            Assert.Contains("転生したら猫だった(連載 3page) 山田太郎", Suite.Items(f));
            Assert.Contains("雨の日の手紙(連載 1page) 佐藤花子", Suite.Items(f));
            f.Dispose();
        });
    }

    [Fact]
    public void RelatedWorksAreListedAndRegistered()
    {
        Suite.Run(s =>
        {
            s.Work("data", "転生したら猫だった", "n0001");
            Form f = s.Main();
            s.On("Kanren", d =>
            {
                // Related-work rows put the type and page count in parentheses and the writer
                // after them.
                Assert.Equal(new[] { "魔王の休日(連載 全4部分) 佐藤花子", "猫と魔法使い(連載 全2部分) 鈴木一郎" }, Suite.Items(d));
                Suite.Key(d, "lb1Event", Keys.Space);
                Suite.Key(d, "lb1Event", Keys.Escape);
            });
            Suite.Call(f, "connection_Click", null, EventArgs.Empty);
            s.Wait();
            // A registration from the related list stores an empty writer.
            AssertRegistered(s, "魔王の休日", "", "n0004", "連載", "4");
            f.Dispose();
        });
    }

    [Fact]
    public void AuthorWorksListPagesAndRegisters()
    {
        Suite.Run(s =>
        {
            s.Work("data", "雨の日の手紙", "n0003");
            Form f = s.Main();
            AuthorLists(s, f, "write_Click");
            f.Dispose();
        });
    }

    static void AuthorLists(Suite s, Form f, string menu)
    {
        // Row 3 is the "2page," row. Registrations made from this list land in data even when it
        // was opened from the storage window.
        PagedList(s, f, menu, "Writer", new[] { "雨の日の手紙(短編) 恋愛", "魔王の休日(連載 全4部分) ファンタジー 魔王", "1page," + Suite.Site + "writer/u102/?p=1", "2page," + Suite.Site + "writer/u102/?p=2" }, "月夜の散歩");
        AssertRegistered(s, "月夜の散歩", "佐藤花子", "n0006", "完結", "1");
    }

    // Opens the list from the menu, checks its rows, loads its second page (Space on the page row
    // registers nothing), registers that page's first work and goes back.
    static void PagedList(Suite s, Form f, string menu, string dialog, string[] rows, string next)
    {
        s.On(dialog, d =>
        {
            Assert.Equal(rows, Suite.Items(d));
            // In both row sets passed here, index 3 is the "2page," row.
            Suite.Select(d, 3);
            Suite.Key(d, "lb1Event", Keys.Space);
            Suite.Key(d, "lb1Event", Keys.Return);
            Suite.Until(() => Suite.Items(d)[0].StartsWith(next));
            Suite.Select(d, 0);
            Suite.Key(d, "lb1Event", Keys.Space);
            Suite.Key(d, "lb1Event", Keys.Escape);
        });
        Suite.Call(f, menu, null, EventArgs.Empty);
        s.Wait();
    }

    [Fact]
    public void AuthorBookmarksListPagesAndRegister()
    {
        Suite.Run(s =>
        {
            s.Work("data", "転生したら猫だった", "n0001");
            Form f = s.Main();
            // Bookmark rows show the writer inside the parentheses, unlike the writer's own list.
            PagedList(s, f, "book_Click", "Bookmark", new[] { "雨の日の手紙(佐藤花子) 短編 恋愛", "魔王の休日(佐藤花子) 連載 全4部分 ファンタジー 魔王", "1page," + Suite.Site + "bookmark/u101/?p=1", "2page," + Suite.Site + "bookmark/u101/?p=2" }, "猫と魔法使い");
            AssertRegistered(s, "猫と魔法使い", "鈴木一郎", "n0005", "連載", "2");
            f.Dispose();
        });
    }

    [Fact]
    public void StorageMenuCountsPagesAndListsAuthorWorks()
    {
        Suite.Run(s =>
        {
            s.Work("storage/all", "雨の日の手紙", "n0003", "9");
            Form f = s.Storage("all");
            // Here the stored allpage is 9 and the count rewrites it to 1.
            Suite.Call(f, "lastpage_Click", null, EventArgs.Empty);
            Suite.Until(() => s.IniKey("storage/all/雨の日の手紙.ini", "source", "allpage") == "1");
            // Storage rows show only the page count in parentheses, with no type.
            Assert.Equal(new[] { "雨の日の手紙(1page) 佐藤花子" }, Suite.Items(f));
            AuthorLists(s, f, "write_Click");
            f.Dispose();
        });
    }
}

