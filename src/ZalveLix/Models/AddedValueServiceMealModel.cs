namespace ZalveLix.Models
{
    /// <summary>A value-added service meal.</summary>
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
