/*
 * Bucket, region and key pair for uploading to Tencent Cloud COS.
 */
namespace ZalveLix.Models
{
    /// <summary>上传用的腾讯云 COS 存储桶和密钥</summary>
    public class TencentCosInfoModel
    {
        public string bucket { get; set; }

        public string region { get; set; }

        public string SecretId { get; set; }

        public string SecretKey { get; set; }
    }
}
