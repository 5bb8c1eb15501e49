using System.Net.Http;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Tests
{
    public class WallTests
    {
        /// <summary>
        /// Requests send this raw token as the Authorization header, with no scheme.
        /// </summary>
        public WallTests() => V.User = new UserModel { token = "tk" };

        [Fact]
        public async Task WallLoadsPhonesGroupsAndStatusCounts()
        {
            using var http = new HttpTest();
            // Three responses are used in call order: the phone list, the groups, then the status
            // counts.
            http.RespondWith("""{"status":0,"data":{"diskInfo":[{"id":5,"userCardId":5,"diskName":"p2","groupId":3,"exceptTime":"2030-01-01 00:00:00"}]}}""");
            http.RespondWith("""{"status":0,"data":[{"id":3,"groupName":"工作"}]}""");
            http.RespondWith("""{"status":0,"data":{"dueNumber":2,"maintenanceNumber":1,"faultNumber":0}}""");

            var phone = (await VLogic.GetCloudPhoneListAll()).As().diskInfo.Single();
            // id reads as a long and groupId as an int.
            Assert.Equal((5L, "p2", 3), (phone.id, phone.diskName, phone.groupId));
            var group = (await VLogic.GetMultiWindowMonitorGroupList()).As<List<PhoneGroupModel>>("data").Single();
            Assert.Equal((3, "工作"), (group.id, group.groupName));
            // The counts are read by field name straight from the result.
            var counts = await VLogic.GetUserCardStatusList();
            Assert.Equal((2, 1, 0), (counts.As<int>("dueNumber"), counts.As<int>("maintenanceNumber"), counts.As<int>("faultNumber")));
            http.ShouldHaveCalled(ApiUri.CPhoneListGet).WithVerb(HttpMethod.Get).WithHeader("Authorization", "tk");
            http.ShouldHaveCalled(ApiUri.GetMultiWindowMonitorGroupList).WithVerb(HttpMethod.Get);
        }

        [Fact]
        public async Task GroupAddRenameRemoveMoveSendTheirBodies()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":9}""");
            Assert.Equal(9, (await VLogic.AddMultiWindowMonitorGroupOp("g1")).As<int>("data"));
            await VLogic.UpdateMultiWindowMonitorGroupOp(9, "g2");
            await VLogic.DelMultiWindowMonitorGroupOp(9);
            await VLogic.MoveMultiWindowMonitorGroupData(9, [5, 6]);

            http.ShouldHaveCalled(ApiUri.MultiWindowMonitorGroupOp).WithVerb(HttpMethod.Post).WithRequestJson(new { groupName = "g1" });
            // Add and rename share one endpoint and differ only by verb. Delete puts the id in the
            // path.
            http.ShouldHaveCalled(ApiUri.MultiWindowMonitorGroupOp).WithVerb(HttpMethod.Put).WithRequestJson(new { id = 9, groupName = "g2" });
            http.ShouldHaveCalled(ApiUri.MultiWindowMonitorGroupOp + "/9").WithVerb(HttpMethod.Delete);
            http.ShouldHaveCalled(ApiUri.MultiWindowMonitorGroupDataOp).WithVerb(HttpMethod.Post).WithRequestJson(new { groupId = 9, userCardIds = new[] { 5, 6 } });
        }

        [Fact]
        public async Task RebootAndResetSendThePhoneIds()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0}""");
            http.RespondWith("""{"status":500,"msg":"设备忙"}""");
            // The body is a bare JSON array of ids, not an object.
            Assert.True((await VLogic.Reboot([5, 6])).IsSuccess);
            // A non-zero status comes back as a result with IsSuccess false and the server msg,
            // not as an exception.
            var reset = await VLogic.RestoreFactory([5]);
            Assert.False(reset.IsSuccess);
            Assert.Equal("设备忙", reset.msg);
            http.ShouldHaveCalled(ApiUri.ResourcesReboot).WithVerb(HttpMethod.Post).WithRequestJson(new[] { 5, 6 });
            http.ShouldHaveCalled(ApiUri.ResourcesReset).WithRequestJson(new[] { 5 });
        }

        [Fact]
        public async Task SyncControlStartAddRemoveMasterAndStopUseTheSession()
        {
            using var http = new HttpTest();
            // Five responses are used in call order, and the fourth, a failure, goes to
            // ChangeMaster.
            http.RespondWith("""{"status":0,"data":{"sessionId":"s1","links":["ws://a"]}}""");
            http.RespondWith("""{"status":0,"data":{"sessionId":"s1","links":["ws://b"]}}""");
            http.RespondWith("""{"status":0}""");
            http.RespondWith("""{"status":500,"msg":"会话已失效"}""");
            http.RespondWith("""{"status":0}""");

            Assert.Equal("s1", (await VLogic.MultiControlStart([5, 6], 6)).As().sessionId);
            Assert.Equal("ws://b", (await VLogic.MultiControlAdd([7], "s1")).As().links.Single());
            await VLogic.MultiControlReduce([7], "s1");
            // Unlike RestoreFactory, a failed change of master yields null.
            Assert.Null(await VLogic.MultiControlChangeMaster("s1", 6));
            // Stop is still sent with the same session after that failure.
            await VLogic.MultiControlStop("s1");

            // Start names the master among the ids, and every later call passes the session id
            // instead.
            http.ShouldHaveCalled(ApiUri.MultiControlStart).WithVerb(HttpMethod.Post).WithRequestJson(new { userCardIds = new[] { 5, 6 }, masterUserCardId = 6 });
            http.ShouldHaveCalled(ApiUri.MultiControlAdd).WithRequestJson(new { userCardIds = new[] { 7 }, sessionId = "s1" });
            http.ShouldHaveCalled(ApiUri.MultiControlReduce).WithRequestJson(new { userCardIds = new[] { 7 }, sessionId = "s1" });
            http.ShouldHaveCalled(ApiUri.MultiControlChangeMaster).WithRequestJson(new { sessionId = "s1", masterUserCardId = 6 });
            http.ShouldHaveCalled(ApiUri.MultiControlStop).WithVerb(HttpMethod.Post).WithRequestJson(new { sessionId = "s1" });
        }
    }
}
