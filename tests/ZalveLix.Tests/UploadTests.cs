using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using ZalveLix.Foundation;

namespace ZalveLix.Tests;

/// <summary>
/// xUnit builds a new instance for each test, so each test gets its own listener, temp file and
/// manager, all torn down in Dispose.
/// </summary>
public class UploadTests : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly string _url;
    private readonly string _file = Path.GetTempFileName();
    private readonly VUploadManager _manager = new();
    private Func<HttpListenerContext, byte[], Task<string>> _handler;

    public UploadTests()
    {
        // Port 0 lets the OS pick a free port. The probe is stopped so that HttpListener can bind
        // it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        _url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _listener.Prefixes.Add(_url);
        _listener.Start();
        _ = Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            var ctx = await _listener.GetContextAsync();
            // Each request runs on its own task, so a handler held on a gate does not block the
            // next request.
            _ = Task.Run(async () =>
            {
                try
                {
                    using var body = new MemoryStream();
                    await ctx.Request.InputStream.CopyToAsync(body);
                    var reply = Encoding.UTF8.GetBytes(await _handler(ctx, body.ToArray()));
                    ctx.Response.Close(reply, true);
                }
                catch (Exception)
                {
                }
            });
        }
    }

    private byte[] WriteFile(int size)
    {
        var data = new byte[size];
        Random.Shared.NextBytes(data);
        File.WriteAllBytes(_file, data);
        return data;
    }

    private static async Task WaitFor(UploadTask task, params UploadStatus[] states)
    {
        // Polls for up to 300 × 50 ms = 15 s, then fails unless one of the listed states was
        // reached.
        for (var i = 0; i < 300 && !states.Contains(task.Status); i++)
        {
            await Task.Delay(50);
        }
        Assert.Contains(task.Status, states);
    }

    private static Dictionary<string, byte[]> FormParts(byte[] body, string contentType)
    {
        // Parts are delimited by "--" plus the boundary parameter, with its quotes stripped.
        var boundary = "--" + contentType.Split("boundary=")[1].Trim('"');
        var parts = new Dictionary<string, byte[]>();
        // Latin-1 maps each byte to one char and back, so binary file data survives the string
        // split. Skip(1) drops the preamble.
        foreach (var part in Encoding.Latin1.GetString(body).Split(boundary).Skip(1))
        {
            var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (split < 0) continue;
            var name = Regex.Match(part[..split], "name=\"?([^\";\r]+)").Groups[1].Value;
            // split + 4 skips the blank line after the part headers, and ^2 drops the CRLF before
            // the next boundary.
            parts[name] = Encoding.Latin1.GetBytes(part[(split + 4)..^2]);
        }
        return parts;
    }

    private static string Text(Dictionary<string, byte[]> parts, string name) => Encoding.UTF8.GetString(parts[name]);

    private static void Store(byte[] received, string contentRange, byte[] body)
    {
        // Chunks are placed by their start offset, so the order they arrive in does not matter.
        var from = long.Parse(Regex.Match(contentRange, @"bytes (\d+)-").Groups[1].Value);
        Array.Copy(body, 0, received, from, body.Length);
    }

    [Fact]
    public async Task StandardModeSendsTheFileInContentRangeChunks()
    {
        // 2 MiB + 1000 = 2098152 bytes, sent as two 1 MiB chunks and a 1000-byte tail. The ranges
        // below are inclusive.
        var data = WriteFile(2 * 1024 * 1024 + 1000);
        var received = new byte[data.Length];
        var ranges = new ConcurrentQueue<string>();
        _handler = (ctx, body) =>
        {
            ranges.Enqueue(ctx.Request.Headers["Content-Range"]);
            Store(received, ctx.Request.Headers["Content-Range"], body);
            return Task.FromResult("");
        };

        var task = _manager.AddUploadTask(_file, _url + "upload", new() { ["token"] = "t1" });
        await WaitFor(task, UploadStatus.Completed, UploadStatus.Failed);

        Assert.Equal(UploadStatus.Completed, task.Status);
        Assert.Equal(["bytes 0-1048575/2098152", "bytes 1048576-2097151/2098152", "bytes 2097152-2098151/2098152"], ranges);
        Assert.Equal(data, received);
    }

    [Fact]
    public async Task FileCenterModeChainsBlocksWithTheServersKeys()
    {
        var data = WriteFile(6 * 1024 * 1024 + 100);
        var forms = new ConcurrentQueue<Dictionary<string, byte[]>>();
        string md5Header = null;
        _handler = (ctx, body) =>
        {
            var form = FormParts(body, ctx.Request.ContentType);
            forms.Enqueue(form);
            md5Header = ctx.Request.Headers["md5"];
            // Only the first block gets fileKey and uploadId back, and later blocks must echo
            // them.
            return Task.FromResult(Text(form, "currentBlock") == "1"
                ? """{"status":0,"success":true,"data":{"fileKey":"fk-1","uploadId":"up-9"}}"""
                : """{"status":0,"success":true,"data":{"fileId":"42"}}""");
        };

        var task = _manager.AddFileCenterUploadTask(_file, _url + "filecenter", new FileCenterUploadOptions { Md5 = "abc", IsApk = true });
        await WaitFor(task, UploadStatus.Completed, UploadStatus.Failed);

        Assert.Equal(UploadStatus.Completed, task.Status);
        Assert.Equal("abc", md5Header);
        var blocks = forms.ToArray();
        Assert.Equal(2, blocks.Length);
        // The first block goes out with an empty fileKey and uploadId "0". Blocks are counted from
        // 1.
        Assert.Equal(["", "0", "1", "2"], new[] { Text(blocks[0], "fileKey"), Text(blocks[0], "uploadId"), Text(blocks[0], "currentBlock"), Text(blocks[0], "totalBlock") });
        // The type apkAnalysis comes from IsApk = true.
        Assert.Equal(["fk-1", "up-9", "2", "apkAnalysis"], new[] { Text(blocks[1], "fileKey"), Text(blocks[1], "uploadId"), Text(blocks[1], "currentBlock"), Text(blocks[1], "type") });
        Assert.Equal(data, blocks[0]["file"].Concat(blocks[1]["file"]).ToArray());
    }

    [Fact]
    public async Task FileCenterRefusalFailsTheTask()
    {
        WriteFile(1000);
        // A refusal is success false with a msg, and that msg must reach both ErrorMessage and
        // OnError.
        _handler = (ctx, body) => Task.FromResult("""{"status":500,"success":false,"msg":"文件校验失败"}""");
        UploadErrorEventArgs error = null;

        var task = _manager.AddFileCenterUploadTask(_file, _url + "filecenter", new FileCenterUploadOptions { Md5 = "abc" });
        task.OnError = e => error = e;
        await WaitFor(task, UploadStatus.Completed, UploadStatus.Failed);

        Assert.Equal(UploadStatus.Failed, task.Status);
        Assert.Contains("文件校验失败", task.ErrorMessage);
        Assert.Equal(task.Id, error?.TaskId);
    }

    [Fact]
    public async Task PauseHoldsTheUploadAndResumeSendsTheWholeFile()
    {
        var data = WriteFile(3 * 1024 * 1024);
        var received = new byte[data.Length];
        // secondChunk fires when the second chunk reaches the server, and gate holds back its
        // reply so the pause lands mid-upload.
        var secondChunk = new TaskCompletionSource();
        var gate = new TaskCompletionSource();
        _handler = async (ctx, body) =>
        {
            var range = ctx.Request.Headers["Content-Range"];
            if (range.StartsWith("bytes 1048576-"))
            {
                secondChunk.TrySetResult();
                await gate.Task;
            }
            Store(received, range, body);
            return "";
        };

        var task = _manager.AddUploadTask(_file, _url + "upload");
        await secondChunk.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.True(_manager.PauseUpload(task.Id), task.Status + " " + task.ErrorMessage);
        await Task.Delay(300);
        Assert.Equal(UploadStatus.Paused, task.Status);

        // The gate opens before the resume so the held request can finish. The file must still
        // arrive whole.
        gate.SetResult();
        Assert.True(_manager.ResumeUpload(task.Id));
        await WaitFor(task, UploadStatus.Completed, UploadStatus.Failed);

        Assert.Equal(UploadStatus.Completed, task.Status);
        Assert.Equal(data, received);
    }

    /// <summary>
    /// The manager is disposed before the listener is closed and before the file it sends is
    /// deleted.
    /// </summary>
    public void Dispose()
    {
        _manager.Dispose();
        _listener.Close();
        File.Delete(_file);
    }
}
