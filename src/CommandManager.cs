/*
 * Tracks per-command cooldowns: each registered name keeps a delay in seconds and the time it was
 * last used. ToCooldown stamps the current time, left turns the two values into whole seconds
 * remaining, and isUsable and isReady test that result.
 */
using System.Collections.Generic;

namespace SocketEngine
{
    public class CommandManager
    {
        /// <summary>
        /// Each command maps to a bag holding "delay" as a boxed int of seconds and "used" as a
        /// boxed DateTime; left converts the delay back through its string form and casts "used"
        /// directly.
        /// </summary>
        Dictionary<string, Dictionary<string, object>> _commandDatabase { get; set; } = new Dictionary<string, Dictionary<string, object>>();

        public void Add(string command, int delay = 0)
        {
            if (!_commandDatabase.ContainsKey(command))
            {
                // Starting "used" one day back makes a new command ready at once unless its delay
                // exceeds 86400 seconds.
                _commandDatabase.Add(command, new Dictionary<string, object>() { { "delay", delay }, { "used", DateTime.Now.AddDays(-1) } });
            }
        }

        public async Task Remove(string command)
        {
            if (_commandDatabase.ContainsKey(command))
            {
                await Task.Run(() => _commandDatabase.Remove(command));
            }
        }

        /// <summary>
        /// Only the delay changes, not "used", so the new delay counts from the last use straight
        /// away; with add set, an unknown command is registered instead of ignored.
        /// </summary>
        public async Task Replace(string command, int delay = 0, bool add = false)
        {
            if (_commandDatabase.ContainsKey(command))
            {
                if (_commandDatabase[command].ContainsKey("delay"))
                {
                    _commandDatabase[command]["delay"] = delay;
                }
                else
                {
                    _commandDatabase[command].Add("delay", delay);
                }
            }
            else if (add)
            {
                Add(command, delay);
            }
        }

        public bool isValid(string command)
        {
            return _commandDatabase.ContainsKey(command);
        }

        public bool isUsable(string command)
        {
            if (left(command) > 0) { return false; } 
            return isValid(command);
        }

        public bool isReady(string command)
        {
            // Unlike isUsable, this also returns true for an unregistered command, since left
            // gives 0 for it.
            return left(command) <= 0;
        }

        /// <summary>
        /// Example: a delay of 30 with the last use 12.4 seconds ago leaves 17.6, which
        /// Convert.ToInt32 rounds to 18; an unknown command keeps delay 0 and yields 0.
        /// </summary>
        public int left(string command)
        {
            double delay = 0;
            DateTime used = DateTime.Now.AddDays(-1);
            if (_commandDatabase.ContainsKey(command))
            {
                if (_commandDatabase[command].ContainsKey("delay"))
                {
                    delay = Convert.ToDouble(_commandDatabase[command]["delay"].ToString());
                }
                if (_commandDatabase[command].ContainsKey("used"))
                {
                    used = (DateTime)_commandDatabase[command]["used"];
                }
            }

            if ((delay - (DateTime.Now - used).TotalSeconds) > 0)
            {
                return Convert.ToInt32(delay - (DateTime.Now - used).TotalSeconds);
            }

            return 0;
        }

        public void ToCooldown(string command)
        {
            if (_commandDatabase.ContainsKey(command))
            {
                if (_commandDatabase[command].ContainsKey("used"))
                {
                    _commandDatabase[command]["used"] = DateTime.Now;
                }
                else
                {
                    _commandDatabase[command].Add("used", DateTime.Now);
                }
            }
        }
    }
}
