using System.Net.Http;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Models;
using ZalveLix.Models.VCodes;

namespace ZalveLix.Tests
{
    public class BuyPayTests
    {
        /// <summary>
        /// Every VLogic call reads the token from the shared V.User. xUnit builds a new class
        /// instance for each test, so the constructor sets it before each one.
        /// </summary>
        public BuyPayTests() => V.User = new UserModel { token = "tk" };

        [Fact]
        public async Task PhoneOrdersForBuyBatchAndRenewalAndSoldOut()
        {
            using var http = new HttpTest();
            // HttpTest hands out its canned replies in order, one per call. The four orders below
            // must be made in this same order.
            http.RespondWith("""{"status":0,"data":{"myOrderNum":"B1"}}""")
                .RespondWith("""{"status":0,"data":{"myOrderNum":"B2"}}""")
                .RespondWith("""{"status":0,"data":{"myOrderNum":"R1"}}""")
                .RespondWith("""{"status":4406,"msg":"已售罄"}""");
            // The coupon id 8 and the source page given here are what the first request body must
            // carry.
            var buy = await VLogic.CloudPhoneOrder(12, (int)CreateType.购买套餐, "VIP", 2, "", 0, 8, 0, "", "购买按钮进入", "10", null, 0);
            Assert.Equal("B1", buy.As<OrderModel>("data").myOrderNum);
            // Only this call passes 3 as the batch purchase id. The second request body is checked
            // for it.
            var batch = await VLogic.CloudPhoneOrder(12, 1, "VIP", 50, "", 0, 0, 0L, "", "0", "10", 3);
            Assert.Equal("B2", batch.As<OrderModel>("data").myOrderNum);
            var renew = await VLogic.CloudPhoneOrder(20, 2, "VIP", 2, "a1,a2", 0, 0, 0, "5,6", "购买按钮进入", "10", 0);
            Assert.Equal("R1", renew.As<OrderModel>("data").myOrderNum);
            // A non-zero status is returned as a result rather than thrown, so IsSuccess is false
            // and 4406 comes back unchanged.
            var soldOut = await VLogic.CloudPhoneOrder(12, 1, "VIP", 1, "", 0, 0, 0, "", "0", "10");
            Assert.False(soldOut.IsSuccess);
            Assert.Equal(4406, soldOut.status);

            // All four kinds of order use the one create endpoint and differ only in their body
            // fields. CallLog indexes follow call order.
            http.ShouldHaveCalled(ApiUri.CPhoneOrderCreate).WithVerb(HttpMethod.Post).Times(4);
            Assert.Contains("\"couponId\":8", http.CallLog[0].RequestBody);
            Assert.Contains("\"sourcePage\":\"购买按钮进入\"", http.CallLog[0].RequestBody);
            Assert.Contains("\"batchPurchaseId\":3", http.CallLog[1].RequestBody);
            Assert.Contains("\"createType\":2", http.CallLog[2].RequestBody);
            Assert.Contains("\"diskNames\":\"a1,a2\"", http.CallLog[2].RequestBody);
            Assert.Contains("\"userCardIds\":\"5,6\"", http.CallLog[2].RequestBody);
        }

        [Fact]
        public async Task RenewalMealsAreAskedWithBuyType2()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":{"list":[{"id":20,"actualPrice":9.9}]}}""");
            Assert.True((await VLogic.MealInfoRewrite("VIP", 2, "10", "ORDINARY")).IsSuccess);
            http.ShouldHaveCalled(ApiUri.MealInfoRewrite + "?cloudSetMealType=VIP&buyType=2&androidVersion=10&mealType=ORDINARY").WithVerb(HttpMethod.Get);
        }

        [Fact]
        public async Task StarCoinDiskVasAndCouponOrdersSendTheirBuyTypes()
        {
            using var http = new HttpTest();
            // There is one reply per call. Only the star coin order reads its data.
            http.RespondWith("""{"status":0,"data":{"myOrderNum":"S1"}}""").RespondWith("{\"status\":0}").RespondWith("{\"status\":0}").RespondWith("{\"status\":0}");
            Assert.Equal("S1", (await VLogic.StarCoinsPayOrder(5, 9)).As().myOrderNum);
            await VLogic.CloudDiskOrder(3, 4, 0);
            await VLogic.AddedVulaeServiceOrder(7, "sn1", "a1,a2", 2, OrderBuyType.AddedValueService);
            await VLogic.CouponOrder("11", OrderBuyType.CouponOrder);
            // WithRequestJson matches the whole body, so any field added to these orders breaks
            // the match. client = 3 is expected on every order body, whichever method builds it.
            http.ShouldHaveCalled(ApiUri.CPhoneOrderCreate).WithRequestJson(new { mealId = 5, couponId = 9, buyType = 2, client = 3 });
            http.ShouldHaveCalled(ApiUri.CPhoneOrderCreate).WithRequestJson(new { mealId = 3, buyType = 4, couponId = 0, client = 3 });
            http.ShouldHaveCalled(ApiUri.CPhoneOrderCreate).WithRequestJson(new { mealId = 7, sn = "sn1", diskNames = "a1,a2", count = 2, buyType = 60, client = 3 });
            http.ShouldHaveCalled(ApiUri.CPhoneOrderCreate).WithRequestJson(new { couponId = "11", buyType = 70, client = 3 });
        }

        [Fact]
        public async Task StarCoinPaymentRefusedThenResultWithGiftCoupon()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":2001,"msg":"星币不足"}""")
                .RespondWith("""{"status":0,"data":{"payResult":1,"payType":4,"price":"60","buyType":2,"userCouponInfo":{"id":31}}}""");
            // A refused payment comes back as status 2001 with the server's msg, not as an
            // exception.
            var pay = await VLogic.PayStarCoin("N1");
            Assert.Equal(2001, pay.status);
            Assert.Equal("星币不足", pay.msg);
            var result = (await VLogic.GetOrderResult("N1")).As();
            Assert.Equal(1, result.payResult);
            Assert.Equal(2, result.buyType);
            Assert.Equal(31, result.userCouponInfo.id);
            http.ShouldHaveCalled(ApiUri.CPhoneStarcoin).WithRequestJson(new { myOrderNum = "N1" });
            // This call sends the bare token as Authorization, while the disk calls send "Bearer
            // tk".
            http.ShouldHaveCalled(ApiUri.CPhoneGetPayResult + "?myOrderNum=N1").WithVerb(HttpMethod.Get).WithHeader("Authorization", "tk");
        }

        [Fact]
        public async Task OfflineRecordsAreListedByPage()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":{"pages":2,"total":51,"list":[{"id":1,"diskName":"a1","useTime":"2小时"}]}}""");
            var rs = await VLogic.GetUserCardOfflineRecordClient("", 1, 50);
            var data = rs.As<DataEx<CloudPhoneOfflineRecordModel>>("data");
            Assert.Equal(2, data.pages);
            Assert.Equal(51, data.total);
            Assert.Equal("2小时", data.list[0].useTime);
        }

        [Fact]
        public async Task DeviceChangeCancelReportsTheFailedPhones()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":{"fail":[6]}}""");
            var result = await VLogic.CancelDataMigrateByClient(5, true);
            Assert.Equal([6L], result.data.As<List<long>>("fail"));
            // The bool true goes out as isBatch = 1 in the body.
            http.ShouldHaveCalled(ApiUri.CancelDataMigrateByClient).WithRequestJson(new { userCardId = 5, isBatch = 1 });
        }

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
            // WithHeader with no value only checks that the header is present.
            http.ShouldHaveCalled(ApiUri.QrySellCoupon).WithVerb(HttpMethod.Get).WithHeader("Authorization");
            http.ShouldHaveCalled(ApiUri.CPhoneOrderCreate).WithVerb(HttpMethod.Post).WithRequestJson(new { couponId = "41", buyType = 70, client = 3 });
        }
    }
}
