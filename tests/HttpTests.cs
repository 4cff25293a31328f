/*
 * Checks the HTTP helpers against HttpPage. GetProxy collects ip:port addresses from a page into
 * proxies.lst without duplicates. Fetches to a closed port reach OnClosed and never OnRead.
 * PostSocket posts the pushed pairs form-encoded, then GETs the follow-up path and hands its page
 * to OnRead.
 */
using Xunit;

namespace SocketEngine.Tests;

public class HttpTests
{
    [Fact]
    public async Task GetProxy_AppendsEachAddressOnceToTheFilesFolder()
    {
        await IrcPeer.Load();
        var file = Path.Combine(Manager.DirectoryManager.fileDir, "proxies.lst");
        File.Delete(file);
        using var page = new HttpPage(_ => "<td>198.51.100.1:8080</td> 198.51.100.2:3128 198.51.100.1:8080\n203.0.113.5:80, 192.0.2.7:1080 192.0.2.8:65000");
        new GetProxy(page.Url);
        // Polls for up to five seconds until five lines exist, then waits 300 ms more so a late
        // duplicate would show.
        for (int i = 0; i < 50 && Manager.FileManager.lines(file) < 5; i++) await Task.Delay(100);
        await Task.Delay(300);
        Assert.Equal(new[] { "198.51.100.1:8080", "198.51.100.2:3128", "203.0.113.5:80", "192.0.2.7:1080", "192.0.2.8:65000" }, File.ReadAllLines(file));
    }

    private class Fetch : GetSocket
    {
        public readonly TaskCompletionSource Closed = new();

        public Fetch(string url) : base(url)
        {
        }

        protected override void OnClosed() => Closed.TrySetResult();
    }

    private class Form : PostSocket
    {
        public readonly TaskCompletionSource<string> Read = new();
        public readonly TaskCompletionSource Closed = new();

        public Form(string url) : base(url)
        {
        }

        protected override void OnRead(string data) => Read.TrySetResult(data);

        protected override void OnClosed() => Closed.TrySetResult();
    }

    [Fact]
    public async Task FailedFetches_CloseWithoutEndingTheProgram()
    {
        string url;
        // The listener is closed before use, so every connection to this URL fails.
        using (var page = new HttpPage(_ => ""))
            url = page.Url;
        var fetch = new Fetch(url);
        var form = new Form(url);
        form.Get("after");
        await fetch.Closed.Task.WaitAsync(TimeSpan.FromSeconds(5));
        await form.Closed.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.False(form.Read.Task.IsCompleted);
    }

    [Fact]
    public async Task PostSocket_PostsThePushedPairsThenReadsThePage()
    {
        using var page = new HttpPage(path => path == "/after" ? "welcome back" : "ok");
        var form = new Form(page.Url);
        // Pairs are joined with '&' in push order, and the space in "Ali Veli" is encoded as '+'.
        form.Push(new("name", "Ali Veli"));
        form.Push(new("score", "5"));
        form.Post("login", "after");
        Assert.Equal("welcome back", await form.Read.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        Assert.Equal(new[] { "POST /login name=Ali+Veli&score=5", "GET /after" }, page.Requests);
    }
}
