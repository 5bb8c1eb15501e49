namespace ZalveLix.Models
{
    /// <summary>The form fields of one block of a file-center upload.</summary>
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
