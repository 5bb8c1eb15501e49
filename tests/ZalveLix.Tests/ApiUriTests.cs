using Xunit;

namespace ZalveLix.Tests
{
    public class ApiUriTests
    {
        [Fact]
        public void ServerPartsComeFromTheApiServer()
        {
            Assert.Equal("api.hostsvc.example", ApiUri.IPServer);
            Assert.Equal("api.hostsvc.example", ApiUri.WSServer);
            Assert.Equal(ApiUri.ApiServer + "document/newFile/download", ApiUri.FileCenterDirectDownload);
            Assert.Equal(ApiUri.ApiServer + "api/pay/v1/order/create", ApiUri.CPhoneOrderCreate);
        }
    }
}
