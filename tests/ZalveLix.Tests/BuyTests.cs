using System.Net.Http;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Tests
{
    public class BuyTests
    {
        public BuyTests() => V.User = new UserModel { token = "tk" };

        [Fact]
        public async Task DeviceChangeNeedingPaymentCarriesTheOrder()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":2300,"msg":"需支付","data":{"paySupportType":["wxPay","aliPay"]}}""");
            // The arguments map to userCardIds, mealId, isSyncData = 1 and reasonForReplacement =
            // 2. A 2300 reply still gives readable data with the payment types.
            var result = await VLogic.SelectReplaceCloud([5, 6], 12, 1, 2);
            Assert.Equal(2300, result.status);
            Assert.Equal(["wxPay", "aliPay"], result.As().paySupportType);
            http.ShouldHaveCalled(ApiUri.SelectReplaceCloud).WithVerb(HttpMethod.Post)
                .WithRequestJson(new { userCardIds = new[] { 5, 6 }, mealId = 12, isSyncData = 1, reasonForReplacement = 2 });
        }
    }
}
