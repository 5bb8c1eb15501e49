namespace ZalveLix.Models
{
    /// <summary>A phone type (meal) with its Android version and icon.</summary>
    public class MealIconInfoModel
    {
        public string phoneType { get; set; }

        public string phoneTypeName { get; set; }

        public string androidVersion { get; set; }

        public string fileId { get; set; }

        public string IconPath { get; set; }
    }
}
