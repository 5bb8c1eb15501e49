namespace ZalveLix.Models
{
    /// <summary>The latest client version.</summary>
    public class UpgradeVersionInfoModel
    {
        public string newVersion { get; set; }

        public string newVersionInfo { get; set; }

        public bool necessary { get; set; }

        public string downUrl { get; set; }
    }
}
