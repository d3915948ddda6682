/*
 * Checks the page-parsing helpers and the text-file reader of netnovel_main.exe by calling its
 * static methods through reflection. Each test passes plain strings or ints and compares the
 * returned strings or arrays with exact expected values.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

// Page-parsing rules in Analyze and the encoding choice of SetFile.ReadTextFile (netnovel_main helpers).
public class AnalyzeTests
{
    /// <summary>
    /// Picks the overload by the runtime types of the arguments, so a boxed 1 selects a (string,
    /// string, int) method. No argument may be null, since GetType is called on each one.
    /// </summary>
    static object Run(string type, string method, params object[] args)
    {
        return Suite.Exe("netnovel_main.exe").GetType(type).GetMethod(method, Array.ConvertAll(args, a => a.GetType())).Invoke(null, args);
    }

    const string Page = "<div class=\"a\">\r\n<div>\r\nx\r\n</div>\r\ny\r\n</div>\r\n<p>\r\n<div class=\"a\">\r\nz\r\n</div>\r\n<div class=\"a\">\r\nopen";

    [Fact]
    public void HtmlPutsEachTagOnItsOwnLineAndDecodesEntities()
    {
        // The expected value shows the decoded &lt;b&gt; staying inside the text line. Entities
        // are therefore decoded after tags are split onto lines, and the tab becomes a space.
        Assert.Equal("<p>\r\na <b>\r\n \"c\" \r\n</p>", Run("Analyze", "html", "  <p>a\t&lt;b&gt;\n\n &quot;c&quot;&nbsp;</p>\n\n"));
    }

    [Fact]
    public void GetTagsJoinsNestedBlocksAndTakesAnUnclosedOneToTheEnd()
    {
        string[] blocks = (string[])Run("Analyze", "GetTags", Page, "<div,class=\"a\",</div>");
        Assert.Equal(new[] { "<div class=\"a\"><div>x</div>y</div>", "<div class=\"a\">z</div>", "<div class=\"a\">open" }, blocks);
        // A pattern with no match gives a one-element array holding an empty string, not an empty
        // array.
        Assert.Equal(new[] { "" }, (string[])Run("Analyze", "GetTags", Page, "<td,x,</td>"));
    }

    [Fact]
    public void StrTagsAndGetTagPickTheBlocks()
    {
        Assert.Equal("<div class=\"a\">z</div>", Run("Analyze", "GetTag", Page, "<div,class=\"a\",</div>", 1));
        // Page has no </p>, so the block starting at <p> runs to the end with its line breaks
        // removed.
        Assert.Equal("<p><div class=\"a\">z</div><div class=\"a\">open", Run("Analyze", "StrTags", Page, "<p,<p,</p>"));
        Assert.Equal("", Run("Analyze", "GetTag", Page, "<td,x,</td>", 0));
    }

    [Theory]
    [InlineData("utf-8")]
    [InlineData("shift_jis")]
    [InlineData("euc-jp")]
    public void ReadTextFileFindsTheEncoding(string name)
    {
        string path = Path.GetTempFileName();
        string text = "<p>転生したら猫だった。「にゃあ」と鳴いた。</p>";
        // The text is written in each encoding without a byte-order mark, so ReadTextFile has to
        // find the encoding from the bytes alone.
        File.WriteAllBytes(path, Encoding.GetEncoding(name).GetBytes(text));
        Assert.Equal(text, Run("SetFile", "ReadTextFile", path));
        File.Delete(path);
    }
}
