namespace ZalveLix.Models
{
    /// <summary>A cloud-disk meal.</summary>
    public class DiskMealModel
    {
        public int id { get; set; }

        public string name { get; set; }

        public string capacity { get; set; }

        public string price { get; set; }

        public string originalPrice { get; set; }

        public string termOfValidity { get; set; }

        public string describe { get; set; }
    }
}
