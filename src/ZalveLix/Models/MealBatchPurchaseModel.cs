namespace ZalveLix.Models
{
    /// <summary>A quantity tier of a batch purchase.</summary>
    public class MealBatchPurchaseModel
    {
        public int id { get; set; }

        public int startInterval { get; set; }

        public int endInterval { get; set; }

        public string intervalPrice { get; set; }

        public int Count { get; set; }

        public bool Selected { get; set; }
    }
}
