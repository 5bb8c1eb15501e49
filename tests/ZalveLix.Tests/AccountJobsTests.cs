using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Http;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Tests;

public class AccountJobsTests
{
    /// <summary>
    /// xUnit builds a new instance per test, so every test starts with token "tk".
    /// </summary>
    public AccountJobsTests() => V.User = new UserModel { token = "tk" };

    [Fact]
    public async Task RegisterSendsTheCodeAndChannel()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"status":2001,"msg":"验证码错误"}""");
        var r = await VLogic.UserRegistEncryption("a@x.com", "rsa", "123456");
        Assert.Equal("验证码错误", r.msg);
        // The wildcards also fix the field order in the body: phone, password, code, then type
        // "pc".
        http.ShouldHaveCalled(ApiUri.UserRegistEncryption).WithVerb(HttpMethod.Post)
            .WithRequestBody("*\"phone\":\"a@x.com\"*\"password\":\"rsa\"*\"code\":\"123456\"*\"type\":\"pc\"*");
    }

    [Fact]
    public async Task QrLoginPollsUntilLoggedInOrExpired()
    {
        using var http = new HttpTest();
        // Responses are consumed in order: the parameter request, then three polls that wait,
        // succeed and expire.
        http.RespondWith("""{"status":0,"data":{"scanAddress":"zl://scan/1"}}""")
            .RespondWith("""{"status":5000,"msg":"等待扫码"}""")
            .RespondWith("""{"status":0,"data":{"token":"t2","username":"u2"}}""")
            .RespondWith("""{"status":5001,"msg":"二维码已过期"}""");
        var p = (await VLogic.GetScanTheCodeLoginParameter()).As();
        var waiting = await VLogic.GetScanTheCodeLoginResult(p);
        var done = await VLogic.GetScanTheCodeLoginResult(p);
        var expired = await VLogic.GetScanTheCodeLoginResult(p);
        Assert.Equal("zl://scan/1", p.scanAddress);
        http.ShouldHaveCalled(ApiUri.GetScanTheCodeLoginParameter + "*").WithQueryParam("uuid", V.DeviceId).WithVerb(HttpMethod.Get);
        // Every poll posts the same scanAddress taken from the parameter response.
        http.ShouldHaveCalled(ApiUri.GetScanTheCodeLoginResult).WithRequestBody("*\"scanAddress\":\"zl://scan/1\"*").Times(3);
        Assert.Equal(5000, waiting.status);
        Assert.Equal("t2", done.As().token);
        Assert.Equal(5001, expired.status);
    }

    [Fact]
    public async Task ReactivationLogsInWithTheCode()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"status":0,"data":{"token":"t3"}}""");
        var r = await VLogic.ActivationUser("a@x.com", "654321");
        Assert.Equal("t3", r.As().token);
        // The device id and client "3" are added by ActivationUser itself; the test passes only
        // phone and code.
        http.ShouldHaveCalled(ApiUri.ActivationUser).WithRequestJson(new { phone = "a@x.com", code = "654321", uuid = V.DeviceId, client = "3" });
    }

    [Fact]
    public async Task RealNameAndSecondaryPasswordAreSentWithTheToken()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"status":2001,"msg":"身份证号码错误"}""").RespondWith("""{"status":0}""");
        var realName = await VLogic.IdentityVerification("aWQ=", "bmFtZQ==");
        var secondary = await VLogic.UpdateUserSecondaryPassword("123456", "p1", "p1");
        Assert.Equal("身份证号码错误", realName.msg);
        Assert.True(secondary.IsSuccess);
        // The raw token goes in Authorization, without a scheme prefix.
        http.ShouldHaveCalled(ApiUri.IdentityVerification).WithHeader("Authorization", "tk").WithRequestJson(new { identityCode = "aWQ=", identityName = "bmFtZQ==" });
        http.ShouldHaveCalled(ApiUri.UpdateUserSecondaryPassword).WithRequestJson(new { code = "123456", password = "p1", confirmPassword = "p1" });
    }

    // WeixinLogin.UpdateInfo 按 Length 读下载的头像、转成 FileStream 后上传
    [Fact]
    public async Task WeixinAvatarDownloadIsAFileStreamOfTheWholeImage()
    {
        var avatar = new byte[20_000];
        // Fixed seed 17 keeps the 20000 test bytes the same on every run.
        new Random(17).NextBytes(avatar);
        // Port 0 lets the OS pick a free port; the listener is stopped so HttpListener can take
        // that port.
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
        await using var s = await Http.DownloadAsStreamAsync(prefix + "head/132", HttpMethod.Get);
        // The stream must hold the whole image, not a prefix.
        var file = Assert.IsType<FileStream>(s);
        Assert.Equal(avatar.Length, file.Length);
        var copy = new MemoryStream();
        await file.CopyToAsync(copy);
        Assert.Equal(avatar, copy.ToArray());
        listener.Stop();
    }
}
