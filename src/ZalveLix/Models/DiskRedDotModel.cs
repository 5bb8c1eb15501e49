/*
 * Unviewed counts per file category, each a separate int that defaults to 0 when the server leaves
 * it out.
 */
namespace ZalveLix.Models
{
    /// <summary>云盘未查看的文件数</summary>
    public class DiskRedDotModel
    {
        public int image { get; set; }

        public int audio { get; set; }

        public int video { get; set; }

        public int text { get; set; }

        public int apk { get; set; }

        public int package { get; set; }

        public int other { get; set; }
    }
}
