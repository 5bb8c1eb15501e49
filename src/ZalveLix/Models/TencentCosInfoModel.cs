namespace ZalveLix.Models
{
    /// <summary>Tencent COS bucket and keys for uploads.</summary>
    public class TencentCosInfoModel
    {
        public string bucket { get; set; }

        public string region { get; set; }

        public string SecretId { get; set; }

        public string SecretKey { get; set; }
    }
}
