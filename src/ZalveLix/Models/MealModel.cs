namespace ZalveLix.Models
{
    /// <summary>The meals of a phone type, with the services shown beside them.</summary>
    public class MealModel
    {
        public List<MealInfo> list { get; set; }

        public string labelTitleCopy { get; set; }

        public List<MealAddedService> menuAddedService { get; set; }

        /// <summary>One meal: prices, stock and quantity tiers.</summary>
        public class MealInfo
        {
            public int id { get; set; }

            public string mealName { get; set; }

            public string actualPrice { get; set; }

            public string BatchActualPrice { get; set; }

            public string originalPrice { get; set; }

            public int remainQuantity { get; set; }

            public int phoneRemainQuantity { get; set; }

            public int cardIdleQuantity { get; set; }

            public int starNum { get; set; }

            public bool support { get; set; }

            public List<int> paySupportTypeList { get; set; }

            public List<MealBatchPurchaseModel> batchPurchaseList { get; set; }

            public bool IsSelected { get; set; }
        }
    }
}
