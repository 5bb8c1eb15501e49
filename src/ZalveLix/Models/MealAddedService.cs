/*
 * Service shown with a meal; fileUrl is typed as a WPF ImageSource rather than a URL string.
 */
namespace ZalveLix.Models
{
    /// <summary>随套餐显示的服务</summary>
    public class MealAddedService
    {
        public string fileId { get; set; }

        public string name { get; set; }

        public System.Windows.Media.ImageSource fileUrl { get; set; }
    }
}
