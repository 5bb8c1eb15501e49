/*
 * View model whose Close method finds the VDialogPageView hosting View and closes it, doing
 * nothing when no host is found.
 */
using ZalveLix.Foundation.Extensions;
using ZalveLix.Views;
using CommunityToolkit.Mvvm.Input;
using ZalveLix.WindowViews;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone
{
    public class TransferResultViewModel : ViewModelBase
    {
        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }
    }
}
