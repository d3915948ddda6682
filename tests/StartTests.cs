/*
 * Checks that the main and storage programs fill their lists from the prepared works and settings,
 * and that the main program resets its startup keys and moves between pages on Tab. Each test
 * stages files through the Suite, starts a form and then inspects its controls by name.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

// Issue 3: the programs start on their program folder and show their lists.
public class StartTests
{
    [Fact]
    public void MainFormListsTheTitlesAndResetsTheStartupKeys()
    {
        Suite.Run(s =>
        {
            s.Work("data", "転生したら猫だった", "n0001", "3", "山田太郎");
            s.Work("data", "星の海を渡る", "n0002", "2", "山田太郎");
            // Both startup keys start out non-zero, so the later reads of 0 show that the form
            // wrote them back after using them.
            s.Setting("index=0", "index=1");
            s.Setting("switch=0", "switch=2");
            Form f = s.Main("1");
            // Each row is built from what Work was given: the title, then the page count in "(連載
            // Npage)", then the author.
            Assert.Equal(new[] { "転生したら猫だった(連載 3page) 山田太郎", "星の海を渡る(連載 2page) 山田太郎" }, Suite.Items(f));
            // index=1 from the settings selects the second title.
            Assert.Equal(1, ((ListBox)Suite.Get(f, "lb1")).SelectedIndex);
            Assert.Equal("0", s.IniKey("netnovel_setings.ini", "startup", "index"));
            Assert.Equal("0", s.IniKey("netnovel_setings.ini", "startup", "switch"));
            f.Dispose();
        });
    }

    [Fact]
    public void TabMovesThroughTheFourPages()
    {
        Suite.Run(s =>
        {
            s.Work("data", "星の海を渡る", "n0002");
            Form f = s.Main();
            // Tab on each page's key handler shows the next page. The third Tab reaches the bt1
            // page and hides lb1, and the fourth leaves exactly one MenuStrip on the form.
            Suite.Key(f, "lb1Event", Keys.Tab);
            Assert.True(((Control)Suite.Get(f, "lb2")).Visible);
            Assert.Equal(new[] { "猫" }, Suite.Items(f, "lb2"));
            Suite.Key(f, "lb2Event", Keys.Tab);
            Assert.True(((Control)Suite.Get(f, "lb3")).Visible);
            Suite.Key(f, "lb3Event", Keys.Tab);
            Assert.True(((Control)Suite.Get(f, "bt1")).Visible);
            Assert.False(((Control)Suite.Get(f, "lb1")).Visible);
            Suite.Key(f, "bt1Event", Keys.Tab);
            Assert.Single(f.Controls.OfType<MenuStrip>());
            f.Dispose();
        });
    }

    // The text list hands its row to the reader in [startup] index; the next start, with "3" as
    // after the reader or with no argument, takes it as the text row only.
    [Fact]
    public void MainStartsAfterAReadFromATextRowPastTheLastTitle()
    {
        Suite.Run(s =>
        {
            s.Work("data", "星の海を渡る", "n0002");
            // Three one-page text entries give lb3 enough rows for row 2 to exist.
            foreach (string t in new[] { "一", "二", "三" }) s.Ini("text/" + t + ".ini", "[source]\ntitle=" + t + "\npath=/novels/" + t + "\nallpage=1\npage=1\ncursor=0\n");
            Form f = s.Main("3");
            // Each pass picks text row 2 and presses Return, which hands that row over in
            // [startup] index, and then restarts with "3" and then "0". With only one title, index
            // 2 would be past the last lb1 row, so lb1 falls back to row 0.
            foreach (string sw in new[] { "3", "0" })
            {
                Suite.Select(f, 2, "lb3");
                Suite.Key(f, "lb3Event", Keys.Return);
                f = s.Main(sw);
            }
            Assert.Equal(0, ((ListBox)Suite.Get(f, "lb1")).SelectedIndex);
            f.Dispose();
        });
    }

    [Fact]
    public void StorageListsTheWorksOfItsFolder()
    {
        Suite.Run(s =>
        {
            s.Work("storage/all", "雨の日の手紙", "n0003", "1", "佐藤花子");
            // Storage rows omit the 連載 tag that main rows carry.
            Form f = s.Storage("all");
            Assert.Equal(new[] { "雨の日の手紙(1page) 佐藤花子" }, Suite.Items(f));
            f.Dispose();
        });
    }
}
