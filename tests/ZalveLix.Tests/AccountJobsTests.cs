using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Tests;

public class AccountJobsTests
{
    public AccountJobsTests() => V.User = new UserModel { token = "tk", phoneNumber = "a@x.com" };

    // LoginViewModel.Login("5")
    [Fact]
    public async Task RegisterSendsTheCodeAndChannel()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"status":2001,"msg":"验证码错误"}""");
        var r = await VLogic.UserRegistEncryption("a@x.com", "rsa", "123456");
        Assert.Equal("验证码错误", r.msg);
        http.ShouldHaveCalled(ApiUri.UserRegistEncryption).WithVerb(HttpMethod.Post)
            .WithRequestBody("*\"phone\":\"a@x.com\"*\"password\":\"rsa\"*\"code\":\"123456\"*\"type\":\"pc\"*");
    }

    // LoginViewModel.Login("6"): the code is checked first, then the new password is put
    [Fact]
    public async Task PasswordBackChecksTheCodeThenPutsTheNewPassword()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"status":0}""").RespondWith("""{"status":2101,"msg":"账号已注销"}""");
        var check = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheckCode, new { phone = "a@x.com", type = "passwd_back", code = "123456" }.Json());
        var back = (await Http.PutAsync(ApiUri.UserPasswordBackEncryption, new { phone = "a@x.com", password = "rsa", code = "123456" }.Json())).Json<ApiResult>();
        Assert.True(check.IsSuccess);
        Assert.Equal(2101, back.status);
        http.ShouldHaveCalled(ApiUri.UserPasswordBackEncryption).WithVerb(HttpMethod.Put).WithRequestBody("*\"password\":\"rsa\"*");
    }

    // LoginViewModel.LoadQrCode/LoopVerifyLogin: 0 logs in, 5001 is expired, anything else keeps polling
    [Fact]
    public async Task QrLoginPollsUntilLoggedInOrExpired()
    {
        using var http = new HttpTest();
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
        http.ShouldHaveCalled(ApiUri.GetScanTheCodeLoginResult).WithRequestBody("*\"scanAddress\":\"zl://scan/1\"*").Times(3);
        Assert.Equal(5000, waiting.status);
        Assert.Equal("t2", done.As().token);
        Assert.Equal(5001, expired.status);
    }

    // LoginViewModel.Login("7")
    [Fact]
    public async Task ReactivationLogsInWithTheCode()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"status":0,"data":{"token":"t3"}}""");
        var r = await VLogic.ActivationUser("a@x.com", "654321");
        Assert.Equal("t3", r.As().token);
        http.ShouldHaveCalled(ApiUri.ActivationUser).WithRequestJson(new { phone = "a@x.com", code = "654321", uuid = V.DeviceId, client = "3" });
    }

    // ResetPasswordPage.btnOk_Click: the old password is checked before the change
    [Fact]
    public async Task ChangePasswordChecksTheOldOneThenPutsBoth()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"status":0}""").RespondWith("""{"status":0,"msg":"修改成功"}""");
        var check = await Http.PostAsync<ApiResult>(ApiUri.CheckUpdatePsw, new cz<string>("old").ToJson(), V.AuthorizationHeader);
        var change = (await Http.PutAsync(ApiUri.UserPasswordNew, new cw<string, string>("old", "new").ToJson(), V.AuthorizationHeader)).Json<ApiResult>();
        Assert.True(check.IsSuccess && change.IsSuccess);
        http.ShouldHaveCalled(ApiUri.CheckUpdatePsw).WithHeader("Authorization", "tk").WithRequestJson(new { password = "old" });
        http.ShouldHaveCalled(ApiUri.UserPasswordNew).WithVerb(HttpMethod.Put).WithRequestJson(new { oldPassword = "old", newPassword = "new" });
    }

    // UnUserPhone: the "logout_user" code is checked, then the cancellation is applied for
    [Fact]
    public async Task CancellationChecksTheCodeThenApplies()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"status":0}""").RespondWith("""{"status":0}""");
        var check = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheck2, new dd<string, string, string>("logout_user", V.User.phoneNumber, "111222").ToJson(), V.AuthorizationHeader);
        var apply = (await Http.GetAsync(ApiUri.ApplyLogoutUser, V.AuthorizationHeader))?.Json<ApiResult>();
        Assert.True(check.IsSuccess && apply.IsSuccess);
        http.ShouldHaveCalled(ApiUri.VCodePhoneCheck2).WithRequestJson(new { type = "logout_user", phone = "a@x.com", code = "111222" });
        http.ShouldHaveCalled(ApiUri.ApplyLogoutUser).WithVerb(HttpMethod.Get).WithHeader("Authorization", "tk");
    }

    // RealNameViewModel.Verify and UserSecondaryPasswordViewModel.Ok
    [Fact]
    public async Task RealNameAndSecondaryPasswordAreSentWithTheToken()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"status":2001,"msg":"身份证号码错误"}""").RespondWith("""{"status":0}""");
        var realName = await VLogic.IdentityVerification("aWQ=", "bmFtZQ==");
        var secondary = await VLogic.UpdateUserSecondaryPassword("123456", "p1", "p1");
        Assert.Equal("身份证号码错误", realName.msg);
        Assert.True(secondary.IsSuccess);
        http.ShouldHaveCalled(ApiUri.IdentityVerification).WithHeader("Authorization", "tk").WithRequestJson(new { identityCode = "aWQ=", identityName = "bmFtZQ==" });
        http.ShouldHaveCalled(ApiUri.UpdateUserSecondaryPassword).WithRequestJson(new { code = "123456", password = "p1", confirmPassword = "p1" });
    }

    // V.GetRsaPassword: PKCS#1 with the server's public key; no key gives no password
    [Fact]
    public async Task RsaPasswordOpensWithTheMatchingPrivateKey()
    {
        using var rsa = RSA.Create(2048);
        using var http = new HttpTest();
        http.RespondWith($$"""{"status":0,"data":"{{Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo())}}"}""").RespondWith("""{"status":500}""");
        var cipher = await V.GetRsaPassword("abc12345");
        Assert.Equal("abc12345", Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(cipher), RSAEncryptionPadding.Pkcs1)));
        Assert.Null(await V.GetRsaPassword("abc12345"));
        http.ShouldHaveCalled(ApiUri.RSAPublic).WithVerb(HttpMethod.Get);
    }
}
