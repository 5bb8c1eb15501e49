namespace ZalveLix.Models
{
    /// <summary>Where a phone's stream window was last placed.</summary>
    public class PhoneWindowDataModel
    {
        [System.ComponentModel.DataAnnotations.Key]
        public long Id { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public int WindowState { get; set; }

        public int RenderQuality { get; set; }
    }
}
