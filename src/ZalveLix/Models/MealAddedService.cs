namespace ZalveLix.Models
{
    /// <summary>A service shown with a meal.</summary>
    public class MealAddedService
    {
        public string fileId { get; set; }

        public string name { get; set; }

        public System.Windows.Media.ImageSource fileUrl { get; set; }
    }
}
