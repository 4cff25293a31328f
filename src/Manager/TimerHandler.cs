/*
 * Runs named, repeating, delayed actions on the thread pool and lets callers stop, pause, resume,
 * query or fire them by name. Each name has a CancellationTokenSource in timers and a key-value
 * bag in data. The bag holds seconds, repetitions, action and start, plus pause and left once
 * paused or resumed. Create, Resume and Execute all hand off to End, which runs the action, counts
 * down repetitions and rebuilds the bag. End then schedules the next cycle on the same token,
 * until the count runs out and it calls Stop. Cancelling a token ends its chain, because End
 * checks the token before doing anything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SocketEngine.Manager
{ 
    public class TimerHandler : IDisposable
    {
        // 定时器 
        private ConcurrentDictionary<string, CancellationTokenSource> timers = new ConcurrentDictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Per-name state. End replaces a name's inner bag on every cycle, so pause and left vanish
        /// once a cycle completes.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, object>> data = new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>();
        private bool _disposed;

        /// <summary>
        /// Failures are appended to error.txt and also printed, since each call passes debugOnly
        /// false. None are rethrown.
        /// </summary>
        private Logger logger = new Logger();

        /// <summary>
        ///     创建定时器 
        /// </summary> 
        public void Create(string name, int repetitions, int seconds, Action action, bool instantly = false)
        {
            // Stop runs first so that reusing a name cancels the old chain and frees the key.
            // Otherwise TryAdd below would keep the old source, and the new delay would run on a
            // source that Stop(name) never reaches.
            Stop(name);
            var timer = new CancellationTokenSource();
            try
            {
                timers.TryAdd(name, timer);
                var arrayData = new Dictionary<string, object>
                {
                    { "seconds", seconds },
                    { "repetitions", repetitions },
                    { "action", action },
                    { "start", DateTime.Now }
                };

                data.TryAdd(name, new ConcurrentDictionary<string, object>(arrayData));
                // With instantly set, the delay is zero and the first run starts at once;
                // otherwise seconds 5 waits 5000 ms. A negative seconds value makes Task.Delay
                // throw, which lands in the catch below. The continuation has no options, so it
                // also runs after cancellation, and End checks the token.
                Task.Delay(instantly ? 0 : seconds * 1000, timer.Token).ContinueWith(t =>
                {
                    End(timer, name, seconds, repetitions, action);
                });
            }
            catch (Exception e)
            {
                logger.LogError("error.txt", "Timer(" + name + ") Error: Failed to create timer!\n" + e.ToString(), false);
                Stop(name);
                // 重新创建定时器
                Task.Delay(1000).ContinueWith(t =>
                {
                    // Retries with the same arguments one second later. A call that fails every
                    // time keeps retrying once per second.
                    Create(name, repetitions, seconds, action, instantly);
                });
            }
        }
        /// <summary>
        /// 清除
        /// </summary> 
        public void Clear()
        {
            // Stop removes both the source and the bag, so every name's data goes with it.
            foreach (var name in timers.Keys)
                Stop(name);
        }
        /// <summary>
        /// 定时器是否存在
        /// </summary>
        /// <param name="name">定时器名称</param>
        public bool Exists(string name)
        {
            // A paused timer still exists, since Pause keeps its entry. A finished one does not,
            // since End calls Stop.
            return timers.ContainsKey(name);
        }
        /// <summary>
        /// 是否有定时器存在
        /// </summary>
        public bool Exists()
        {
            return timers.Count > 0;
        }
        /// <summary>
        ///     停止定时器  
        ///     Stops a running timer.
        /// </summary> 
        public void Stop(string name)
        {
            // Unknown names are ignored.
            if (timers.ContainsKey(name))
            {
                var timer = timers[name];
                ConcurrentDictionary<string, object> d = null;
                // The removed source is cancelled, so its pending delay continuation reaches End
                // and returns without running the action.
                timers.Remove(name, out timer);
                if (timer != null)
                    timer.Cancel();
                // With the bag gone, Left reports 0 and Resume does nothing for this name.
                if (data.ContainsKey(name))
                    data.Remove(name, out d);
            }
        }
        /// <summary>
        ///     暂停定时器
        /// </summary> 
        public void Pause(string name)
        {
            if (timers.ContainsKey(name))
            {
                var timer = timers[name];
                // A second Pause while already paused does nothing, because the pause key is
                // checked first.
                if (data.ContainsKey(name) && !data[name].ContainsKey("pause"))
                {
                    try
                    {
                        // The pause time is stored before cancelling. Resume subtracts start from
                        // it to find how much of the period had passed.
                        data[name].TryAdd("pause", DateTime.Now);
                        // The source is cancelled but stays in timers, so Exists still sees the
                        // name and Resume can replace it.
                        timer.Cancel();
                    }
                    catch (Exception e)
                    {
                        logger.LogError("error.txt", "Timer(" + name + ") Error: Failed to pause timer!\n" + e.ToString(), false);
                    }
                }
            }
        }
        /// <summary>
        ///     恢复定时器
        /// </summary> 
        public void Resume(string name)
        {
            if (timers.ContainsKey(name))
            {
                // Acts only on a paused timer whose bag is complete; Resume on a running timer
                // does nothing.
                if (data.ContainsKey(name) && data[name].ContainsKey("pause") && data[name].ContainsKey("start") && data[name].ContainsKey("seconds") && data[name].ContainsKey("action") && data[name].ContainsKey("repetitions"))
                {
                    var pause = (DateTime)data[name]["pause"];
                    var start = (DateTime)data[name]["start"];

                    var seconds = (int)data[name]["seconds"];
                    var repetitions = (int)data[name]["repetitions"];
                    var action = (Action)data[name]["action"];

                    // Remaining time starts from the full period, or from left if an earlier
                    // resume stored one.
                    var left = seconds;

                    if (data[name].ContainsKey("left"))
                        left = (int)data[name]["left"];

                    // Elapsed time is truncated to whole seconds. Example: seconds 10, paused 3.7
                    // s after start, gives 10 - 3 = 7 in left. Pausing again 2 s after resuming
                    // gives 7 - 2 = 5. If elapsed reaches or passes left, left keeps its old
                    // value.
                    if ((left - (int)(pause - start).TotalSeconds) > 0)
                        left -= (int)(pause - start).TotalSeconds;
                    if (data[name].ContainsKey("left"))
                        data[name]["left"] = left;
                    else
                    {
                        try
                        {
                            data[name].TryAdd("left", left);
                        }
                        catch (Exception e)
                        {
                            logger.LogError("error.txt", "Timer(" + name + ") Error: Failed to resume timer!\n" + e.ToString(), false);
                        }
                    }

                    // Start is reset so the next pause, or a call to Left, measures from this
                    // resume rather than from the original start.
                    data[name]["start"] = DateTime.Now;

                    try
                    {
                        object temp = null;
                        data[name].TryRemove("pause", out temp);
                    }
                    catch (Exception e)
                    {
                        logger.LogError("error.txt", "Timer(" + name + ") Error: Failed to resume timer!\n" + e.ToString(), false);
                    }

                    // Pause cancelled the old source, and it cannot be reused, so a fresh one
                    // replaces it under the same name.
                    var timer = new CancellationTokenSource();
                    timers[name] = timer;
                    // Only this first delay uses left. End gets the full seconds and rebuilds a
                    // bag without left, so later cycles run the full period.
                    Task.Delay(left * 1000, timer.Token).ContinueWith(t =>
                    {
                        End(timer, name, seconds, repetitions, action);
                    });
                }
            }
        }
        /// <summary>
        ///     获取定时器剩余时间
        /// </summary> 
        public int Left(string name)
        {
            if (timers.ContainsKey(name) && data.ContainsKey(name))
            {
                // A paused timer reports 0, not the time it had left.
                if (data[name].ContainsKey("pause"))
                    return 0;

                if (data[name].ContainsKey("start") && data[name].ContainsKey("seconds"))
                {
                    var start = (DateTime)data[name]["start"];
                    var seconds = (int)data[name]["seconds"];
                    // left starts as the full period and is returned unchanged whenever the
                    // computed remainder is not positive. That happens, for example, once the
                    // delay has expired but End has not yet rebuilt the bag.
                    var left = seconds;
                    if (data[name].ContainsKey("left"))
                        seconds = (int)data[name]["left"];
                    if (Convert.ToDouble(seconds) - (DateTime.Now - start).TotalSeconds > 0)
                        left = Convert.ToInt32(Convert.ToDouble(seconds) - (DateTime.Now - start).TotalSeconds);
                    return left;
                }
            }
            return 0;
        }
        /// <summary>
        ///     立即停止定时器并执行它  
        /// </summary>
        public void Execute(string name)
        {
            if (timers.ContainsKey(name))
            {
                var timer = timers[name];
                if (data.ContainsKey(name))
                {
                    var seconds = (int)data[name]["seconds"];
                    // Takes the repetitions still remaining, so this immediate run counts toward
                    // the total.
                    var repetitions = (int)data[name]["repetitions"];
                    var action = (Action)data[name]["action"];
                    // A stored left is dropped. The bag End rebuilds has none either, so following
                    // cycles use the full period.
                    if (data[name].ContainsKey("left"))
                        try
                        {
                            object temp = null;
                            data[name].Remove("left", out temp);
                        }
                        catch (Exception e)
                        {
                            logger.LogError("error.txt", "Timer(" + name + ") Error: Failed to execute timer!\n" + e.ToString(), false);
                        }
                    // Cancels the pending cycle and runs the action now under a new source, so a
                    // paused timer runs too and its cycles go on.
                    timer.Cancel();
                    timer = new CancellationTokenSource();
                    timers[name] = timer;
                    // End runs on this thread. It starts the action on the thread pool and counts
                    // one repetition. It then either schedules the next full cycle or, if this was
                    // the last, calls Stop.
                    End(timer, name, seconds, repetitions, action);
                }
            }
        }

        private void End(CancellationTokenSource timer, string name, int seconds, int repetitions, Action action)
        {
            // Delay continuations run even after their token was cancelled, so this check is what
            // makes Stop and Pause take effect.
            if (timer.IsCancellationRequested)
                return;
            // Task.Run starts the action without awaiting it. A slow or failing action therefore
            // does not hold up the next schedule, and its exceptions are not observed here.
            Task.Run(action);
            // With repetitions 3, the count after each run is 2, 1 and 0, so the action runs three
            // times and the third pass calls Stop. With 1, 0 or a negative value it runs once.
            repetitions--;
            if (repetitions > 0)
            {
                if (data.ContainsKey(name))
                {
                    try
                    {
                        ConcurrentDictionary<string, object> temp = null;
                        // The old bag is removed so TryAdd below can store a fresh one, which
                        // drops pause and left.
                        data.TryRemove(name, out temp);
                    }
                    catch (Exception e)
                    {
                        logger.LogError("error.txt", "Timer(" + name + ") Error: Failed to end timer!\n" + e.ToString(), false);
                    }

                }
                try
                {
                    var dic = new Dictionary<string, object>
                    {
                        { "seconds", seconds },
                        { "repetitions", repetitions },
                        { "action", action },
                        { "start", DateTime.Now }
                    };
                    // start is set to now, so Left measures the new cycle.
                    data.TryAdd(name, new ConcurrentDictionary<string, object>(dic));
                }
                catch (Exception e)
                {
                    logger.LogError("error.txt", "Timer(" + name + ") Error: Failed to end timer!\n" + e.ToString(), false);
                }
                // Reuses the same source for the next cycle, so cancelling it through Stop or
                // Pause ends the chain at the next End.
                Task.Delay(seconds * 1000, timer.Token).ContinueWith(t =>
                {
                    End(timer, name, seconds, repetitions, action);
                });
            }
            else
            {
                // Last run: the name leaves both maps, so Exists turns false for it.
                Stop(name);
                return;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Stops every timer first, so no pending delay runs its action after disposal.
                    Clear();
                    timers.Clear();
                    data.Clear();
                    // The logger holds no resources, so this only marks it disposed.
                    logger.Dispose();
                    _disposed = true;
                }
            }
        }
    }
}
