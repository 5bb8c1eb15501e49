using System.Net.Http;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Tests
{
    public class CouponsTests
    {
        public CouponsTests() => V.User = new UserModel { token = "tk" };

        [Fact]
        public async Task OneActivationCodeIsCheckedThenRenewsAChosenPhone()
        {
            using var http = new HttpTest();
            // The check reply has a top-level status of 2009 and a separate status of 1 inside
            // data. Both are asserted, so they must not be confused.
            http.RespondWith("""{"status":2009,"data":{"status":1,"codeType":1,"codeValue":30,"timeUnit":"day","mealTypeName":"星动"}}""")
                .RespondWith("""{"status":0,"data":[{"id":7,"diskName":"P7"}]}""")
                .RespondWith("""{"status":0,"data":{"codeType":1,"resultData":"ok"}}""");

            var check = await VLogic.ActivationCodeUse("ABCD1234");
            Assert.Equal(2009, check.status);
            // codeValue is a nullable int, so the expected tuple casts 30 to int?.
            Assert.Equal((1, 1, (int?)30, "day"), (check.As().status, check.As().codeType, check.As().codeValue, check.As().timeUnit));
            var phones = (await VLogic.GetActivationCodeUserCardIdList("ABCD1234")).As();
            // id 7 from the second reply becomes userCardId. The body expects 7L, so it is sent as
            // a long.
            var done = (await VLogic.ActivationCodeExchange("ABCD1234", phones[0].id, 2)).As();
            Assert.Equal(1, done.codeType);
            Assert.NotNull(done.resultData);

            // The check and the exchange share one endpoint: the check is a GET with the code in
            // the query, the exchange a POST with a JSON body.
            http.ShouldHaveCalled(ApiUri.ExchangeActivationCode + "?code=ABCD1234").WithVerb(HttpMethod.Get);
            http.ShouldHaveCalled(ApiUri.GetActivationCodeUserCardIdList + "?code=ABCD1234");
            http.ShouldHaveCalled(ApiUri.ExchangeActivationCode).WithVerb(HttpMethod.Post).WithRequestJson(new { code = "ABCD1234", userCardId = 7L, buyType = 2 });
        }

        [Fact]
        public async Task BatchActivationGivesTheDailyLimitAndFailedCodesPerLine()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":5}""")
                .RespondWith("""{"status":2400,"msg":"部分失败","data":{"BBBB":"激活码已使用"}}""");

            // The daily limit comes back as the bare integer from data, not as a wrapped result.
            Assert.Equal(5, await VLogic.QueryUpperLimitFrequency());
            var result = await VLogic.BatchExchangeActivationCode(2, ["AAAA", "BBBB"], [3, 4]);
            Assert.Equal(2400, result.status);
            // A 2400 reply lists the failed codes, keyed by code, each with its reason.
            Assert.Equal("激活码已使用", result.As<Dictionary<string, string>>("data")["BBBB"]);
            http.ShouldHaveCalled(ApiUri.BatchExchangeActivationCode).WithVerb(HttpMethod.Post)
                .WithRequestJson(new { type = 2, codes = new[] { "AAAA", "BBBB" }, userCardIds = new[] { 3, 4 } });
        }

        [Fact]
        public async Task ValueAddedServiceRecordsPageAndDelete()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":{"pages":3,"list":[{"id":41,"diskName":"P1","serviceName":"ROOT","ctime":"2024-05-01"}]}}""")
                .RespondWith("""{"status":0,"msg":"ok"}""");

            // The null third argument adds nothing to the query, so the URL holds only pageNum and
            // pageSize.
            var page = (await VLogic.AppAddedServicePage(2, 50, null)).As();
            Assert.Equal((3, 41L), (page.pages, page.list[0].id));
            Assert.True((await VLogic.AppDelAddedService([41])).IsSuccess);

            http.ShouldHaveCalled(ApiUri.AppAddedServicePage + "?pageNum=2&pageSize=50");
            // The DELETE carries the id array as its raw body, not in the query.
            http.ShouldHaveCalled(ApiUri.AppDelAddedService).WithVerb(HttpMethod.Delete).WithRequestBody("[41]");
        }

        [Fact]
        public async Task AuthorisationIsGivenListedDetailedAndRevoked()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"msg":"授权成功"}""")
                .RespondWith("""{"status":0,"data":[{"id":15,"phoneName":"P1","authType":1,"userName":"13800000000"}]}""")
                .RespondWith("""{"status":0,"data":{"subUser":"13800000000","authority":1,"authStatus":0,"validTime":2000}}""")
                .RespondWith("""{"status":0,"msg":"已取消"}""");

            // "rsa" stands in for an already encrypted password and is sent as given.
            Assert.True((await VLogic.SetPhoneAuthUserPhone("13800000000", "rsa", 7, 3)).IsSuccess);
            var record = (await VLogic.GetAuthRecords("P", "1")).As()[0];
            Assert.Equal((15L, 1), (record.id, record.authType));
            var details = await VLogic.GetAuthRecordDetails(record.id);
            Assert.Equal(("13800000000", 2000), (details.subUser, details.validTime));
            Assert.Equal("已取消", (await VLogic.RevokeAuth(record.id)).msg);

            http.ShouldHaveCalled(ApiUri.SetPhoneAuthUserPhone).WithVerb(HttpMethod.Post)
                .WithRequestJson(new { subUser = "13800000000", password = "rsa", userCardId = 7L, days = 3 });
            http.ShouldHaveCalled(ApiUri.CPhoneGetAuthRecordList + "?search=P&authType=1");
            http.ShouldHaveCalled(ApiUri.CPhoneGetAuthRecordDetails + "?id=15");
            // Revoking puts the id in the path with DELETE, while details take it as ?id=.
            http.ShouldHaveCalled(ApiUri.CPhoneGetAuth + "/15").WithVerb(HttpMethod.Delete);
        }
    }
}
