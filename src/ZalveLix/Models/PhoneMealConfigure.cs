/*
 * One phone model on sale: meal type, display name, file id, selectable state and supported
 * Android versions.
 */
namespace ZalveLix.Models
{
    /// <summary>在售的机型</summary>
    public class PhoneMealConfigure
    {
        public string cloudSetMealType { get; set; }

        public string phoneTypeName { get; set; }

        public string fileId { get; set; }

        public bool IsSelected { get; set; }

        public string[] androidVersion { get; set; }
    }
}
