/*
 * Confirms how to handle a failed device data migration. Ok sends the choice for PhoneId, with
 * batch mode as 1 or 2 and FailOperationType, then reports the result and closes the dialog. On
 * success with type 1, it shows a fixed success toast and sets the hosting window's DialogResult
 * to true. Other types and failures show the server message or a failure text.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Business;
using ZalveLix.Views;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class DeviceChangeTipsViewModel : ViewModelBase
    {
        /// <summary>
        /// 是否批量
        /// </summary>
        [ObservableProperty]
        private bool isBatch;
        public int FailOperationType { get; init; }
        public long PhoneId { get; init; }
        /// <summary>
        /// 返回原设备和换机（有数据）
        /// </summary>
        public bool IsChangeDevice => FailOperationType != 1;

        /// <summary>
        /// 操作结果
        /// </summary>
        public long Result { get; set; }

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
            var result = await VLogic.DataMigrationFail(PhoneId, IsBatch ? 1 : 2, FailOperationType);
            if(result?.IsSuccess == true)
            {
                if(FailOperationType == 1)
                {
                    //更换设备，当操作类型为“返回原设备和换机（无数据）”，展示操作成功的提示
                    VToastBox.ShowSuccess("返回原设备和换机（无数据）");
                    //关闭接单
                    Window win = VDialogPageView.Get(View);
                    // DialogResult is set to true only on this success path, so any other outcome
                    // leaves it unset before Close.
                    if (win != null)
                    {
                        win.DialogResult = true;
                    }
                }
                else
                {
                    // Inside the success branch the state check always picks Success; only the
                    // message text differs, coming from the server or the fallback.
                    VToastBox.Show(result?.msg ?? "操作失败", result?.IsSuccess == true ? VToastState.Success : VToastState.Error);
                }
            }
            else
            {
                VToastBox.Show(result?.msg ?? "操作失败", result?.IsSuccess == true ? VToastState.Success : VToastState.Error);
            }
            
            // Close runs on every path once the request returns, after DialogResult has been set
            // where it applies.
            Close();
        }

        #endregion
    }
}
