/*
 * Dialog view model that renames a single phone. Ok validates the entered name and calls
 * VLogic.UpdateName. On success it closes the dialog with a true result and writes the new name
 * into both the phone model and the item view model; on failure it keeps the dialog open with the
 * server message.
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
    public partial class UpdateDiskNameViewModel : ViewModelBase
    {
        [ObservableProperty]
        PhoneItemViewModel? item;

        [ObservableProperty]
        string diskName = "";

        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }

        public async void Ok()
        {
            // Without an item, Ok returns silently; a blank or whitespace-only name keeps the
            // dialog open with a prompt.
            if (Item == null)
                return;
            if (string.IsNullOrWhiteSpace(DiskName))
            {
                VToastBox.Show(VDialogPageView.Get(View), "请输入设备名称");
                return;
            }
            var response = await VLogic.UpdateName(Item.Phone.id, Item.Phone.sn, DiskName, Item.Phone.diskName);
            if (response != null&&response.IsSuccess)
            {
                var v = VDialogPageView.Get(View);
                v.DialogResult = true;
                v.Close();
                Item.DiskName = Item.Phone.diskName = DiskName;
                VToastBox.ShowSuccess("修改成功");
            }
            else
            {
                VToastBox.Show(VDialogPageView.Get(View), response?.msg ?? "修改失败");
            }
        }
    }
}
