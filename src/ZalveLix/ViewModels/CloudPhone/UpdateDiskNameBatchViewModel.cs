/*
 * Dialog view model that gives several phones one disk name. Ok sends DiskName and IdList to
 * VLogic.BatchDiskName. On success it sets the dialog result to true, closes the dialog and shows
 * a success toast; on failure the dialog stays open and shows the server message or a fallback.
 */
using System.Collections.Generic;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Views;
using CommunityToolkit.Mvvm.Input;
using ZalveLix.WindowViews;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Business;
using ZalveLix.Common;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class UpdateDiskNameBatchViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only at initialization; it is empty by default, and the request is still sent in
        /// that case.
        /// </summary>
        public List<long> IdList { get; init; } = new List<long>();

        [ObservableProperty]
        string diskName = "";

        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }

        public async void Ok()
        {
            var response = await VLogic.BatchDiskName(DiskName, IdList);
            if(response != null && response.IsSuccess)
            {
                var w = VDialogPageView.Get(View);
                w.DialogResult = true;
                Close();
                VToastBox.ShowSuccess("批量修改成功");
            }
            else
                VToastBox.Show(VDialogPageView.Get(View), response?.msg ?? "批量修改失败");
        }
    }
}
