using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;

namespace ZalveLix.Tests;

public class LoginWindowTests
{
    // WeixinLogin.UpdateInfo：从网络下载的头像按 Length 读、转成 FileStream 后上传
    [Fact]
    public async Task WeixinAvatarDownloadHandsAFileStreamThatIsUploaded()
    {
        var avatar = new byte[20_000];
        new Random(17).NextBytes(avatar);
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        var prefix = $"http://127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port}/";
        tcp.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        _ = Task.Run(async () =>
        {
            var ctx = await listener.GetContextAsync();
            ctx.Response.ContentLength64 = avatar.Length;
            await ctx.Response.OutputStream.WriteAsync(avatar);
            ctx.Response.Close();
        });
        using var http = new HttpTest();
        http.ForCallsTo(prefix + "*").AllowRealHttp();
        http.RespondWith("""{"success":true,"data":{"fileKey":"fk"}}""");

        await using var s = await Http.DownloadAsStreamAsync(prefix + "head/132", HttpMethod.Get);
        Assert.Equal(avatar.Length, s.Length);
        var res = await VLogic.FileCenterUpload((FileStream)s);

        Assert.Equal("fk", res.As<string>("fileKey"));
        http.ShouldHaveCalled(ApiUri.FileCenterUpload).WithVerb(HttpMethod.Post).WithContentType("multipart/form-data");
        listener.Stop();
    }
}
