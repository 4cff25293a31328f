/*
 * Connects one IRC bot to the configured server, registers it, and turns prefixed messages into
 * command calls for subclasses. Load reads the bot's settings, falling back key by key to
 * Bots/Defaults, and starts Run on a background task. Run reconnects as needed and passes each
 * received line to Receive. Receive splits the line into sender, command and parameters. It
 * answers PING, finishes registration on the welcome numeric, retries taken nicks, and sends
 * prefixed PRIVMSG text through CommandManager's alias and cooldown checks to ReceiveCommand. Send
 * and Receive share _lock, which guards the writer that each reconnect replaces and the logger
 * calls.
 */
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using SocketEngine.Extensions;

namespace SocketEngine
{
    /// <summary>
    /// An IRC bot, one per ID. Its settings are read from Bots/&lt;ID&gt; in config.json, else from
    /// Bots/Defaults; the server from Server/Ip and Server/Port.
    /// </summary>
    public class Socket
    {
        /// <summary>
        /// Keys under Channels: Join is joined, Game receives the game messages.
        /// </summary>
        public enum ChanType
        {
            /// <summary>
            /// The member names are used as keys under Channels by SendMessage(ChanType, ...); on
            /// welcome every value under Channels is joined, Game included.
            /// </summary>
            Join,
            Game
        }

        /// <summary>
        /// Receive uses it to resolve aliases to main commands and to check and start cooldowns
        /// before ReceiveCommand runs.
        /// </summary>
        protected Manager.CommandManager cmd = new Manager.CommandManager();
        /// <summary>
        /// Stays null from each connect until the welcome numeric arrives; while it is null,
        /// nick-in-use replies are retried with a longer nick.
        /// </summary>
        protected string me;
        protected IRCUser meUser;

        private string _id;
        private string _nick;
        /// <summary>
        /// The nick in use, which may differ from the configured _nick after underscores are added
        /// or the server assigns another.
        /// </summary>
        private string _current;
        private string _ident;
        private string _fullname;
        private bool _input;
        private bool _output;
        private List<string> _prefixes;
        private StreamWriter _writer;
        /// <summary>
        /// Guards _writer and the logger calls, since Receive runs on the Run task while Send may
        /// be called from any thread.
        /// </summary>
        private readonly object _lock = new object();
        private readonly Manager.Logger _logger = new Manager.Logger();

        public Socket(string ID, int tries = 99)
        {
            Load(ID, tries);
        }

        /// <summary>
        /// Reads the settings and connects; the connection is read on a background task, so this
        /// returns at once.
        /// </summary>
        protected virtual void Load(string ID, int tries = 99)
        {
            _id = ID;
            // Nick falls back to the ID, and Ident falls back to the nick.
            _nick = setting("Nick") ?? ID;
            _current = _nick;
            _ident = setting("Ident") ?? _nick;
            // Fullname is a format string whose {0} becomes the assembly version, so "Bot v{0}"
            // becomes "Bot v" followed by the version; with no setting, the full name is the
            // version alone.
            _fullname = string.Format(setting("Fullname") ?? "{0}", typeof(Socket).Assembly.GetName().Version);
            string debug = setting("Debug") ?? string.Empty;
            // Matched by substring, so a Debug value such as "InputOutput" turns on both echoes.
            _input = debug.Contains("Input");
            _output = debug.Contains("Output");
            // Commandprefix is a JSON object whose values are the prefixes: {"1":"!","2":"."}
            // gives ["!", "."], which Receive tries in that order.
            _prefixes = settings("Commandprefix").Values.ToList();
            // The host stays "*" until the bot sees its own JOIN.
            meUser = new IRCUser(_nick, _ident, "*", _fullname);
            string ip = Manager.Config.get("Server", "Ip").ToString();
            int port = int.Parse(Manager.Config.get("Server", "Port").ToString());
            Task.Run(() => Run(ip, port, tries));
        }

        /// <summary>
        /// Connects, then connects again up to tries times, three seconds apart, when the
        /// connection fails or drops.
        /// </summary>
        private async Task Run(string ip, int port, int tries)
        {
            // With attempt running from 0 to tries inclusive, there are tries + 1 connections in
            // all: tries 0 connects once, and 99 connects up to 100 times.
            for (int attempt = 0; attempt <= tries; attempt++)
            {
                if (attempt > 0)
                {
                    await Task.Delay(3000);
                }
                try
                {
                    // The client is disposed at the end of each attempt, whether the server closed
                    // the connection or an exception was thrown.
                    using var client = new TcpClient();
                    await client.ConnectAsync(ip, port);
                    var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
                    lock (_lock)
                    {
                        _writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                    }
                    // Resetting me and _current here restarts registration with the configured
                    // nick on every reconnect.
                    me = null;
                    _current = _nick;
                    Send($"NICK {_current}");
                    Send($"USER {_ident} 0 * :{_fullname}");
                    string line;
                    // ReadLineAsync gives null when the server closes the stream; the loop then
                    // ends and the next attempt, if any remain, follows after the delay.
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        Receive(line);
                    }
                }
                catch (Exception ex)
                {
                    // A failed attempt is only logged, so the loop goes on to the next attempt.
                    _logger.ShowError($"{_id}: {ex.Message}", false);
                }
            }
        }

        private void Receive(string line)
        {
            lock (_lock)
            {
                _logger.LogSocket(this, line);
            }
            if (_input)
            {
                Console.WriteLine($"[{_current}] << {line}");
            }

            IRCUser user = null;
            // For ":nick!ident@host PRIVMSG #chan :!help me" the mask yields nick, ident and host,
            // and line becomes "PRIVMSG #chan :!help me".
            if (line.StartsWith(':') && line.Contains(' '))
            {
                // A server prefix such as "irc.test" has no '!' or '@', so it yields one part, and
                // ident and host become "*".
                string[] mask = line.Substring(1, line.IndexOf(' ') - 1).Split('!', '@');
                user = new IRCUser(mask[0], mask.Length > 1 ? mask[1] : "*", mask.Length > 2 ? mask[2] : "*");
                line = line.Substring(line.IndexOf(' ') + 1);
            }
            string trailing = null;
            // Everything after the first " :" is kept whole, spaces included, so the example gives
            // parts ["PRIVMSG", "#chan", "!help me"].
            if (line.Contains(" :"))
            {
                trailing = line.Substring(line.IndexOf(" :") + 2);
                line = line.Substring(0, line.IndexOf(" :"));
            }
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (trailing != null)
            {
                parts.Add(trailing);
            }
            // An empty line, or one of spaces only, leaves no command.
            if (parts.Count == 0)
            {
                return;
            }
            string command = parts[0];
            parts.RemoveAt(0);

            // The reply echoes the first PING parameter, or nothing when there is none.
            if (command == "PING")
            {
                Send("PONG :" + parts.FirstOrDefault());
            }
            else if (command == RAW.WELLCOME && parts.Count > 0)
            {
                // The welcome numeric's first parameter is the nick the server registered. OPER is
                // sent only when both Oper values are set, and then every Channels value is
                // joined.
                me = _current = parts[0];
                meUser.updateNick(me);
                string operNick = setting("Oper", "Nick");
                string operPassword = setting("Oper", "Password");
                if (!operNick.isNull() && !operPassword.isNull())
                {
                    Send($"OPER {operNick} {operPassword}");
                }
                foreach (var channel in settings("Channels").Values)
                {
                    Send($"JOIN {channel}");
                }
            }
            else if (command == RAW.NICKNAMEINUSE && me == null)
            {
                // Before welcome, each collision adds one underscore: TestBot1, TestBot1_,
                // TestBot1__. After welcome, collisions are ignored.
                _current += "_";
                Send($"NICK {_current}");
            }
            else if (command == "JOIN" && user != null && user.getNick() == me)
            {
                // The bot's own JOIN carries its full mask, so the ident and host the server sees
                // are copied into meUser.
                meUser.update(ident: user.getIdent(), ip: user.getHost());
            }
            else if (command == "PRIVMSG" && user != null && parts.Count > 1)
            {
                // parts[0] is the target and parts[1] the text. The first prefix that matches
                // decides, and the loop stops even when the command is unknown. With "!", "!help
                // me" gives the command "help" and the args ["me"].
                foreach (var key in _prefixes)
                {
                    if (!parts[1].StartsWith(key))
                    {
                        continue;
                    }
                    string[] words = parts[1].Substring(key.Length).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // A prefix with nothing after it names no command.
                    if (words.Length == 0)
                    {
                        break;
                    }
                    // Aliases resolve to their main command, so they share its cooldown.
                    string main = cmd.GetMainCommand(words[0]);
                    // Unknown names are never usable; otherwise the cooldown starts before the
                    // handler runs.
                    if (cmd.isUsable(main))
                    {
                        cmd.ToCooldown(main);
                        ReceiveCommand(user, parts[0], key, main, words.Skip(1).ToArray());
                    }
                    break;
                }
            }
        }

        protected void Send(string line)
        {
            lock (_lock)
            {
                // Until the first connection sets the writer, lines are dropped without an error.
                if (_writer == null)
                {
                    return;
                }
                _writer.WriteLine(line);
                // Logging inside the lock keeps the log in the same order as the lines on the
                // wire.
                _logger.LogSocket(this, line);
            }
            if (_output)
            {
                Console.WriteLine($"[{_current}] >> {line}");
            }
        }

        public void SendMessage(string target, string message)
        {
            Send($"PRIVMSG {target} :{message}");
        }

        public void SendMessage(ChanType type, string message)
        {
            // Looks up Channels/Join or Channels/Game, first for this bot and then under Defaults;
            // nothing is sent when neither is set.
            string channel = setting("Channels", type.ToString());
            if (!channel.isNull())
            {
                SendMessage(channel, message);
            }
        }

        /// <summary>
        /// A command from a channel or in private; key is the prefix used, command the main
        /// command. Channel commands go on to ReceiveChannelCommand.
        /// </summary>
        protected virtual void ReceiveCommand(IRCUser user, string target, string key, string command, params string[] args)
        {
            // The target is a channel only for channel messages; a private message, whose target
            // is the bot's nick, goes no further here.
            if (target.isValidChannel())
            {
                ReceiveChannelCommand(user, target, key, command, args);
            }
        }

        protected virtual void ReceiveChannelCommand(IRCUser user, string channel, string key, string command, params string[] args)
        {
        }

        public string getID()
        {
            return _id;
        }

        /// <summary>
        /// The nick in use, or with current false the configured one.
        /// </summary>
        public string getNick(bool current = true)
        {
            return current ? _current : _nick;
        }

        /// <summary>
        /// The bot's own value at the path, else the one under Defaults, else null.
        /// </summary>
        private string setting(params string[] keys)
        {
            // Each key path falls back on its own: a bot whose Oper holds only Nick still gets
            // Oper/Password from Defaults.
            if (Manager.Config.has(this, keys))
            {
                return Manager.Config.get(this, keys).ToString();
            }
            string[] defaults = keys.Prepend("Defaults").ToArray();
            if (Manager.Config.has("Bots", defaults))
            {
                return Manager.Config.get("Bots", defaults).ToString();
            }
            return null;
        }

        private Dictionary<string, string> settings(string key)
        {
            string text = setting(key);
            if (text.isNull())
            {
                return new Dictionary<string, string>();
            }
            // The value's text is parsed as a JSON object, and each value is turned to a string,
            // so the number 5 becomes "5".
            return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(text).ToDictionary(p => p.Key, p => p.Value.ToString());
        }
    }
}
