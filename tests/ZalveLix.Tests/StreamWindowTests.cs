using System.Text;
using System.Text.Json;
using Xunit;
using ZalveLix.Foundation;

namespace ZalveLix.Tests;

public class StreamWindowTests
{
    [Fact]
    public void ScreenShotRequest_AsksForTheShotWhoseAnswerIsSaved()
    {
        using var request = JsonDocument.Parse(VVideoCommand.CaptureScreen());
        Assert.Equal("shortCat", request.RootElement.GetProperty("type").GetString());
        var runMode = request.RootElement.GetProperty("args").GetProperty("runMode").GetString()!;

        // 业务通道的截图应答：0x68 0x0a | runMode | 长度 | 图片 | 校验 | 0x16
        byte[] png = [0x89, 0x50, 0x4e, 0x47, 1, 2, 3];
        byte[] answer = [0x68, 0x0a, .. Encoding.ASCII.GetBytes(runMode), 0, 0, 0, (byte)png.Length, .. png, 0, 0x16];
        var name = "shot-" + Guid.NewGuid().ToString("N");
        VVideoCommand.ShortCatTaskId(answer, name);

        var path = Path.Combine(Path.GetTempPath(), "cutscreen", name + ".png");
        Assert.Equal(png, File.ReadAllBytes(path));
        File.Delete(path);
    }
}
