/*
 * File record exchanged with the server. totalSize, fileSpace and fileSizeForBit are three
 * separate long fields, and the app label, package and version fields sit beside packageName and
 * version, so each one must be read from the field the reply actually fills.
 */
namespace ZalveLix.Models
{
    /// <summary>手机文件库的文件记录</summary>
    public class CloudPhoneUploadFileModel
    {
        public string fileKey { get; set; }

        public string fileName { get; set; }

        public long totalSize { get; set; }

        public long fileSpace { get; set; }

        public string md5 { get; set; }

        public int uploadStatus { get; set; }

        public string localPath { get; set; }

        public string suffix { get; set; }

        public string packageName { get; set; }

        public string version { get; set; }

        public string fileIconId { get; set; }

        public string cosFileId { get; set; }

        public string fileChildKey { get; set; }

        public int storageType { get; set; }

        public string bucketName { get; set; }

        public long fileSizeForBit { get; set; }

        public string appLabel { get; set; }

        public string appPackageName { get; set; }

        public string appVersion { get; set; }
    }
}
