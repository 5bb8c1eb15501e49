/*
 * Newest client version: its version string, release notes, a necessary flag and a download URL.
 */
namespace ZalveLix.Models
{
    /// <summary>客户端最新版本</summary>
    public class UpgradeVersionInfoModel
    {
        public string newVersion { get; set; }

        public string newVersionInfo { get; set; }

        public bool necessary { get; set; }

        public string downUrl { get; set; }
    }
}
