/*
 * Tests Downloader against a loopback HttpListener that serves a fixed 1000-byte body and records
 * each request's Range header. The cases are full downloads, resuming, a 416 reply, a server
 * ignoring Range, refused connections and local copies. Recorder keeps every progress report, and
 * each test works in its own temporary folder, which Dispose removes.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using PelvoNia.Network;
using NetworkInterface = PelvoNia.Network.NetworkInterface;

namespace PelvoNia.Tests;

public class NetworkTests : IDisposable
{
    /// <summary>
    /// The values 0 to 999 wrap every 256 when cast, so byte 256 is 0 again. The varied content
    /// makes a misplaced chunk fail the equality checks.
    /// </summary>
    private static readonly byte[] Body = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly Recorder _progress = new();

    private string Destination => Path.Combine(_folder, "file.bin");

    public void Dispose() => Directory.Delete(_folder, true);

    private sealed class Recorder : IProgress<DownloadProgress>
    {
        public readonly List<DownloadProgress> Reports = new();
        public void Report(DownloadProgress value) => Reports.Add(value);
    }

    /// <summary>
    /// A loopback server that records each request's Range header.
    /// </summary>
    private sealed class Server : IDisposable
    {
        private readonly HttpListener _listener = new();
        public readonly List<string?> Ranges = new();
        public string Url { get; }

        public Server(bool honourRange)
        {
            Url = $"http://127.0.0.1:{FreePort()}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var context = await _listener.GetContextAsync();
                    var range = context.Request.Headers["Range"];
                    Ranges.Add(range);
                    // Range counts only with honourRange. "bytes=400-" loses its prefix and
                    // trailing dash and gives 400. Otherwise from stays 0 and the whole body goes
                    // out with status 200.
                    var from = honourRange && range != null ? int.Parse(range["bytes=".Length..].TrimEnd('-')) : 0;
                    // Starting at or past byte 1000, as a 2000-byte partial file asks, gets 416
                    // with no body.
                    if (from >= Body.Length)
                    {
                        context.Response.StatusCode = 416;
                    }
                    else
                    {
                        if (from > 0)
                        {
                            context.Response.StatusCode = 206;
                            // For from = 400 this sends 206 with "bytes 400-999/1000" and a
                            // Content-Length of 600.
                            context.Response.AddHeader("Content-Range", $"bytes {from}-{Body.Length - 1}/{Body.Length}");
                        }
                        context.Response.ContentLength64 = Body.Length - from;
                        context.Response.OutputStream.Write(Body, from, Body.Length - from);
                    }
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => _listener.Close();
    }

    /// <summary>
    /// Binding port 0 lets the OS choose a free port. The port is released at once so the caller
    /// can bind it, or find nothing listening there.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public async Task DownloadsAWholeFileWithProgress()
    {
        using var server = new Server(true);

        await new Downloader(1).DownloadAsync(server.Url + "file.bin", Destination, 100, _progress);

        Assert.Equal(Body, File.ReadAllBytes(Destination));
        Assert.Equal([null], server.Ranges);
        Assert.Equal(1000, _progress.Reports[^1].BytesReceived);
        Assert.Equal(100, _progress.Reports[^1].Percentage);
    }

    [Fact]
    public async Task ResumesAPartialFile()
    {
        using var server = new Server(true);
        File.WriteAllBytes(Destination, Body[..400]);

        await new Downloader(1).DownloadFromUrlAsync(server.Url + "file.bin", Destination, 100, _progress);

        Assert.Equal(Body, File.ReadAllBytes(Destination));
        Assert.Equal(["bytes=400-"], server.Ranges);
        // The first report already exceeds 400, so counting includes the bytes on disk. The total
        // must be the full 1000, not the 600-byte Content-Length.
        Assert.True(_progress.Reports[0].BytesReceived > 400);
        Assert.Equal(1000, _progress.Reports[^1].TotalBytes);
    }

    [Fact]
    public void StartsAgainWhenTheRangeIsNotSatisfiable()
    {
        using var server = new Server(true);
        File.WriteAllBytes(Destination, new byte[2000]);
        Assert.Throws<HttpRequestException>(() => new Downloader(1).Download(server.Url + "file.bin", Destination, 100));
        Assert.False(File.Exists(Destination));
        File.WriteAllBytes(Destination, new byte[2000]);

        new Downloader(2).Download(server.Url + "file.bin", Destination, 100, _progress);

        Assert.Equal(Body, File.ReadAllBytes(Destination));
        // The one-attempt downloader makes one request, then throws and deletes the file. The
        // two-attempt one gets 416 for its first request and then sends one without Range, which
        // fetches the whole body.
        Assert.Equal(["bytes=2000-", "bytes=2000-", null], server.Ranges);
    }

    [Fact]
    public async Task RecreatesTheFileWhenTheServerIgnoresRange()
    {
        using var server = new Server(false);
        File.WriteAllBytes(Destination, new byte[400]);

        await new Downloader(1).DownloadFromUrlAsync(server.Url + "file.bin", Destination, 100, _progress);

        Assert.Equal(Body, File.ReadAllBytes(Destination));
        Assert.Equal(["bytes=400-"], server.Ranges);
        // The server ignored Range and answered 200, so counting restarts from zero rather than
        // 400 and the file is rewritten from its start.
        Assert.True(_progress.Reports[0].BytesReceived <= 100);
        Assert.Equal(1000, _progress.Reports[^1].BytesReceived);
    }

    [Fact]
    public async Task ReportsTheRetryWaitsAndThrowsWhenTheConnectionIsRefused()
    {
        var watch = Stopwatch.StartNew();

        await Assert.ThrowsAsync<HttpRequestException>(() => new Downloader(2).DownloadFromUrlAsync($"http://127.0.0.1:{FreePort()}/file.bin", Destination, 100, _progress));

        // Both attempts are refused. The elapsed time shows a wait of close to three seconds
        // between them, and only the first failure is reported, as "Attempt 1/2".
        Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(2.9));
        var report = Assert.Single(_progress.Reports);
        Assert.True(report.IsError);
        Assert.EndsWith("Attempt 1/2", report.Status);
    }

    [Fact]
    public async Task CopiesALocalFileWithProgress()
    {
        var source = Path.Combine(_folder, "source.bin");
        File.WriteAllBytes(source, Body);

        await new Downloader(1).DownloadAsync(source, Destination, 100, _progress);

        Assert.Equal(Body, File.ReadAllBytes(Destination));
        Assert.Equal(1000, _progress.Reports[^1].BytesReceived);
        Assert.Equal(1000, _progress.Reports[^1].TotalBytes);
    }

    [Fact]
    public void FindsAnIPv4AddressOfThisMachine()
    {
        // Parsing the returned string and checking its family shows that it is an IPv4 address.
        var address = IPAddress.Parse(NetworkInterface.GetHostIPV4Address()!);

        Assert.Equal(AddressFamily.InterNetwork, address.AddressFamily);
    }
}
