/*
 * Last window geometry, window state and render quality of a phone stream window, keyed by Id.
 */
namespace ZalveLix.Models
{
    /// <summary>手机流窗口上次的位置</summary>
    public class PhoneWindowDataModel
    {
        /// <summary>
        /// The DataAnnotations Key attribute makes Id the entity key when this class is stored.
        /// </summary>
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
