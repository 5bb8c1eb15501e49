namespace ZalveLix.Models
{
    /// <summary>Unseen-file counts of the cloud disk.</summary>
    public class DiskRedDotModel
    {
        public int all { get; set; }

        public int picture { get; set; }

        public int video { get; set; }

        public int document { get; set; }

        public int music { get; set; }

        public int apk { get; set; }

        public int other { get; set; }
    }
}
