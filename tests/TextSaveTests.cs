/*
 * Drives the TextSave dialog from the main and storage forms and checks the text files written for
 * a page range. Save stages one work and registers a dialog handler before clicking the menu. The
 * handler fills in the range and the row and then presses the button. Save returns once the work's
 * ini records the last page.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// Issue 5: the TextSave dialog starts tool\textsave.exe (one file a page) or tool\textsave2.exe (joined).
public class TextSaveTests
{
    static void Save(Suite s, int row, string start, string last, string folder = "data")
    {
        s.Work(folder, "転生したら猫だった", "n0001");
        Form f = folder == "data" ? s.Main() : s.Storage("all");
        s.On("TextSave", d =>
        {
            // For this work the dialog opens with tb3 already set to "2".
            Assert.Equal("2", ((TextBox)Suite.Get(d, "tb3")).Text);
            ((TextBox)Suite.Get(d, "tb3")).Text = start;
            ((TextBox)Suite.Get(d, "tb4")).Text = last;
            ((ListBox)Suite.Get(d, "lb")).SelectedIndex = row;
            Suite.Call(d, "b1event", null, EventArgs.Empty);
        });
        Suite.Call(f, "text_Click", null, EventArgs.Empty);
        // The saving tool finishes on its own time, so the test polls the [source] page key until
        // it equals last.
        s.Wait();
        Suite.Until(() => s.IniKey(folder + "/転生したら猫だった.ini", "source", "page") == last);
        f.Dispose();
    }

    /// <summary>
    /// A page block holds a blank line, the &lt;Npage&gt; marker, N over the total, a heading and
    /// body lines, and ends with a blank line.
    /// </summary>
    const string Page1 = "\r\n<1page>\r\n1/3\r\n目覚め\r\n目が覚めると猫だった。\r\n「にゃあ」と鳴いた。\r\n\r\n";
    const string Page2 = "\r\n<2page>\r\n2/3\r\n旅立ち\r\n猫は家を出た。\r\n空は青かった。\r\n\r\n";

    [Fact]
    public void FirstRowSavesOneFileAPage()
    {
        Suite.Run(s =>
        {
            Save(s, 0, "1", "2");
            // Row 0 writes one file per page, named p and the page number in five digits, and each
            // file ends with an extra newline.
            Assert.Equal(Page1 + Environment.NewLine, s.Read("data/転生したら猫だった/p00001.txt"));
            Assert.Equal(Page2 + Environment.NewLine, s.Read("data/転生したら猫だった/p00002.txt"));
        });
    }

    [Fact]
    public void SecondRowSavesOneJoinedFile()
    {
        Suite.Run(s =>
        {
            Save(s, 1, "1", "2");
            // Row 1 writes one joined file, named from the start and last pages, for example
            // p00001_00002.
            Assert.Equal(Page1 + Page2 + Environment.NewLine, s.Read("data/転生したら猫だった/p00001_00002.txt"));
        });
    }

    // From netnovel_storage.exe: both rows save into the work's own folder in storage\<fol>.
    [Fact]
    public void StorageSavesIntoTheWorksOwnFolder()
    {
        Suite.Run(s =>
        {
            // Each row stages the work again in the same folder before it saves.
            foreach (int row in new[] { 0, 1 }) Save(s, row, "1", "2", "storage/all");
            Assert.Equal(Page2 + Environment.NewLine, s.Read("storage/all/転生したら猫だった/p00002.txt"));
            Assert.Equal(Page1 + Page2 + Environment.NewLine, s.Read("storage/all/転生したら猫だった/p00001_00002.txt"));
        });
    }

    [Fact]
    public void StartPastLastFetchesNothingButSavesAndRecordsLast()
    {
        Suite.Run(s =>
        {
            Save(s, 1, "3", "2");
            // With start 3 past last 2 no page is written, yet the joined file is still created
            // and holds only the newline.
            Suite.Until(() => File.Exists(Path.Combine(s.Dir, "data/転生したら猫だった/p00003_00002.txt")));
            Assert.Equal(Environment.NewLine, s.Read("data/転生したら猫だった/p00003_00002.txt"));
        });
    }
}
