using System.Net.Http;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Tests;

public class NoticesTests
{
    public NoticesTests() => V.User = new UserModel { token = "tk" };

    [Fact]
    public async Task AdsAreFetchedByPlaceReportedByIndexAndAVideoActionPlaysInPlace()
    {
        using var http = new HttpTest();
        // Responses are used in call order: the ad list first, then the report.
        http.RespondWith("""{"status":0,"data":[{"id":31,"actionType":6,"clickUrl":"https://v.example/a.mp4"},{"id":32}]}""")
            .RespondWith("""{"status":0}""");

        var ad = await VADService.GetAdInfoByAdPlace(AdPlacement._2, 1080, 960);
        http.ShouldHaveCalled(ApiUri.GetAdInfoByAdPlace).WithQueryParams(new { adPlace = 2, width = 1080, height = 960 }).WithHeader("Authorization", "tk");

        // Index 1 reports the second ad (id 32). The call returns before the request is sent, so
        // the loop polls for up to 50 × 20 ms.
        VADService.ADDataReporting(ad, AdTrackType._1002, 1);
        for (int i = 0; i < 50 && http.CallLog.Count < 2; i++) await Task.Delay(20);
        http.ShouldHaveCalled(ApiUri.DataReporting).WithVerb(HttpMethod.Post).WithRequestJson(new { adId = 32, trackType = 1002, client = 3 });

        string played = null;
        VADService.ADOperating(ad, AdActivityStatus.state０, x => played = x);
        Assert.Equal("https://v.example/a.mp4", played);

        // A result with a non-zero status reports nothing, so the call count stays at 2.
        VADService.ADDataReporting("""{"status":1}""".Json<ApiResult>(), AdTrackType._1001);
        await Task.Delay(50);
        Assert.Equal(2, http.CallLog.Count);
    }
}
