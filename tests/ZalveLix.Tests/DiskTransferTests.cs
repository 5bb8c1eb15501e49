using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;
using ZalveLix.Common;
using ZalveLix.Models;

namespace ZalveLix.Tests;

/// <summary>
/// Environment variables are process-wide. This collection keeps tests that change XDG_CONFIG_HOME
/// from running in parallel.
/// </summary>
[Collection("AppDataDir")]
public class DiskTransferTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own fresh temp folder, which Dispose deletes.
    /// </summary>
    private readonly string _home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zalvelix-" + Guid.NewGuid().ToString("N"))).FullName;
    private readonly string _oldHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    /// <summary>
    /// Streams opened by items are kept here so Dispose can close them before deleting the folder.
    /// </summary>
    private readonly List<HttpFileInfo> _opened = new();

    /// <summary>
    /// Save and Load write under this folder while the test runs. Dispose restores the old value.
    /// </summary>
    public DiskTransferTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _home);

    [Fact]
    public void SaveStopsRunningTransfersAndLoadDropsUploadsWhoseFileIsGone()
    {
        var kept = Path.Combine(_home, "a.txt");
        var gone = Path.Combine(_home, "gone.txt");
        File.WriteAllText(kept, "abc");
        File.WriteAllText(gone, "");
        var transfer = new HttpFileTransfer();
        var running = new LocalFileInfo(new FileInfo(kept), HttpFileTransferType.Upload) { State = HttpFileState.Processing, DirName = "/我的云盘", UriPath = new Uri("file://" + kept) };
        var lost = new LocalFileInfo(new FileInfo(gone), HttpFileTransferType.Upload) { State = HttpFileState.Stopping, UriPath = new Uri("file://" + gone) };
        var download = new DownloadFileInfo { Name = "b.txt", UriPath = new Uri("http://127.0.0.1/b.txt"), State = HttpFileState.Completed, Lenght = 10 };
        _opened.AddRange(new[] { running, lost });
        transfer.AddRange(new HttpFileInfo[] { running, lost, download });

        // The saved list is keyed by the name "test". Loading under another name gives an empty
        // list.
        transfer.Save("test");
        // The stream is closed and the file deleted only after saving, so Load finds the upload's
        // file gone.
        lost.FileStream.Dispose();
        File.Delete(gone);
        var loaded = new HttpFileTransfer();
        loaded.Load("test");

        // Save itself moved the Processing upload to Stopping.
        Assert.Equal(HttpFileState.Stopping, running.State);
        var list = loaded.ToList().ToList();
        _opened.AddRange(list);
        // Three items were saved and the lost upload is dropped, leaving 2 in their original
        // order.
        Assert.Equal(2, list.Count);
        var up = Assert.IsType<LocalFileInfo>(list[0]);
        // Size 3 is the length of "abc". The reloaded upload reopens its file stream.
        Assert.Equal((HttpFileState.Stopping, "/我的云盘", 3L), (up.State, up.DirName, up.Size));
        Assert.NotNull(up.FileStream);
        var down = Assert.IsType<DownloadFileInfo>(list[1]);
        Assert.Equal((HttpFileState.Completed, 10L), (down.State, down.Lenght));
        Assert.False(loaded.IsUpload(HttpFileState.Waiting));

        loaded.Load("another user");
        Assert.Empty(loaded.ToList());
    }

    private static (HttpListener, string) Serve(Func<HttpListenerContext, byte[], byte[]> handler)
    {
        // Binding port 0 finds a free port, which is released for HttpListener. Another process
        // can take it in between.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var host = $"127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://{host}/");
        listener.Start();
        // Requests are served one at a time. The handler sees the full request body before the
        // reply is sent.
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var ctx = await listener.GetContextAsync();
                using var body = new MemoryStream();
                await ctx.Request.InputStream.CopyToAsync(body);
                var reply = handler(ctx, body.ToArray());
                ctx.Response.Close(reply, true);
            }
        });
        // Transfers build their URLs from nextCloudIp, so this points them at the local listener.
        V.User = new UserModel { username = "u1", token = "tk", nextCloudIp = host };
        return (listener, host);
    }

    private static async Task WaitDone(HttpFileInfo item)
    {
        // This waits at most 200 × 50 ms = 10 s and returns without failing, so callers must
        // assert the state.
        for (var i = 0; i < 200 && item.State is not (HttpFileState.Completed or HttpFileState.Errored); i++) await Task.Delay(50);
    }

    [Fact]
    public async Task UploadSendsThreeMegabyteFlowChunksEachAskedFirst()
    {
        // 3 MiB + 100 bytes = 3,145,828 bytes, which the upload sends as two chunks.
        var data = new byte[3 * 1024 * 1024 + 100];
        Random.Shared.NextBytes(data);
        var file = Path.Combine(_home, "big.bin");
        File.WriteAllBytes(file, data);
        var asked = new ConcurrentQueue<string>();
        var bodies = new ConcurrentQueue<string>();
        var (listener, _) = Serve((ctx, body) =>
        {
            if (ctx.Request.HttpMethod == "GET") asked.Enqueue(Uri.UnescapeDataString(ctx.Request.RawUrl));
            else bodies.Enqueue(Encoding.Latin1.GetString(body));
            Assert.Equal("Bearer tk", ctx.Request.Headers["Authorization"]);
            return [];
        });
        using var _l = listener;
        var transfer = new HttpFileTransfer();
        var item = new LocalFileInfo(new FileInfo(file), HttpFileTransferType.Upload) { DirName = "/我的云盘" };
        _opened.Add(item);
        transfer.Add(item);

        transfer.Start();
        await WaitDone(item);

        Assert.Equal(HttpFileState.Completed, item.State);
        Assert.Equal(2, asked.Count);
        Assert.Contains("flowChunkNumber=2", asked.Last());
        Assert.Contains("flowRelativePath=/我的云盘/big.bin", asked.First());
        Assert.Contains("flowTotalChunks=2", asked.First());
        // This skips past "filename=big.bin" (16 chars) and the part headers up to the blank line,
        // then cuts before the closing boundary.
        var parts = bodies.Select(b => b[(b.IndexOf("filename=big.bin", StringComparison.Ordinal) + 16)..]).Select(b => b[(b.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4)..b.LastIndexOf("\r\n--", StringComparison.Ordinal)]);
        Assert.Equal(data, Encoding.Latin1.GetBytes(string.Concat(parts)));
    }

    [Fact]
    public async Task DownloadFetchesRangesIntoARenamedFileBesideAnExistingOne()
    {
        var data = new byte[3 * 1024 * 1024 + 5000];
        Random.Shared.NextBytes(data);
        var ranges = new ConcurrentQueue<string>();
        var (listener, host) = Serve((ctx, body) =>
        {
            var range = ctx.Request.Headers["Range"]["bytes=".Length..].Split('-').Select(long.Parse).ToArray();
            ranges.Enqueue(ctx.Request.Headers["Range"]);
            // The last range asks for one byte past the end: 3 MiB + 5000 = 3,150,728 bytes, last
            // index 3,150,727. The server clamps it.
            var to = Math.Min(range[1], data.Length - 1);
            ctx.Response.StatusCode = 206;
            ctx.Response.Headers["Content-Range"] = $"bytes {range[0]}-{to}/{data.Length}";
            return data[(int)range[0]..(int)(to + 1)];
        });
        using var _l = listener;
        var target = Path.Combine(_home, "b.bin");
        // The old file must stay untouched. The download goes to b(0).bin beside it.
        File.WriteAllText(target, "old");
        var transfer = new HttpFileTransfer();
        var item = new DownloadFileInfo { Name = "b.bin", Path = target, UriPath = new Uri($"http://{host}/nextcloud/remote.php/dav/files/u1/b.bin") };
        transfer.Add(item);

        transfer.Start();
        await WaitDone(item);

        Assert.Equal(HttpFileState.Completed, item.State);
        Assert.Equal(Path.Combine(_home, "b(0).bin"), item.NewName);
        // The exact range sequence is part of the contract: a two-byte probe first, then the chunk
        // ranges.
        Assert.Equal(["bytes=0-1", "bytes=0-3145728", "bytes=3145728-3150728"], ranges);
        Assert.Equal(data, File.ReadAllBytes(item.NewName));
        Assert.Equal("old", File.ReadAllText(target));
    }

    [Fact]
    public async Task DownloadFromAServerWithoutRangesFetchesTheWholeFile()
    {
        var data = Encoding.UTF8.GetBytes("no ranges here");
        // This server ignores Range and returns the whole body. The download must still complete.
        var (listener, host) = Serve((ctx, body) => data);
        using var _l = listener;
        var transfer = new HttpFileTransfer();
        var item = new DownloadFileInfo { Name = "c.txt", Path = Path.Combine(_home, "c.txt"), UriPath = new Uri($"http://{host}/nextcloud/remote.php/dav/files/u1/c.txt") };
        transfer.Add(item);

        transfer.Start();
        await WaitDone(item);

        Assert.Equal(HttpFileState.Completed, item.State);
        // NewName is set even when no file stands in the way.
        Assert.Equal(data, File.ReadAllBytes(item.NewName));
    }

    public void Dispose()
    {
        // Streams are closed first because the folder cannot be deleted reliably while files in it
        // are open.
        _opened.ForEach(x => x.FileStream?.Dispose());
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldHome);
        Directory.Delete(_home, true);
    }
}
