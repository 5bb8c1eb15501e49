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
        public async Task FileCenterUploadSendsAFormAndA401LogsOut()
        {
            using var http = new HttpTest();
            // The first upload gets the fileKey, the second a 401.
            http.RespondWith("""{"success":true,"data":{"fileKey":"fk"}}""").RespondWith("", 401);
            var path = Path.GetTempFileName();
            await File.WriteAllTextAsync(path, "apk");
            await using (var fs = File.OpenRead(path))
                Assert.Equal("fk", (await VLogic.FileCenterUpload(fs)).As<string>("fileKey"));
            http.ShouldHaveCalled(ApiUri.FileCenterUpload).WithContentType("multipart/form-data");

            // A new stream, since the first was disposed after its upload.
            await using var again = File.OpenRead(path);
            await Assert.ThrowsAsync<LogoutException>(() => VLogic.FileCenterUpload(again));
        }

        [Fact]
        public async Task PagedListsSendPageAndReadPageData()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":{"list":[{"id":7,"content":"签到"}],"pages":3,"total":21}}""");
            var page = await VLogic.GetStarCoinGetList(2, 100);
            Assert.Equal(3, page.pages);
            Assert.Equal(7, page.list[0].id);
            // Page number and size travel as query parameters, here 2 and 100.
            http.ShouldHaveCalled(ApiUri.StarcoinRecordGet_1).WithQueryParam("pageNum", 2).WithQueryParam("pageSize", 100);

            // A body that is not JSON still yields a non-null page.
            http.RespondWith("not json");
            Assert.NotNull(await VLogic.GetStarCoinUseList(1, 100));
        }

        [Fact]
        public void CloudPhoneExpiryAndBillingRules()
        {
            // 2 × 1440 = 2880 reads as 2 days left: inside the 3 and 7 day limits, outside the 1
            // day one.
            var phone = new CloudPhoneModel { validTime = 2 * 1440, userCardType = 1, factory = "PaaS-01" };
            Assert.False(phone.ExpiredLessThan1Day);
            Assert.True(phone.ExpiredLessThan3Day);
            Assert.True(phone.ExpiredLessThan7Day);
            Assert.Equal("剩2天", phone.exceptTimeStr2);
            Assert.True(phone.IsTimePhone);
            Assert.True(phone.IsPaaS);

            // overdue wins over validTime 5000: the phone counts as under a day and reads 已过期.
            var expired = new CloudPhoneModel { validTime = 5000, overdue = true, userCardType = 2 };
            Assert.True(expired.ExpiredLessThan1Day);
            Assert.Equal("已过期", expired.exceptTimeStr2);
            Assert.False(expired.IsTimePhone);
            Assert.False(expired.IsPaaS);
        }
    }
}
