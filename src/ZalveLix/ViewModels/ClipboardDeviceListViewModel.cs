/*
 * Holds the phone items for a clipboard device list and closes the window that VDialogPageView.Get
 * returns for its View.
 */
using System.Collections.Generic;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;

namespace ZalveLix.ViewModels;

public class ClipboardDeviceListViewModel : ViewModelBase
{
    public List<PhoneItemViewModel> Items { get; init; } = new List<PhoneItemViewModel>();

    public void Close()
    {
        VDialogPageView.Get(View)?.Close();
    }
}
