namespace ZalveLix.Models
{
    /// <summary>The meal configuration.</summary>
    public class MealListModel
    {
        public PhoneMealConfigure[] phoneMealConfigureList { get; set; }

        public List<string> androidVersionList { get; set; }
    }
}
