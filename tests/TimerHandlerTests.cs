using Xunit;

namespace SocketEngine.Tests;

public class TimerHandlerTests
{
    [Fact]
    public async Task Execute_RunsAtOnceAndKeepsTheRepetitions()
    {
        using var timers = new Manager.TimerHandler();
        int runs = 0;
        timers.Create("a", 3, 1, () => Interlocked.Increment(ref runs));
        await Task.Delay(300);
        timers.Execute("a");
        await Task.Delay(100);
        Assert.Equal(1, runs);
        await Task.Delay(3000);
        Assert.Equal(3, runs);
        Assert.False(timers.Exists("a"));
    }
}
