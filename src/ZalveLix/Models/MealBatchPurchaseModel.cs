/*
 * Quantity tier from startInterval to endInterval at intervalPrice. The generated Selected
 * property raises change notification, which requires the class to be partial.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.Models
{
    /// <summary>批量购买的数量档位</summary>
    public partial class MealBatchPurchaseModel : ObservableObject
    {
        public int id { get; set; }

        public int startInterval { get; set; }

        public int endInterval { get; set; }

        public decimal intervalPrice { get; set; }

        public int Count { get; set; }

        [ObservableProperty]
        private bool selected;
    }
}
