using ZalveLix.Foundation;
using System.Text;
using System.Text.Json;
using Flurl.Http.Testing;
using ZalveLix.Business;
using Xunit;
using ZalveLix.Foundation.AndroidTouch;
using ZalveLix.Models;
using ZalveLix.ViewModels;

namespace ZalveLix.Tests;

public class StreamTests
{
    // KeyTouch、VirtualJoystick、KeyMapping、KeyMappingModel 含 WPF 的 Key，这里加载不了，不测

    [Fact]
    public async Task Connect_CopiesTheRbdAnswerIntoThePhone_WhichPicksThePath()
    {
        V.User = new UserModel { token = "tk" };
        using var http = new HttpTest();
        http.RespondWith("""{"status":0,"data":{"sn":"SN9","cardToken":"ct","internetIp":"10.0.0.1","internetBusinessPort":7001,"isNftables":true,"factory":"PaaS-A","paasConnectInfo":{}}}""");
        var phone = new CloudPhoneModel { id = 9, diskName = "p9", sn = "old" };

        var api = await VLogic.GetRbd2(phone.id);
        // The answer overwrites the matching fields, so sn becomes SN9. diskName is absent from
        // the answer and keeps "p9".
        V.ObjectByCopy(phone, api.As());

        http.ShouldHaveCalled(ApiUri.CPhoneGetRbd2 + "?userCardId=9").WithHeader("Authorization", "tk");
        // The factory value "PaaS-A" gives IsPaaS and no WebRTC.
        Assert.True(phone.IsPaaS);
        Assert.False(phone.isWebrtc);
        Assert.Equal(("SN9", "ct", "10.0.0.1", 7001, "p9"), (phone.sn, phone.cardToken, phone.internetIp, phone.internetBusinessPort, phone.diskName));
    }

    [Fact]
    public void TouchIds_AreOneToNine_ReusedAfterRelease_ThenExhausted()
    {
        // The pool is static and shared, so it is reset at both ends to leave it empty for other
        // tests.
        TouchIdManager.Reset();
        var ids = Enumerable.Range(0, 9).Select(_ => TouchIdManager.Allocate()).ToList();
        // Ids run from 1 to 9, and a tenth Allocate throws until one is released.
        Assert.Equal(Enumerable.Range(1, 9), ids);
        Assert.Throws<InvalidOperationException>(() => TouchIdManager.Allocate());
        TouchIdManager.Release(4);
        Assert.Equal(4, TouchIdManager.Allocate());
        TouchIdManager.Reset();
    }

    [Fact]
    public void ClipboardItem_Locked_CannotBeDeleted()
    {
        var item = new ClipboardTextItemViewModel { Text = "abc" };
        item.IsSelected = true;
        Assert.True(item.IsShowDeleteBtn);
        Assert.True(item.IsDelete);
        // A lock hides deletion, and clearing IsLock brings it back.
        item.SetLock(true);
        Assert.False(item.IsDelete);
        item.IsLock = false;
        Assert.True(item.IsDelete);
    }

    [Fact]
    public void ScreenShotRequest_AsksForTheShotWhoseAnswerIsSaved()
    {
        using var request = JsonDocument.Parse(VVideoCommand.CaptureScreen());
        Assert.Equal("shortCat", request.RootElement.GetProperty("type").GetString());
        // The answer echoes this runMode.
        var runMode = request.RootElement.GetProperty("args").GetProperty("runMode").GetString()!;

        // 业务通道的截图应答：0x68 0x0a | runMode | 长度 | 图片 | 校验 | 0x16
        byte[] png = [0x89, 0x50, 0x4e, 0x47, 1, 2, 3];
        // The length takes four bytes, here 0,0,0,7 for the seven image bytes. The checksum byte
        // is 0.
        byte[] answer = [0x68, 0x0a, .. Encoding.ASCII.GetBytes(runMode), 0, 0, 0, (byte)png.Length, .. png, 0, 0x16];
        var name = "shot-" + Guid.NewGuid().ToString("N");
        VVideoCommand.ShortCatTaskId(answer, name);

        // The image is saved in the temp dir under cutscreen, named by the second argument.
        var path = Path.Combine(Path.GetTempPath(), "cutscreen", name + ".png");
        Assert.Equal(png, File.ReadAllBytes(path));
        File.Delete(path);
    }
}
