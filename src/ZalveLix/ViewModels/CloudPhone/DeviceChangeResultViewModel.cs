/*
 * Holds the device replacement order model for a result dialog whose only action closes the window
 * that hosts the view.
 */
using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone
{
    public class DeviceChangeResultViewModel : ViewModelBase
    {
        /// <summary>
        /// 订单数据
        /// </summary>
        public DeviceChangeOrderModel Model { get; init; }

        #region Command
        /// <summary>
        /// 关闭接单
        /// </summary>
        public void Close()
        {
            Views.VDialogPageView.Get(View)?.Close();
        }

        #endregion
    }
}
