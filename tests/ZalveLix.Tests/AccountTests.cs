using System.IO;
using Xunit;
using ZalveLix.Models;

// 改 XDG_CONFIG_HOME 的测试不能并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalveLix.Tests;

public class AccountTests
{
    [Fact]
    public void SavedAccountsKeepTheLastLoginAndItsPassword()
    {
        var home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zalvelix-" + Guid.NewGuid().ToString("N"))).FullName;
        // Saved so the finally block can restore the caller's setting.
        var old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        try
        {
            // A fresh empty config directory has no current user.
            NativeConfig.Load();
            Assert.Null(NativeConfig.GetUser());

            NativeConfig.Add(new UserModel { phoneNumber = "a@x.com", password2 = "old" });
            NativeConfig.Add(new UserModel { phoneNumber = "b@x.com", password2 = "" });
            // Re-adding a phone number replaces its entry in place: the order stays a, b and the
            // password becomes "new".
            NativeConfig.Add(new UserModel { phoneNumber = "a@x.com", password2 = "new" });
            NativeConfig.SetUser("a@x.com");
            NativeConfig.Save();

            NativeConfig.Load();
            Assert.Equal(new[] { "a@x.com", "b@x.com" }, NativeConfig.Enumerables().Select(x => x.phoneNumber));
            Assert.Equal("new", NativeConfig.GetUser().password2);
            Assert.Null(NativeConfig.Get("c@x.com"));

            // 崩溃留下的全 NUL 文件读作没有保存的账号
            File.WriteAllText(Path.Combine(V.AppDataDir, "users.json"), "\0\0");
            NativeConfig.Load();
            Assert.Empty(NativeConfig.Enumerables());
        }
        finally
        {
            // Runs even when an assertion fails, so later tests see the original directory.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old);
            Directory.Delete(home, true);
        }
    }
}
