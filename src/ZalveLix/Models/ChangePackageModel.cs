using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.Models
{
    /// <summary>The meals a phone can change to.</summary>
    public partial class ChangePackageModel
    {
        public long userCardId { get; set; }

        public string mealType { get; set; }

        public int sort { get; set; }

        public List<MealUpgradeProductVO> mealUpgradeProductVOList { get; set; }

        /// <summary>A target meal of a change.</summary>
        public partial class MealUpgradeProductVO : ObservableObject
        {
            public int id { get; set; }

            public string mealName { get; set; }

            public string price { get; set; }

            public int sort { get; set; }

            [ObservableProperty]
            private bool isSelected;

            [ObservableProperty]
            private bool isDisable;

            public string androidVersion { get; set; }

            public string phoneType { get; set; }

            public int upgradeChangeMode { get; set; }
        }
    }

    /// <summary>Orders the change lists by their sort value.</summary>
    public class ChangePackageModelComparer : IComparer<ChangePackageModel>
    {
        public int Compare(ChangePackageModel x, ChangePackageModel y) => (x?.sort ?? 0).CompareTo(y?.sort ?? 0);
    }

    /// <summary>Orders target meals by their sort value.</summary>
    public class MealUpgradeProductVOComparer : IComparer<ChangePackageModel.MealUpgradeProductVO>
    {
        public int Compare(ChangePackageModel.MealUpgradeProductVO x, ChangePackageModel.MealUpgradeProductVO y) => (x?.sort ?? 0).CompareTo(y?.sort ?? 0);
    }
}
