/*
 * Disk meal as sent by the server. Prices, capacity and validity stay strings, while cloudSize,
 * cloudTime and totalStar are ints that the shared number handling also reads from quoted values.
 */
namespace ZalveLix.Models
{
    /// <summary>云盘套餐</summary>
    public class DiskMealModel
    {
        public int id { get; set; }

        public string name { get; set; }

        public string capacity { get; set; }

        public string price { get; set; }

        public string originalPrice { get; set; }

        public string termOfValidity { get; set; }

        public int cloudSize { get; set; }

        public string cloudCompany { get; set; }

        public string totalPrice { get; set; }

        public int totalStar { get; set; }

        public int cloudTime { get; set; }

        public string cloudTimeType { get; set; }
    }
}
