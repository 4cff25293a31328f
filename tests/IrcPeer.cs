using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SocketEngine.Tests;

/// <summary>
/// A scripted IRC server on a loopback TcpListener that the bots connect to.
/// </summary>
public sealed class IrcPeer : IDisposable
{
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);

    public IrcPeer()
    {
        _listener.Start();
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    /// <summary>
    /// Points config.json in the test output folder at this peer and loads it as the start does.
    /// </summary>
    public Task Configure(string extra = "") => Load(Port, extra);

    /// <summary>
    /// Writes the test settings with the given server port, then runs searchForBaseDir and
    /// Config.load as the start does.
    /// </summary>
    public static async Task Load(int port = 0, string extra = "")
    {
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "config.json"), ConfigText(port, extra));
        await Manager.DirectoryManager.searchForBaseDir();
        Manager.Config.load();
    }

    public static string ConfigText(int port, string extra = "") =>
        "{\"Server\":{\"Ip\":\"127.0.0.1\",\"Port\":" + port + "},\"Bots\":{\"Defaults\":{\"Ident\":\"iSec\"," +
        "\"Fullname\":\"Bot v{0}\",\"Channels\":{\"Join\":\"#Bots\",\"Game\":\"#Game\"},\"Debug\":\"\"," +
        "\"Oper\":{\"Nick\":\"op\",\"Password\":\"pw\"},\"Commandprefix\":{\"1\":\"!\",\"2\":\".\"}}," +
        "\"TestBot1\":{\"Nick\":\"TestBot1\"" + extra + "}}}";

    public async Task<Connection> Accept() =>
        new Connection(await _listener.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(10)));

    /// <summary>
    /// Accepts the bot's connection and registers it as TestBot1, up to its JOINs.
    /// </summary>
    public async Task<Connection> Welcome()
    {
        var connection = await Accept();
        await connection.Expect("USER ");
        connection.Send(":irc.test 001 TestBot1 :Welcome");
        await connection.Expect("JOIN #Game");
        return connection;
    }

    public void Dispose() => _listener.Stop();

    public sealed class Connection : IDisposable
    {
        private readonly TcpClient _client;
        private readonly StreamReader _reader;
        private readonly StreamWriter _writer;

        public Connection(TcpClient client)
        {
            _client = client;
            _reader = new StreamReader(client.GetStream(), Encoding.UTF8);
            _writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
        }

        public void Send(string line) => _writer.WriteLine(line);

        /// <summary>
        /// Reads lines until one starts with start, and returns it; fails after five seconds.
        /// </summary>
        public async Task<string> Expect(string start)
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            while (true)
            {
                var line = await _reader.ReadLineAsync(timeout.Token);
                Assert.NotNull(line);
                if (line.StartsWith(start)) return line;
            }
        }

        /// <summary>
        /// Reads for a second and fails if a line starting with start arrives.
        /// </summary>
        public async Task Silent(string start)
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(1));
            try
            {
                while (await _reader.ReadLineAsync(timeout.Token) is { } line)
                    Assert.False(line.StartsWith(start), line);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void Dispose() => _client.Dispose();
    }
}
