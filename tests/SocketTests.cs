/*
 * Drives bots against IrcPeer, a listening IRC endpoint that the tests script. Each test accepts
 * the bot's connection, sends server lines, and awaits the bot's replies with Expect, or checks
 * with Silent that none came. The first test runs the built engine as its own process from a
 * temporary copy. The other tests construct bots in-process after peer.Configure. AliasBot adds an
 * aliased command, and HookBot records what reaches the channel-command hook.
 */
using System.Diagnostics;
using Xunit;

namespace SocketEngine.Tests;

public class SocketTests
{
    /// <summary>
    /// The reply expected whenever a tested command is answered, whether it is asked through the
    /// alias or in private.
    /// </summary>
    private const string Answer = "Me: TestBot1 - U: TestBot1!iSec@*:Bot v1.0.0.0";

    private class AliasBot : TestBot1
    {
        public AliasBot() : base("TestBot1", 0)
        {
            // Registers "test" with the alias "t", so "!t" reaches the same command.
            cmd.AddChild("test", 0, "t");
        }
    }

    private class HookBot : Manager.GSocket
    {
        public readonly TaskCompletionSource<string> Seen = new();

        public HookBot() : base("TestBot1", 0)
        {
            cmd.Add("hook");
        }

        protected override void ReceiveChannelCommand(IRCUser user, string channel, string key, string command, params string[] args)
        {
            // TrySetResult keeps only the first call. A hook call for the private message would
            // therefore fix the result before the channel one arrived.
            Seen.TrySetResult($"{user.getMask()} {channel} {key} {command} {string.Join(",", args)}");
        }
    }

    [Fact]
    public async Task Start_RelaunchesInTheBackgroundAndStartsTheBots()
    {
        using var peer = new IrcPeer();
        var dir = Directory.CreateTempSubdirectory().FullName;
        // Copies the engine's build output but skips the test assembly, then writes a config
        // beside it that points at the peer's port.
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "SocketEngine*").Where(f => !f.Contains("Tests")))
            File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        File.WriteAllText(Path.Combine(dir, "config.json"), IrcPeer.ConfigText(peer.Port));
        using var first = Process.Start(new ProcessStartInfo(Path.Combine(dir, "SocketEngine")) { WorkingDirectory = dir })!;
        try
        {
            // The launched process must exit within ten seconds with code 0. The bots then connect
            // from the background instance it leaves running.
            await first.WaitForExitAsync().WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(0, first.ExitCode);
            var nicks = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                using var connection = await peer.Accept();
                nicks.Add(await connection.Expect("NICK"));
            }
            // Connections arrive in any order, so the nicks are sorted before comparing.
            Assert.Equal(new[] { "NICK TestBot1", "NICK TestBot2", "NICK TestBot3" }, nicks.Order());
            Assert.True(Directory.Exists(Path.Combine(dir, "datas", "files")));
        }
        finally
        {
            // Kills only processes started from this temporary directory, leaving other
            // SocketEngine instances running.
            foreach (var process in Process.GetProcessesByName("SocketEngine").Where(p => p.MainModule!.FileName.StartsWith(dir)))
                process.Kill();
        }
    }

    [Fact]
    public async Task Connection_RegistersOpersJoinsAnswersPingAndLogs()
    {
        using var peer = new IrcPeer();
        await peer.Configure();
        new TestBot1("TestBot1", 0);
        using var irc = await peer.Accept();
        Assert.Equal("NICK TestBot1", await irc.Expect("NICK"));
        Assert.Equal("USER iSec 0 * :Bot v1.0.0.0", await irc.Expect("USER"));
        // Numeric 433 makes the bot retry with an underscore appended to its nick.
        irc.Send(":irc.test 433 * TestBot1 :Nickname is already in use");
        Assert.Equal("NICK TestBot1_", await irc.Expect("NICK"));
        // After 001 the bot sends OPER first, then joins its channels in this order.
        irc.Send(":irc.test 001 TestBot1_ :Welcome");
        Assert.Equal("OPER op pw", await irc.Expect("OPER"));
        Assert.Equal("JOIN #Bots", await irc.Expect("JOIN"));
        Assert.Equal("JOIN #Game", await irc.Expect("JOIN"));
        irc.Send("PING :irc.test");
        Assert.Equal("PONG :irc.test", await irc.Expect("PONG"));
        // Raw incoming lines are written to the bot's log file.
        Assert.Contains("] PING :irc.test", File.ReadAllText(Path.Combine(Manager.DirectoryManager.logDir, "TestBot1.log")));
    }

    [Fact]
    public async Task Connection_ConnectsAgainAfterThePeerCloses()
    {
        using var peer = new IrcPeer();
        await peer.Configure();
        new TestBot1("TestBot1", 1);
        (await peer.Accept()).Dispose();
        using var again = await peer.Accept();
        Assert.Equal("NICK TestBot1", await again.Expect("NICK"));
    }

    [Fact]
    public async Task Commands_AnsweredOncePerCooldownAliasesIncluded()
    {
        using var peer = new IrcPeer();
        await peer.Configure();
        new AliasBot();
        using var irc = await peer.Welcome();
        irc.Send(":Human!h@host PRIVMSG #Bots :!t now");
        // The alias is answered in the channel where it was asked.
        Assert.Equal("PRIVMSG #Bots :" + Answer, await irc.Expect("PRIVMSG"));
        irc.Send(":Human!h@host PRIVMSG #Bots :.test");
        irc.Send(":Human!h@host PRIVMSG #Bots :!nope");
        irc.Send(":Human!h@host PRIVMSG #Bots :robin");
        // Fails if any PRIVMSG arrives. The repeat within the cooldown, the unknown command and
        // the unprefixed line must all go unanswered.
        await irc.Silent("PRIVMSG");
        irc.Send(":Human!h@host PRIVMSG TestBot1 :!robin");
        // A private command is answered to the sender's nick rather than to a channel.
        Assert.Equal("PRIVMSG Human :" + Answer, await irc.Expect("PRIVMSG"));
    }

    [Fact]
    public async Task Commands_OnlyChannelCommandsReachTheChannelHook()
    {
        using var peer = new IrcPeer();
        await peer.Configure();
        var bot = new HookBot();
        using var irc = await peer.Welcome();
        irc.Send(":Human!h@host PRIVMSG TestBot1 :!hook private");
        irc.Send(":Human!h@host PRIVMSG #Bots :.hook a b");
        // The hook receives key, command and space-split arguments separately, and the private
        // "!hook" never reaches it.
        Assert.Equal("Human!h@host #Bots . hook a,b", await bot.Seen.Task.WaitAsync(TimeSpan.FromSeconds(5)));
    }
}
