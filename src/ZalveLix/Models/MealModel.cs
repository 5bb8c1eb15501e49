using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.Models
{
    /// <summary>The meals of a phone type, with the services shown beside them.</summary>
    public partial class MealModel
    {
        public List<MealInfo> list { get; set; }

        public string labelTitleCopy { get; set; }

        public List<MealAddedService> menuAddedService { get; set; }

        /// <summary>One meal: prices, stock and quantity tiers.</summary>
        public partial class MealInfo : ObservableObject
        {
            public int id { get; set; }

            public string mealName { get; set; }

            public decimal actualPrice { get; set; }

            [ObservableProperty]
            private decimal batchActualPrice;

            public string originalPrice { get; set; }

            public int remainQuantity { get; set; }

            public int phoneRemainQuantity { get; set; }

            public int cardIdleQuantity { get; set; }

            public int starNum { get; set; }

            public int support { get; set; }

            public string paySupportTypeList { get; set; }

            public ObservableCollection<MealBatchPurchaseModel> batchPurchaseList { get; set; }

            public bool IsSelected { get; set; }
        }
    }
}
