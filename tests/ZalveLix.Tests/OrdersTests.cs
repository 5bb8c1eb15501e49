using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Tests
{
    public class OrdersTests
    {
        /// <summary>
        /// Every request sends this token as the Authorization header.
        /// </summary>
        public OrdersTests() => V.User = new UserModel { token = "tk" };

        [Fact]
        public async Task OrderHistoryRowsReadAsOrderRecordReadsThem()
        {
            using var http = new HttpTest();
            // payType arrives as a number in the phone row and as text in the disk row, and both
            // read back as strings.
            http.RespondWith("""
                {"status":0,"data":{"pages":1,"pageNum":1,"hasNextPage":false,"list":[
                  {"buyType":1,"myOrderNum":"P1","orderId":77,"renewalType":0,"cloudPhoneVO":{"payType":2,"finishPay":2,"totalAmount":"9.9","closeTime":1700000900,"systemTime":1700000000,"couponType":2,"couponValue":"8","buyVipType":"VIP"}},
                  {"buyType":4,"myOrderNum":"D1","orderId":78,"cloudDiskVO":{"payType":"星币支付","buyType":"购买","finishPay":1,"systemTime":null}}]}}
                """);
            var page = (await VLogic.QryDegreeOrder(0, 0, 1, 10)).As();
            Assert.Equal(2, page.list.Count);

            object phoneRow = page.list[0];
            // Rows are untyped, so each field is read by name.
            Assert.Equal(1, IApiResultEx.As<int>(phoneRow, "buyType"));
            Assert.Equal(77L, IApiResultEx.As<long>(phoneRow, "orderId"));
            var phone = IApiResultEx.As<OrderModel>(phoneRow, "cloudPhoneVO");
            Assert.Equal("2", phone.payType);
            Assert.Equal(2, phone.finishPay);
            Assert.Equal((1700000900L, 1700000000L), (phone.closeTime, phone.systemTime));
            Assert.Equal("8", phone.couponValue);

            var disk = IApiResultEx.As<OrderModel>((object)page.list[1], "cloudDiskVO");
            Assert.Equal("星币支付", disk.payType);
            Assert.Equal("购买", disk.buyType);
            Assert.Null(disk.systemTime);
            // A key missing from the row gives null instead of throwing.
            Assert.Null(IApiResultEx.As<OrderModel>((object)page.list[1], "cloudPhoneVO"));
        }

        [Fact]
        public async Task StarCoinBuyRecordsCarryPayWayAndCountdownTimes()
        {
            using var http = new HttpTest();
            // closeTime arrives as a string and finishPayStatus as a number, and the record
            // converts each one. The key SystemTime is capitalised here.
            http.RespondWith("""{"status":0,"data":{"list":[{"id":5,"myOrderNum":"S1","payType":"2","finishPayStatus":2,"closeTime":"1700000900","SystemTime":1700000000,"totalAmount":"￥6"}]}}""");
            var record = (await VLogic.GetStarCoinBuyList(1, 10)).list[0];
            Assert.Equal("2", record.payType);
            Assert.Equal("2", record.finishPayStatus);
            Assert.Equal((1700000900L, 1700000000L), (record.closeTime, record.SystemTime));
        }
    }
}
