/*
 * Phone type with its Android version and icon; IconPath is a separate property alongside the
 * server's fileId.
 */
namespace ZalveLix.Models
{
    /// <summary>机型（套餐）及其安卓版本和图标</summary>
    public class MealIconInfoModel
    {
        public string phoneType { get; set; }

        public string phoneTypeName { get; set; }

        public string androidVersion { get; set; }

        public string fileId { get; set; }

        public string IconPath { get; set; }
    }
}
