/*
 * Checks GameManager's per-day points kept in a JSON file. Names merge regardless of case and show
 * in lower case, and saved points reload. Each period's top ranks players by their summed points
 * and wraps every entry in IRC colour codes. A corrupt file throws without being overwritten, and
 * sendTop posts to the bot's Game channel.
 */
using SocketEngine.Manager;
using Xunit;

namespace SocketEngine.Tests;

public class GameManagerTests
{
    private static string NewFile() => Path.Combine(Directory.CreateTempSubdirectory().FullName, "points.json");

    [Fact]
    public void Points_SumPerDaySurviveSaveAndRankInEveryTop()
    {
        var file = NewFile();
        var game = new GameManager(file);
        game.addData(new IRCUser("Alice"), value: 5);
        game.addData(new IRCUser("alice"), value: 7);
        // Only this call saves, yet the reloaded manager sees Alice's 12, so the save writes every
        // point added before it.
        game.addData(new IRCUser("Bob"), value: 9, save: true);
        var loaded = new GameManager(file);
        var alice = new IRCUser("ALICE");
        Assert.Equal(12, loaded.getData(alice));
        Assert.Equal(12, loaded.getDataWeekly(alice));
        Assert.Equal(12, loaded.getDataMonthly(alice));
        foreach (var type in new[] { "Daily", "Weekly", "Monthly", "Yearly" })
            Assert.Equal("\u000312#1: alice [12]\u0003 \u000304#2: bob [9]\u0003", loaded.getTopAsString(DateTime.Now, 10, type));
        Assert.Equal("\u000312#1: alice [12]\u0003", loaded.getTopAsString(DateTime.Now, 1));
        loaded.removeData(alice, "Point");
        Assert.Equal(0, loaded.getData(alice));
        File.WriteAllText(file, "{\"2026\":{");
        Assert.ThrowsAny<System.Text.Json.JsonException>(() => new GameManager(file));
        Assert.Equal("{\"2026\":{", File.ReadAllText(file));
    }

    [Fact]
    public void Tops_AddAPlayersDaysForTheMonthAndYear()
    {
        var file = NewFile();
        var now = DateTime.Now;
        // Seeds 4 points for bob on another day of this month, day 2 when today is the 1st. The
        // daily top then shows 9, and the monthly and yearly tops show 13.
        File.WriteAllText(file, $"{{\"{now.Year}\":{{\"{now.Month}\":{{\"{(now.Day == 1 ? 2 : 1)}\":{{\"bob\":{{\"Point\":4}}}}}}}}}}");
        var game = new GameManager(file);
        game.addData(new IRCUser("Alice"), value: 12);
        game.addData(new IRCUser("Bob"), value: 9);
        Assert.Equal("\u000312#1: alice [12]\u0003 \u000304#2: bob [9]\u0003", game.getTopAsString(now));
        Assert.Equal("\u000312#1: bob [13]\u0003 \u000304#2: alice [12]\u0003", game.getTopAsString(now, 10, "Monthly"));
        Assert.Equal("\u000312#1: bob [13]\u0003 \u000304#2: alice [12]\u0003", game.getTopAsString(now, 10, "Yearly"));
    }

    [Fact]
    public async Task SendTop_ReachesTheGameChannelTenEntriesALine()
    {
        using var peer = new IrcPeer();
        await peer.Configure();
        var bot = new TestBot1("TestBot1", 0);
        using var irc = await peer.Welcome();
        var game = new GameManager(NewFile());
        for (int i = 1; i <= 12; i++)
            game.addData(new IRCUser("p" + i), value: i);
        // Twelve entries arrive as a line of ten and a line of two, each prefixed "[Bu Gün]". The
        // second line numbers from #1 again with colour 01.
        game.sendTop(bot, 12);
        var first = await irc.Expect("PRIVMSG");
        Assert.StartsWith("PRIVMSG #Game :[Bu Gün] \u000312#1: p12 [12]\u0003 \u000304#2: p11 [11]\u0003", first);
        Assert.EndsWith("\u000314#10: p3 [3]\u0003", first);
        Assert.Equal("PRIVMSG #Game :[Bu Gün] \u000301#1: p2 [2]\u0003 \u000301#2: p1 [1]\u0003", await irc.Expect("PRIVMSG"));
    }
}
