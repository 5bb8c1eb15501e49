using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Models;
using ZalveLix.ViewModels;

namespace ZalveLix.Tests;

public class LoginTests
{
    // LoginViewModel.Login: the login data posted to UserLogin, signed by registerSign, and the answers it acts on
    [Fact]
    public async Task PasswordLoginIsSignedAndEachAnswerKeepsItsStatus()
    {
        using var http = new HttpTest();
        http.RespondWith("""{"status":0,"msg":"ok","data":{"token":"t1","username":"u1"}}""")
            .RespondWith("""{"status":5010,"msg":"新设备登录"}""")
            .RespondWith("""{"status":2001,"msg":"密码错误"}""");
        var data = new LoginData { phone = "a@x.com", password = "rsa", uuid = "mac", client = "3", newDeviceCheckType = "code", registerTime = "2026-12-10 10:00:00" };
        var sign = V.Sha256("REGISTER_SIGN_SALT:" + data.registerTime, "x2");
        async Task<ApiResult<UserModel>> Login() => (await Http.PostAsync(ApiUri.UserLogin, data.Json(), new Dictionary<string, string> { { "registerSign", sign } })).Json<ApiResult<UserModel>>();

        var success = await Login();
        var newDevice = await Login();
        var refused = await Login();

        Assert.Equal(Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes("REGISTER_SIGN_SALT:2026-12-10 10:00:00"))), sign);
        http.ShouldHaveCalled(ApiUri.UserLogin).WithVerb(HttpMethod.Post).WithHeader("registerSign", sign)
            .WithRequestBody("*\"phone\":\"a@x.com\"*\"password\":\"rsa\"*\"registerTime\":\"2026-12-10 10:00:00\"*").Times(3);
        Assert.True(success.IsSuccess);
        Assert.Equal("t1", success.As().token);
        Assert.Equal(5010, newDevice.status);
        Assert.False(refused.IsSuccess);
        Assert.Equal("密码错误", refused.msg);
    }
}
