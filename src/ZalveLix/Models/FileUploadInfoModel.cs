/*
 * One record type serves both library files and push records, so id, userFileId and userCardId are
 * each 0 when a reply leaves them out. fileSpace is a long, while fileSize is the server's text.
 */
namespace ZalveLix.Models
{
    /// <summary>手机文件库中的文件，或其推送到手机的记录</summary>
    public class FileUploadInfoModel
    {
        public long id { get; set; }

        public long userFileId { get; set; }

        public long userCardId { get; set; }

        public string fileName { get; set; }

        public string suffix { get; set; }

        public long fileSpace { get; set; }

        public string fileSize { get; set; }

        public string fileKey { get; set; }

        public string fileIconId { get; set; }

        public string fileChildDownloadUrl { get; set; }

        public string md5 { get; set; }

        public int storageType { get; set; }

        public int uploadStatus { get; set; }

        public int analysisStatus { get; set; }

        public string packageName { get; set; }

        public string version { get; set; }

        public string ctime { get; set; }

        public string buyVipType { get; set; }

        public string androidVersion { get; set; }
    }
}
