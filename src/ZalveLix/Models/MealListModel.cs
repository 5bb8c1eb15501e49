/*
 * Meal configurations as an array, plus the Android versions on offer as strings.
 */
namespace ZalveLix.Models
{
    /// <summary>套餐配置</summary>
    public class MealListModel
    {
        public PhoneMealConfigure[] phoneMealConfigureList { get; set; }

        public List<string> androidVersionList { get; set; }
    }
}
