/*
 * Meals for one phone type. Each MealInfo holds price, stock and its batch tiers, and the tiers
 * sit in an observable collection so bound lists see tiers being added or removed.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.Models
{
    /// <summary>某机型的套餐，及一旁显示的服务</summary>
    public partial class MealModel
    {
        public List<MealInfo> list { get; set; }

        public string labelTitleCopy { get; set; }

        public List<MealAddedService> menuAddedService { get; set; }

        /// <summary>单个套餐：价格、库存和数量档位</summary>
        public partial class MealInfo : ObservableObject
        {
            public int id { get; set; }

            public string mealName { get; set; }

            public decimal actualPrice { get; set; }

            /// <summary>
            /// The generated BatchActualPrice property notifies bindings when the batch price is
            /// set, while actualPrice stays a plain property.
            /// </summary>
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

            /// <summary>
            /// Unlike the tier's Selected, this IsSelected has no change notification.
            /// </summary>
            public bool IsSelected { get; set; }
        }
    }
}
