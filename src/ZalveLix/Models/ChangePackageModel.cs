/*
 * Change options for one phone, where each target product carries selection and disabled state for
 * the UI. The two comparers sort lists in ascending order of sort.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.Models
{
    /// <summary>云手机可更换的套餐</summary>
    public partial class ChangePackageModel
    {
        public long userCardId { get; set; }

        public string mealType { get; set; }

        public int sort { get; set; }

        public List<MealUpgradeProductVO> mealUpgradeProductVOList { get; set; }

        /// <summary>可更换的目标套餐</summary>
        public partial class MealUpgradeProductVO : ObservableObject
        {
            public int id { get; set; }

            public string mealName { get; set; }

            public string price { get; set; }

            public int sort { get; set; }

            /// <summary>
            /// The toolkit generator turns this field into an IsSelected property that raises
            /// change notification, which is why the class is partial.
            /// </summary>
            [ObservableProperty]
            private bool isSelected;

            [ObservableProperty]
            private bool isDisable;

            public string androidVersion { get; set; }

            public string phoneType { get; set; }

            public int upgradeChangeMode { get; set; }
        }
    }

    /// <summary>按 sort 排序更换列表</summary>
    public class ChangePackageModelComparer : IComparer<ChangePackageModel>
    {
        /// <summary>
        /// A null item counts as sort 0, so it ties with a real 0 instead of throwing; for example,
        /// sorts 2, null and 1 order as null, 1, 2.
        /// </summary>
        public int Compare(ChangePackageModel x, ChangePackageModel y) => (x?.sort ?? 0).CompareTo(y?.sort ?? 0);
    }

    /// <summary>按 sort 排序目标套餐</summary>
    public class MealUpgradeProductVOComparer : IComparer<ChangePackageModel.MealUpgradeProductVO>
    {
        public int Compare(ChangePackageModel.MealUpgradeProductVO x, ChangePackageModel.MealUpgradeProductVO y) => (x?.sort ?? 0).CompareTo(y?.sort ?? 0);
    }
}
