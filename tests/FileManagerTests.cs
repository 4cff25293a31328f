/*
 * Exercises FileManager's line and ini helpers on files in fresh temp folders. It reads by line
 * number and by match mode, and writes with mode strings that append, insert, delete or clear. Ini
 * sections match regardless of case, and writes to a locked file fail. Several cases run through
 * both Manager.FileManager and SocketEngine.FileManager and expect the same results.
 */
using SocketEngine.Extensions;
using Xunit;

namespace SocketEngine.Tests;

public class FileManagerTests
{
    /// <summary>
    /// With no lines, the file is not created, so the writes start from a missing file.
    /// </summary>
    private static string NewFile(params string[] lines)
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "lines.txt");
        if (lines.Length > 0) File.WriteAllLines(file, lines);
        return file;
    }

    [Fact]
    public void Read_ByLineNumberPrefixWildcardAndRegex()
    {
        var file = NewFile("alpha", "Beta one", "beta two", "gamma 42");
        Assert.Equal("Beta one", Manager.FileManager.read(file, 2));
        Assert.Null(Manager.FileManager.read(file, 5));
        // Line numbers start at 1, so 0 and numbers past the end give null.
        Assert.Null(Manager.FileManager.read(file, 0));
        // "s" matches a prefix regardless of case, so "be" finds "Beta one". With a start line of
        // 3, the search starts there and finds "beta two".
        Assert.Equal("Beta one", Manager.FileManager.read(file, "s", "be"));
        Assert.Equal("beta two", Manager.FileManager.read(file, "s", "be", 3));
        Assert.Equal("beta two", Manager.FileManager.read(file, "w", "b*tw?"));
        Assert.Equal("gamma 42", Manager.FileManager.read(file, "r", "[0-9]+$"));
        Assert.Equal(3, Manager.FileManager.readn);
        Assert.Null(Manager.FileManager.read(file, "r", "^alpha", 2));
    }

    [Fact]
    public void Write_LandsBeforeItReturns()
    {
        var file = NewFile();
        // Each write must be readable at once by the next read, or duplicates would push the count
        // past 20.
        for (int i = 0; i < 20; i++)
        {
            if (Manager.FileManager.read(file, "w", "1.2.3." + i, 1).isNull())
                Manager.FileManager.write(file, "1.2.3." + i);
        }
        Assert.Equal(20, Manager.FileManager.lines(file));
        file = NewFile();
        for (int i = 0; i < 20; i++)
            SocketEngine.FileManager.write(file, "line " + i);
        Assert.Equal(20, SocketEngine.FileManager.lines(file));
    }

    [Fact]
    public void Write_AppendsInsertsDeletesAndClearsSelectedLines()
    {
        var file = NewFile("alpha", "old news", "world cup");
        // "il1" puts the text after the first line, and "isworld" puts it before the first line
        // starting with "world".
        Manager.FileManager.write("il1", file, "inserted");
        Manager.FileManager.write("isworld", file, "before world");
        Manager.FileManager.write(file, "last");
        Assert.Equal(new[] { "alpha", "inserted", "old news", "before world", "world cup", "last" }, File.ReadAllLines(file));
        // Traced on alpha, inserted, old news, before world, world cup, last. "dsworld" drops
        // "world cup", "dw*NEWS" drops "old news" regardless of case, and "dr^in" drops
        // "inserted". A bare "d" drops the last line, and the unmatched or out-of-range modes
        // change nothing.
        Manager.FileManager.write("dsworld", file, null);
        Manager.FileManager.write("dw*NEWS", file, null);
        Manager.FileManager.write("dr^in", file, null);
        Manager.FileManager.write("d", file, null);
        Manager.FileManager.write("dsnowhere", file, null);
        Manager.FileManager.write("dl5", file, null);
        Assert.Equal(new[] { "alpha", "before world" }, File.ReadAllLines(file));
        SocketEngine.FileManager.write("isbefore", file, "first");
        SocketEngine.FileManager.write("dsnowhere", file, null);
        SocketEngine.FileManager.write("dl5", file, null);
        Assert.Equal(new[] { "alpha", "first", "before world" }, File.ReadAllLines(file));
        // "c" empties the file before writing the text.
        Manager.FileManager.write("c", file, "fresh");
        Assert.Equal(new[] { "fresh" }, File.ReadAllLines(file));
    }

    [Fact]
    public void Ini_RoundTripsWithCaseInsensitiveSections()
    {
        var file = NewFile();
        // Sections match regardless of case and keep the first spelling "[Main]"; a repeated key
        // is overwritten in place.
        Manager.FileManager.writeini(file, "Main", "key", "one");
        Manager.FileManager.writeini(file, "MAIN", "other", "two");
        Manager.FileManager.writeini(file, "main", "key", "three");
        Assert.Equal("three", Manager.FileManager.readini(file, "mAiN", "key"));
        Assert.Equal("two", Manager.FileManager.readini(file, "Main", "other"));
        Assert.Null(Manager.FileManager.readini(file, "Main", "missing"));
        Assert.Equal(new[] { "[Main]", "key=three", "other=two" }, File.ReadAllLines(file));
        // Values split at the first '=' only, an empty value reads as "" rather than null, and
        // text after " ;" is dropped.
        Manager.FileManager.writeini(file, "Main", "url", "a=b");
        SocketEngine.FileManager.writeini(file, "Main", "empty", "");
        File.AppendAllLines(file, new[] { "note=kept ; why" });
        foreach (var read in new Func<string, string, string, string>[] { Manager.FileManager.readini, SocketEngine.FileManager.readini })
        {
            Assert.Equal("a=b", read(file, "Main", "url"));
            Assert.Equal("", read(file, "Main", "empty"));
            Assert.Equal("kept", read(file, "Main", "note"));
        }
    }

    [Fact]
    public void Writes_ToAFileThatCannotBeReadThrowAndKeepIt()
    {
        var file = NewFile("[Main]", "key=one");
        // FileShare.None keeps the file locked, so every write must throw and leave the content as
        // it was.
        using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            Assert.Throws<IOException>(() => Manager.FileManager.write(file, "new"));
            Assert.Throws<IOException>(() => SocketEngine.FileManager.write(file, "new"));
            Assert.Throws<IOException>(() => Manager.FileManager.writeini(file, "Main", "other", "two"));
            Assert.Throws<IOException>(() => SocketEngine.FileManager.writeini(file, "Main", "other", "two"));
        }
        Assert.Equal(new[] { "[Main]", "key=one" }, File.ReadAllLines(file));
    }
}
