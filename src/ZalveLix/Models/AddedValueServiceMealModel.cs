/*
 * Meal as sent by the server; the prices are kept as the server's strings and are not parsed to
 * numbers.
 */
namespace ZalveLix.Models
{
    /// <summary>增值服务套餐</summary>
    public class AddedValueServiceMealModel
    {
        public string id { get; set; }

        public string name { get; set; }

        public string price { get; set; }

        public int count { get; set; }

        public string actualPrice { get; set; }

        public string rangeType { get; set; }
    }
}
