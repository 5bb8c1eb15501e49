/*
 * Represents one collapsible group of phone cards in the multi-window monitor. It keeps Count in
 * step with the card collection, toggles the panel between a fixed and an automatic height, and
 * derives a tri-state check value from either the cards' selection or their monitor visibility.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ZalveLix.Models;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.ViewModels.CloudPhone
{
	public partial class MultiWinMonitorGroupViewModel: ViewModelBase
	{
		[ObservableProperty] string groupName;
        [ObservableProperty] double stackPanelHeight=36;
        [ObservableProperty] ObservableCollection<PhoneItemViewModel> userCards = new ObservableCollection<PhoneItemViewModel>();
        [ObservableProperty] bool? isChecked = false;

        [ObservableProperty] bool isExpand;

        [ObservableProperty] int count;

        public int DisplayOrder { get; set; }

        public int GroupId { get; set; }

        /// <summary>
        /// Holds whichever instance was constructed most recently and is overwritten by each new
        /// group.
        /// </summary>
        public static MultiWinMonitorGroupViewModel Self { get; private set; }

        public MultiWinMonitorGroupViewModel()
        {
            Self = this;
            // The field initializer sets the backing field directly, so OnUserCardsChanged does
            // not run for the first collection and it has to be subscribed here.
            UserCards.CollectionChanged += OnUserCardsCollectionChanged;
        }

        private void OnUserCardsCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Count = UserCards?.Count ?? 0;
        }

        public void HeightChanged()
		{            
            // 36 is the collapsed height, and NaN lets WPF size the panel to its content, so each
            // call flips between the two.
            if (StackPanelHeight == 36)
            {
                StackPanelHeight = double.NaN;
            }
            else
            {                
                StackPanelHeight = 36;
            }
        }

        public void CheckedState()
        {
            if (UserCards == null || UserCards.Count == 0)
            {
                IsChecked = false;
                return;
            }
            // All selected gives true, some selected gives null (indeterminate), none gives false,
            // and an empty group gives false.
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

        public void UpdateMonitorVisibility()
        {
            if (UserCards == null || UserCards.Count == 0)
            {
                IsChecked = false;
                return;
            }
            // This uses the same tri-state mapping as CheckedState but reads IsMonitorVisible, and
            // it writes to the same IsChecked, so whichever method runs last decides the value.
            if (UserCards.All(x => x.IsMonitorVisible))
            {
                IsChecked = true;
            }
            else if (UserCards.Any(x => x.IsMonitorVisible))
            {
                IsChecked = null;
            }
            else
            {
                IsChecked = false;
            }
        }

        /// <summary>
        /// Ids 0 and -10 hide the menu, and only -10 also hides the auth element.
        /// </summary>
        public Visibility MenuVisibility => (GroupId ==0|| GroupId == -10) ? Visibility.Collapsed : Visibility.Visible;
        public Visibility AuthVisibility => GroupId == -10 ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Moves the subscription to the new collection and refreshes Count immediately, because
        /// replacing the collection raises no CollectionChanged.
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
                Count = newValue.Count;
            }
        }
    }
}
