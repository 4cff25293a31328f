/*
 * Checks CommandManager's cooldowns and aliases. A command is unusable for its delay after
 * ToCooldown, and unknown names are never usable. Aliases resolve to their main command and share
 * its cooldown. An alias already taken stays with its first command, and removing a main command
 * drops its aliases.
 */
using Xunit;

namespace SocketEngine.Tests;

public class CommandManagerTests
{
    [Fact]
    public async Task Cooldown_HoldsTheCommandUntilItsDelayPasses()
    {
        var cmd = new Manager.CommandManager();
        cmd.Add("c", 1);
        Assert.True(cmd.isUsable("c"));
        cmd.ToCooldown("c");
        Assert.Equal(1, cmd.left("c"));
        Assert.False(cmd.isUsable("c"));
        await Task.Delay(1100);
        Assert.Equal(0, cmd.left("c"));
        Assert.True(cmd.isUsable("c"));
        Assert.False(cmd.isUsable("unknown"));
    }

    [Fact]
    public void Aliases_ShareTheMainCommandAndGoWithIt()
    {
        var cmd = new Manager.CommandManager();
        cmd.AddChild("main", 60, "a1", "a2");
        // "a1" already belongs to "main", and the assertion below expects it to stay there.
        cmd.AddChild("other", 0, "a1");
        Assert.Equal("main", cmd.GetMainCommand("a1"));
        Assert.Equal(new[] { "a1", "a2" }, cmd.GetChildren("main"));
        cmd.ToCooldown("a2");
        Assert.False(cmd.isUsable("main"));
        Assert.False(cmd.isUsable("a1"));
        cmd.Remove("main");
        Assert.False(cmd.isValid("main"));
        Assert.False(cmd.isValid("a1"));
        // Once removed, a name resolves to itself, like any unknown name.
        Assert.Equal("a2", cmd.GetMainCommand("a2"));
    }
}
