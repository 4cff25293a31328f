/*
 * Checks Manager.Config's load, has, get and set against config.json in the test output folder.
 * Set writes through to the file, even under a new category, and values survive a reload. The
 * nested test builds settings with IrcPeer and reads defaults, a bot's own values and missing
 * keys. It then changes values and reloads.
 */
using Xunit;

namespace SocketEngine.Tests;

public class ConfigTests
{
    [Fact]
    public async Task Set_OneKeyUnderANewCategoryIsSaved()
    {
        var file = Path.Combine(AppContext.BaseDirectory, "config.json");
        File.WriteAllText(file, "{}");
        Manager.Config.load();
        Manager.Config.set("NewCat", "k", 5);
        Assert.Contains("\"k\": 5", File.ReadAllText(file));
        File.WriteAllText(file, "{}");
        // The same write is checked through SocketEngine.Config once its baseDir points at the
        // output folder.
        SocketEngine.DirectoryManager.baseDir = AppContext.BaseDirectory;
        SocketEngine.Config.set("NewCat", "k", 5);
        Assert.Contains("\"k\": 5", File.ReadAllText(file));
        // Restores the standard test settings before adding NewCat again and reloading from disk.
        await IrcPeer.Load();
        Manager.Config.set("NewCat", "k", 5);
        Manager.Config.load();
        Assert.True(Manager.Config.has("NewCat", "k"));
        Assert.Equal("5", Manager.Config.get("NewCat", "k").ToString());
    }

    [Fact]
    public async Task GetHasAndSet_NestedValuesPerBotSavedAndReadBack()
    {
        using var peer = new IrcPeer();
        await peer.Configure(",\"Oper\":{\"Nick\":\"own\"}");
        // With tries 0, the bot makes a single connection attempt to the peer.
        var bot = new TestBot1("TestBot1", 0);
        Assert.Equal("#Bots", Manager.Config.get("Bots", "Defaults", "Channels", "Join").ToString());
        Assert.True(Manager.Config.has("Bots", "Defaults", "Oper", "Password"));
        Assert.False(Manager.Config.has("Bots", "Defaults", "Oper", "Missing"));
        Assert.False(Manager.Config.has("Missing"));
        Assert.Equal("own", Manager.Config.get(bot, "Oper", "Nick").ToString());
        // The bot's own Oper holds only Nick, so Password is absent at bot level even though
        // Defaults has one.
        Assert.False(Manager.Config.has(bot, "Oper", "Password"));
        Manager.Config.set("Bots", "TestBot1", "Channels", "Join", "#Own");
        Manager.Config.set("Server", "Port", 7000);
        // Reloading proves the set values were written to the file, not only kept in memory.
        Manager.Config.load();
        Assert.Equal("#Own", Manager.Config.get(bot, "Channels", "Join").ToString());
        Assert.Equal("own", Manager.Config.get(bot, "Oper", "Nick").ToString());
        Assert.Equal("#Bots", Manager.Config.get("Bots", "Defaults", "Channels", "Join").ToString());
        Assert.Equal("7000", Manager.Config.get("Server", "Port").ToString());
        Assert.Equal("127.0.0.1", Manager.Config.get("Server", "Ip").ToString());
    }
}
