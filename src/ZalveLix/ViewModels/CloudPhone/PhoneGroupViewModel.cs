/*
 * Keeps a group of cloud-phone cards in step with its views: Count follows the UserCards
 * collection, StackPanelHeight switches between a collapsed and an expanded height, and IsChecked
 * shows the group's checkbox as three states built from the cards' IsSelected flags. Nothing in
 * this class watches IsSelected, so IsChecked changes only when CheckedState is called.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class PhoneGroupViewModel : ViewModelBase
    {
        /// <summary>
        /// 分组名称
        /// </summary>
        [ObservableProperty]
        private string groupName;

        /// <summary>
        /// 分组ID
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 面板伸长属性
        /// </summary>
        [ObservableProperty]
        private double stackPanelHeight = 36;

        /// <summary>
        /// 分组下云机卡片
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<PhoneItemViewModel> userCards = new();

        /// <summary>
        /// 一键选择分组下云机
        /// </summary>
        [ObservableProperty]
        private bool? isChecked = false;

        /// <summary>
        /// 伸长或合并分组
        /// </summary>
        [ObservableProperty]
        private bool isExpand;

        /// <summary>
        /// 当前分组数云机数量
        /// </summary>
        [ObservableProperty]
        private int count;

        public PhoneGroupViewModel()
        {
            // The field initializer sets the backing field directly, so OnUserCardsChanged never
            // runs for the first collection; subscribing here is the only hook for it, and Count
            // starts at 0, matching the empty collection.
            UserCards.CollectionChanged += OnUserCardsCollectionChanged;
        }

        /// <summary>
        /// Runs after the generated UserCards setter stores a replacement collection. Detaching
        /// from the old one stops its later edits from overwriting Count for a collection no longer
        /// shown.
        /// </summary>
        partial void OnUserCardsChanged(ObservableCollection<PhoneItemViewModel> oldValue, ObservableCollection<PhoneItemViewModel> newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= OnUserCardsCollectionChanged;
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += OnUserCardsCollectionChanged;
                // Items already in the new collection raise no CollectionChanged, so Count is
                // copied here or it would keep the old collection's size.
                Count = newValue.Count;
            }
        }

        private void OnUserCardsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Recounts the whole collection on every kind of change (add, remove, replace, reset),
            // so no event is needed to carry the difference.
            Count = UserCards?.Count ?? 0;
        }

        /// <summary>
        /// 切换面板展开或收起的高度
        /// </summary>
        public void HeightChanged()
        {
            // 36 is the collapsed height, and NaN tells WPF to size the panel to its content. Any
            // value other than exactly 36, including NaN, collapses the panel back to 36.
            if (StackPanelHeight == 36)
            {
                StackPanelHeight = double.NaN;
            }
            else
            {
                StackPanelHeight = 36;
            }
        }

        /// <summary>
        /// 一键多选的三种状态:选中，半选和未选中状态
        /// </summary>
        public void CheckedState()
        {
            // An empty group has to return early: All on an empty sequence is true and would tick
            // the box for zero cards.
            if (UserCards == null || UserCards.Count == 0)
            {
                IsChecked = false;
                return;
            }
            // With 3 cards and 2 of them selected, All fails and Any succeeds, so IsChecked
            // becomes null, the indeterminate state.
            if (UserCards.All(x => x.IsSelected))
            {
                IsChecked = true;
            }
            else if (UserCards.Any(x => x.IsSelected))
            {
                IsChecked = null;
            }
            else
            {
                IsChecked = false;
            }
        }
    }
}
