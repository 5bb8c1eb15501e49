/*
 * Confirms cancelling a device data migration. Ok sends the cancel request for PhoneId, batched or
 * single, closes this dialog, and then reports the outcome in a message dialog on the main window.
 * On success, the response's fail list of cloud ids decides whether the message mentions cancels
 * that partly failed. Otherwise the server message or a generic failure text is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Business;
using ZalveLix.Views;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class DeviceChangeCancelTipsViewModel : ViewModelBase
    {
        /// <summary>
        /// 是否批量
        /// </summary>
        [ObservableProperty]
        private bool isBatch;
        public long PhoneId { get; init; }

        #region Command

        /// <summary>
        /// 关闭页面
        /// </summary>
        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }

        /// <summary>
        /// 确定
        /// </summary>
        public async void Ok()
        {
            var result = await VLogic.CancelDataMigrateByClient(PhoneId, IsBatch);
            // The dialog closes before the outcome message appears, whether or not the request
            // succeeded.
            Close();

            if(result?.IsSuccess == true)
            {
                var failCloudId = result.data.As<List<long>>("fail");
                _ = VMessageDialogViewModel.ShowDialog(V.MainWindow, "提示", $"取消操作已完成，{(failCloudId.Count > 0 ? "其中部分设备取消失败，" : "")}{Environment.NewLine}请至云机列表查看。");
            }
            else
            {
                _ = VMessageDialogViewModel.ShowDialogNoCancel(V.MainWindow, "提示", result?.msg ?? "操作失败", "确定");
            }

        }

        #endregion
    }
}
