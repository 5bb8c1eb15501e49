using System.IO;
using System.Net.Http;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Tests
{
    public class BusinessTests
    {
        public BusinessTests() => V.User = new UserModel { token = "tk" };

        [Fact]
        public void ApiResultReadsStatusAndDataByPath()
        {
            var ok = """{"status":0,"msg":"ok","data":[{"waitTime":3,"imgUrls":["a.png"]},{"waitTime":5}]}""".Json<ApiResult>();
            Assert.True(ok.IsSuccess);
            Assert.True(ok.success);
            Assert.Equal(3, ok.As<int>("[0].waitTime"));
            Assert.Equal("a.png", ok.As<string>("[0].imgUrls.[0]"));
            Assert.Equal(2, ok.As<int>("?count"));
            Assert.Null(ok.As<string>("[7].waitTime"));

            var pending = """{"status":5002,"msg":"支付中","data":{"payResult":1}}""".Json<ApiResult<PayResultModel>>();
            Assert.False(pending.IsSuccess);
            Assert.Equal(5002, pending.status);
            Assert.Equal(1, pending.As().payResult);
            Assert.True(pending.State("失败", "支付"));

            var file = """{"success":false,"data":{"fileKey":"k","id":12}}""".Json<ApiResult>();
            Assert.False(file.success);
            Assert.Equal("12", file.As<string>("id"));
            Assert.Equal("k", file.As<string>("fileKey"));
        }

        [Fact]
        public async Task QueryCallCarriesTokenAndReturnsStatusUnchanged()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":5002,"msg":"等待支付"}""");
            var result = await VLogic.GetOrderResult("NO 1");
            Assert.Equal(5002, result.status);
            http.ShouldHaveCalled(ApiUri.CPhoneGetPayResult + "?myOrderNum=NO%201").WithVerb(HttpMethod.Get).WithHeader("Authorization", "tk");
        }

        [Fact]
        public async Task JsonBodyCallSendsFieldsAndReadsModel()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":{"sessionId":"s1","links":["ws://a"]}}""");
            var result = await VLogic.MultiControlStart([1, 2], 2);
            Assert.Equal("s1", result.As().sessionId);
            http.ShouldHaveCalled(ApiUri.MultiControlStart).WithVerb(HttpMethod.Post).WithRequestJson(new { userCardIds = new[] { 1, 2 }, masterUserCardId = 2 });
        }

        [Fact]
        public async Task FormUploadAndRangedDownload()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"success":true,"data":{"fileKey":"fk"}}""");
            var path = Path.GetTempFileName();
            await File.WriteAllTextAsync(path, "apk");
            await using (var fs = File.OpenRead(path))
                Assert.Equal("fk", (await VLogic.FileCenterUpload(fs)).As<string>("fileKey"));
            http.ShouldHaveCalled(ApiUri.FileCenterUpload).WithContentType("multipart/form-data");

            http.RespondWith("abc", 206, new { Content_Range = "bytes 0-2/10" });
            var range = await Http.DownloadStreamRangeAsync("https://files.test/f.bin", 0, 2);
            Assert.Equal(10, range.Value.Item2.Length);
            http.ShouldHaveCalled("https://files.test/f.bin").WithHeader("Range", "bytes=0-2");

            http.RespondWith("", 401);
            await Assert.ThrowsAsync<LogoutException>(() => Http.GetAsync("https://files.test/x"));
        }

        [Fact]
        public async Task PagedListsSendPageAndReadPageData()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":{"list":[{"id":7,"content":"签到"}],"pages":3,"total":21}}""");
            var page = await VLogic.GetStarCoinGetList(2, 100);
            Assert.Equal(3, page.pages);
            Assert.Equal(7, page.list[0].id);
            http.ShouldHaveCalled(ApiUri.StarcoinRecordGet_1).WithQueryParam("pageNum", 2).WithQueryParam("pageSize", 100);

            http.RespondWith("not json");
            Assert.NotNull(await VLogic.GetStarCoinUseList(1, 100));
        }

        [Fact]
        public void CloudPhoneExpiryAndBillingRules()
        {
            var phone = new CloudPhoneModel { validTime = 2 * 1440, userCardType = 1, factory = "PaaS-01" };
            Assert.False(phone.ExpiredLessThan1Day);
            Assert.True(phone.ExpiredLessThan3Day);
            Assert.True(phone.ExpiredLessThan7Day);
            Assert.Equal("剩2天", phone.exceptTimeStr2);
            Assert.True(phone.IsTimePhone);
            Assert.True(phone.IsPaaS);

            var expired = new CloudPhoneModel { validTime = 5000, overdue = true, userCardType = 2 };
            Assert.True(expired.ExpiredLessThan1Day);
            Assert.Equal("已过期", expired.exceptTimeStr2);
            Assert.False(expired.IsTimePhone);
            Assert.False(expired.IsPaaS);
        }
    }
}
