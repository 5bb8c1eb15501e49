using System.Net.Http;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Models;
using ZalveLix.Models.VCodes;

namespace ZalveLix.Tests
{
    public class CouponBuyTests
    {
        public CouponBuyTests() => V.User = new UserModel { token = "tk" };

        [Fact]
        public async Task CouponsOnSaleAreListedAndOneIsOrdered()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":[{"id":41,"couponName":"VIP满50减10","couponType":1,"maxValue":50,"couponValue":"10","validatyType":"1","validDays":30}]}""")
                .RespondWith("""{"status":0,"data":{"myOrderNum":"C41","totalAmount":"5.00"}}""");
            var coupon = Assert.Single((await VLogic.QrySellCoupon()).As());
            Assert.Equal("VIP满50减10", coupon.couponName);
            Assert.Equal(30, coupon.validDays);
            var order = (await VLogic.CouponOrder(coupon.id.ToString(), OrderBuyType.CouponOrder)).As<OrderModel>("data");
            Assert.Equal("C41", order.myOrderNum);
            Assert.Equal("5.00", order.totalAmount);
            http.ShouldHaveCalled(ApiUri.QrySellCoupon).WithVerb(HttpMethod.Get).WithHeader("Authorization");
            http.ShouldHaveCalled(ApiUri.CPhoneOrderCreate).WithVerb(HttpMethod.Post).WithRequestJson(new { couponId = "41", buyType = 70, client = 3 });
        }
    }
}
