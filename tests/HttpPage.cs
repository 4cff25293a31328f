/*
 * A test HTTP server that finds a free loopback port by binding a TcpListener briefly, then serves
 * on that port in a background loop until disposed. It records each request before answering it.
 */
using System.Net;
using System.Net.Sockets;

namespace SocketEngine.Tests;

/// <summary>
/// An HttpListener on 127.0.0.1 that answers every request with the page its path maps to and
/// records each request as "METHOD path body".
/// </summary>
public sealed class HttpPage : IDisposable
{
    private readonly HttpListener _listener = new();
    public readonly string Url;
    public readonly List<string> Requests = new();

    public HttpPage(Func<string, string> page)
    {
        // Port 0 lets the system choose a free port, which is released before HttpListener takes
        // it.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        _listener.Prefixes.Add(Url);
        _listener.Start();
        _ = Serve(page);
    }

    private async Task Serve(Func<string, string> page)
    {
        while (_listener.IsListening)
        {
            var context = await _listener.GetContextAsync();
            var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            // Requests is locked because Serve runs apart from the test that reads it. TrimEnd
            // drops the trailing space of an empty body, giving "GET /after".
            lock (Requests) Requests.Add($"{context.Request.HttpMethod} {context.Request.Url!.AbsolutePath} {body}".TrimEnd());
            using (var writer = new StreamWriter(context.Response.OutputStream))
                await writer.WriteAsync(page(context.Request.Url.AbsolutePath));
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
