/*
 * Wraps one notice for list display, with an IsChecked flag that NotificationViewModel sets on the
 * notice being shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.Main
{
    public partial class NoticePopupItemViewModel : ViewModelBase
    {
		[ObservableProperty]
		private NoticePopupModel notice;

		[ObservableProperty]
		private bool isChecked;

        public NoticePopupItemViewModel(NoticePopupModel m)
        {
            notice = m;
        }
	}
}
