/*
 * Fields sent with one block upload; totalBlock and currentBlock place the block within the file,
 * and totalSize covers the whole file.
 */
namespace ZalveLix.Models
{
    /// <summary>文件中心上传一个分块的表单字段</summary>
    public class FileCenterModel
    {
        public string fileKey { get; set; }

        public string uploadId { get; set; }

        public long totalSize { get; set; }

        public int totalBlock { get; set; }

        public int currentBlock { get; set; }

        public string fileFrom { get; set; }

        public string md5 { get; set; }
    }
}
