/*
 * GetPhoneStatusCount simply calls GetUserCardStatusList. PhoneParameter clears
 * IsSingleDevicePopup before opening the parameter dialog for the phone's id, so the single-device
 * popup flag is off while that dialog shows.
 */
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class MultiWinMonitorViewModel
{
    /// <summary>
    /// 刷新到期/维护/故障数量与主窗口续费角标
    /// </summary>
    private void GetPhoneStatusCount()
    {
        GetUserCardStatusList();
    }

    /// <summary>
    /// 机型参数
    /// </summary>
    public void PhoneParameter(PhoneItemViewModel vm)
    {
        IsSingleDevicePopup = false;
        VDialogPageView.ShowDialog(new PhoneParameterView(new PhoneParameterViewModel { userCardId = vm.Phone.id }));
    }
}
