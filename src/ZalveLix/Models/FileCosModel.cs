namespace ZalveLix.Models
{
    /// <summary>A file known to cloud storage (by MD5).</summary>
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
