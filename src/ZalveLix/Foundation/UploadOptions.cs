namespace ZalveLix.Foundation
{
    /// <summary>
    /// 服务器上传配置
    /// </summary>
    public class FileCenterUploadOptions
    {
        /// <summary>
        /// 文件 MD5
        /// </summary>
        public string Md5 { get; set; } = "";

        /// <summary>
        /// 文件来源标识
        /// </summary>
        public string FileFrom { get; set; } = "client";

        /// <summary>
        /// 是否为 APK
        /// </summary>
        public bool IsApk { get; set; }
    }

    /// <summary>
    /// 腾讯云 COS 上传配置
    /// </summary>
    public class TencentCosUploadOptions
    {
        /// <summary>
        /// COS SecretId
        /// </summary>
        public string SecretId { get; set; } = "";

        /// <summary>
        /// COS SecretKey
        /// </summary>
        public string SecretKey { get; set; } = "";

        /// <summary>
        /// COS Region
        /// </summary>
        public string Region { get; set; } = "";

        /// <summary>
        /// COS Bucket
        /// </summary>
        public string Bucket { get; set; } = "";

        /// <summary>
        /// 对象路径
        /// </summary>
        public string CosPath { get; set; } = "";

        /// <summary>
        /// 临时密钥有效期（秒）
        /// </summary>
        public long DurationSeconds { get; set; } = 1800;
    }
}
