/*
 * Stored file matched by MD5; fileSizeForBit is a long, and fileKey and fileChildKey are the
 * server's keys for the file.
 */
namespace ZalveLix.Models
{
    /// <summary>云存储中已有的文件（按 MD5）</summary>
    public class FileCosModel
    {
        public long id { get; set; }

        public string fileKey { get; set; }

        public string fileName { get; set; }

        public string fileType { get; set; }

        public long fileSizeForBit { get; set; }

        public string md5 { get; set; }

        public string appPackageName { get; set; }

        public string appVersion { get; set; }

        public string fileChildKey { get; set; }
    }
}
