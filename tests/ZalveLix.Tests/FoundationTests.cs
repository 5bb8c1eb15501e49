using System.IO;
using Xunit;
using ZalveLix.Foundation;

namespace ZalveLix.Tests;

/// <summary>
/// Kept in a serial collection because this test changes the process-wide XDG_CONFIG_HOME.
/// </summary>
[Collection("AppDataDir")]
public class FoundationTests
{
    [Fact]
    public void SettingsAreSavedAndReadBack()
    {
        var home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zalvelix-" + Guid.NewGuid().ToString("N"))).FullName;
        var old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        // Settings then land in a fresh temp dir, and the StartsWith check below shows that
        // V.UserDataDir follows it.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        try
        {
            V.UserSettings.WindowSize = "720x1280";
            V.UserSettings.IsGlobalMute = true;
            V.UserSettings.Save();
            var read = VUserSettings.Get();
            Assert.Equal("720x1280", read.WindowSize);
            Assert.True(read.IsGlobalMute);
            Assert.True(read.Is320Window);
            Assert.StartsWith(home, V.UserDataDir);

            // 崩溃留下的全 NUL 文件读作默认设置
            File.WriteAllText(Path.Combine(V.UserDataDir, "user_settings.json"), "\0\0\0");
            Assert.Null(VUserSettings.Get().WindowSize);

            new VSettings { RememberPassword = true }.Save();
            Assert.True(VSettings.Get().RememberPassword);
        }
        finally
        {
            // Restored before the delete so that later tests see the original value.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old);
            Directory.Delete(home, true);
        }
    }

    [Fact]
    public void PhoneNamesSortNaturally()
    {
        // Null sorts first, and digit runs compare by value: 云手机2 < 云手机2b < 云手机10.
        string[] names = ["云手机10", "云手机2", null, "云手机1", "a云手机", "云手机2b"];
        var sorted = names.OrderBy(x => x, V.NaturalSortComparer).ToArray();
        Assert.Equal(new[] { null, "a云手机", "云手机1", "云手机2", "云手机2b", "云手机10" }, sorted);
    }
}
