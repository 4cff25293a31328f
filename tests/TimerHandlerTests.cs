/*
 * Checks TimerHandler by sleeping past set points and counting how often each timer's action has
 * run. It covers Execute, repetition, Pause, Resume, Stop and Dispose.
 */
using Xunit;

namespace SocketEngine.Tests;

public class TimerHandlerTests
{
    [Fact]
    public async Task Execute_RunsAtOnceAndKeepsTheRepetitions()
    {
        using var timers = new Manager.TimerHandler();
        int runs = 0;
        // The asserts below expect one run right after Execute at 0.3 s, three runs by 5.5 s, and
        // the timer removed after that.
        timers.Create("a", 3, 2, () => Interlocked.Increment(ref runs));
        await Task.Delay(300);
        timers.Execute("a");
        await Task.Delay(1000);
        Assert.Equal(1, runs);
        await Task.Delay(4200);
        Assert.Equal(3, runs);
        Assert.False(timers.Exists("a"));
    }

    [Fact]
    public async Task Timers_RepeatPauseResumeAndStop()
    {
        using var timers = new Manager.TimerHandler();
        int repeated = 0, paused = 0, stopped = 0;
        timers.Create("repeat", 2, 2, () => Interlocked.Increment(ref repeated));
        timers.Create("pause", 1, 6, () => Interlocked.Increment(ref paused));
        timers.Create("stop", 3, 6, () => Interlocked.Increment(ref stopped), true);
        await Task.Delay(2200);
        timers.Pause("pause");
        timers.Stop("stop");
        // A paused timer reports 0 seconds left.
        Assert.Equal(0, timers.Left("pause"));
        await Task.Delay(3000);
        // At 5.2 s "repeat" has run twice and been removed. "pause" has not fired yet but still
        // exists.
        Assert.Equal(2, repeated);
        Assert.False(timers.Exists("repeat"));
        Assert.Equal(0, paused);
        Assert.True(timers.Exists("pause"));
        timers.Resume("pause");
        // Left rounds, so a slow moment after Resume may already count as a second gone.
        Assert.InRange(timers.Left("pause"), 3, 4);
        await Task.Delay(3000);
        Assert.Equal(0, paused);
        await Task.Delay(2000);
        // The resumed timer fires between 8.2 s and 10.2 s. By then "stop" has run once in all,
        // and no timer remains.
        Assert.Equal(1, paused);
        Assert.Equal(1, stopped);
        Assert.False(timers.Exists());
        var disposed = new Manager.TimerHandler();
        disposed.Create("after", 1, 1, () => Interlocked.Increment(ref stopped));
        // Disposing the handler before its timer is due means the action never runs.
        disposed.Dispose();
        await Task.Delay(1500);
        Assert.Equal(1, stopped);
    }
}
