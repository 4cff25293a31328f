/*
 * Logs an error, a warning and an info entry into one temporary file and checks the file's layout
 * line by line.
 */
using SocketEngine.Manager;
using Xunit;

namespace SocketEngine.Tests;

public class LoggerTests
{
    [Fact]
    public void Log_AppendsEachEntryToTheFile()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "log.txt");
        using var logger = new Logger();
        logger.LogError(file, "first");
        logger.LogWarning(file, "second");
        logger.LogInfo(file, "third", false);
        var lines = File.ReadAllLines(file);
        Assert.Equal(9, lines.Length);
        Assert.Matches(@"^ERROR: \[\d\d/\d\d/\d{4} - \d\d:\d\d:\d\d\] first$", lines[1]);
        Assert.StartsWith("WARNING: [", lines[4]);
        Assert.EndsWith("] second", lines[4]);
        Assert.StartsWith("INFO: [", lines[7]);
        Assert.EndsWith("] third", lines[7]);
    }
}
