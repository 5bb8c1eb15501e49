using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using AngleSharp.Html.Parser;
using Downloader;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Tests;

public class NoticesTests
{
    public NoticesTests() => V.User = new UserModel { token = "tk" };

    [Fact]
    public async Task AnnouncementsReadNewContentAndMessagesReadRecordsAsPlainText()
    {
        using var http = new HttpTest();
        http.ForCallsTo(ApiUri.AnnouncePublish).RespondWith("""{"status":0,"data":{"list":[{"id":1,"content":"old","newContent":"<p>维护<b>通知</b></p>","aid":0}]}}""");
        http.ForCallsTo(ApiUri.NoticeMessageAll + "*").RespondWith("""{"status":0,"data":{"records":[{"id":7,"content":"<div>续费<br>成功</div>","status":1}]}}""");
        var parser = new HtmlParser();

        var announce = (await Http.GetAsync(ApiUri.AnnouncePublish, V.AuthorizationHeader)).Json<ApiResult<DataEx<NoticeInfoModel>>>().As().list;
        Assert.Equal("维护通知", parser.ParseDocument(announce[0].newContent ?? "").Body?.TextContent);

        var messages = (await Http.GetAsync($"{ApiUri.NoticeMessageAll}?pageIndex=2&pageSize=50", V.AuthorizationHeader)).Json<ApiResult<DataEx<NoticeInfoModel>>>().As().records;
        Assert.Equal("续费成功", parser.ParseDocument(messages[0].content ?? "").Body?.TextContent);
        http.ShouldHaveCalled(ApiUri.NoticeMessageAll).WithQueryParams(new { pageIndex = 2, pageSize = 50 }).WithHeader("Authorization", "tk");
    }

    [Fact]
    public async Task UpgradeIsOfferedOnlyForAServerVersionAboveTheProgramsOwn()
    {
        var own = typeof(V).Assembly.GetName().Version;
        bool Newer(ApiResult<UpgradeVersionInfoModel> r) =>
            Version.TryParse(r.As<string>("newVersion")?.Trim('v').Trim('V'), out var server) && server.CompareTo(own) > 0;

        using var http = new HttpTest();
        http.RespondWith($$$"""{"status":0,"data":{"newVersion":"V{{{own.Major}}}.{{{own.Minor}}}.{{{own.Build + 1}}}","necessary":true,"downUrl":"https://dl.example/setup.exe"}}""")
            .RespondWith($$$"""{"status":0,"data":{"newVersion":"v{{{own.Major}}}.{{{own.Minor}}}"}}""")
            .RespondWith("""{"status":0,"data":{"newVersion":"beta"}}""");

        var newer = await Http.GetAsync<ApiResult<UpgradeVersionInfoModel>>(ApiUri.GetUpgradeVerison);
        Assert.True(Newer(newer));
        Assert.True(newer.As().necessary);
        Assert.Equal("https://dl.example/setup.exe", newer.As().downUrl);
        Assert.False(Newer(await Http.GetAsync<ApiResult<UpgradeVersionInfoModel>>(ApiUri.GetUpgradeVerison)));
        Assert.False(Newer(await Http.GetAsync<ApiResult<UpgradeVersionInfoModel>>(ApiUri.GetUpgradeVerison)));
        http.ShouldHaveCalled(ApiUri.GetUpgradeVerison).WithQueryParam("os", "windows");
    }

    [Fact]
    public async Task AdsAreFetchedByPlaceReportedByIndexAndAVideoActionPlaysInPlace()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"status":0,"data":[{"id":31,"actionType":6,"clickUrl":"https://v.example/a.mp4"},{"id":32}]}""")
            .RespondWith("""{"status":0}""");

        var ad = await VADService.GetAdInfoByAdPlace(AdPlacement._2, 1080, 960);
        http.ShouldHaveCalled(ApiUri.GetAdInfoByAdPlace).WithQueryParams(new { adPlace = 2, width = 1080, height = 960 }).WithHeader("Authorization", "tk");

        VADService.ADDataReporting(ad, AdTrackType._1002, 1);
        for (int i = 0; i < 50 && http.CallLog.Count < 2; i++) await Task.Delay(20);
        http.ShouldHaveCalled(ApiUri.DataReporting).WithVerb(HttpMethod.Post).WithRequestJson(new { adId = 32, trackType = 1002, client = 3 });

        string played = null;
        VADService.ADOperating(ad, AdActivityStatus.state０, x => played = x);
        Assert.Equal("https://v.example/a.mp4", played);

        VADService.ADDataReporting("""{"status":1}""".Json<ApiResult>(), AdTrackType._1001);
        await Task.Delay(50);
        Assert.Equal(2, http.CallLog.Count);
    }

    [Fact]
    public async Task InstallerDownloadsInRangedChunksToTheSameBytes()
    {
        var body = new byte[100_003];
        new Random(5).NextBytes(body);
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port}/setup.exe";
        tcp.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add(url.Replace("setup.exe", ""));
        listener.Start();
        var ranges = 0;
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var ctx = await listener.GetContextAsync();
                var (from, to) = (0L, body.Length - 1L);
                var range = ctx.Request.Headers["Range"];
                ctx.Response.AddHeader("Accept-Ranges", "bytes");
                if (range != null)
                {
                    Interlocked.Increment(ref ranges);
                    var parts = range["bytes=".Length..].Split('-');
                    (from, to) = (long.Parse(parts[0]), long.Parse(parts[1]));
                    ctx.Response.StatusCode = 206;
                    ctx.Response.AddHeader("Content-Range", $"bytes {from}-{to}/{body.Length}");
                }
                ctx.Response.ContentLength64 = to - from + 1;
                if (ctx.Request.HttpMethod != "HEAD")
                    await ctx.Response.OutputStream.WriteAsync(body.AsMemory((int)from, (int)(to - from + 1)));
                ctx.Response.Close();
            }
        });

        Assert.Equal(body.Length, (await Http.GetRangeAsync(url, 0, 1)).Length);

        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".exe");
        var downloader = new DownloadService(new DownloadConfiguration { ChunkCount = 8, ParallelDownload = true, BufferBlockSize = 8 * 1024 });
        long last = 0;
        Exception error = null;
        downloader.DownloadProgressChanged += (s, e) => Interlocked.Exchange(ref last, Math.Max(last, e.ReceivedBytesSize));
        downloader.DownloadFileCompleted += (s, e) => error = e.Error;
        await downloader.DownloadFileTaskAsync(url, file);
        listener.Stop();

        Assert.Null(error);
        Assert.Equal(body, File.ReadAllBytes(file));
        Assert.Equal(body.Length, last);
        Assert.Equal(1 + 8, ranges);
        File.Delete(file);
    }
}
