/*
 * Only wires CloudPhoneAppOperateViewModel: the model receives this view and becomes the
 * DataContext before the markup loads.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>
/// 批量卸载/启动应用
/// </summary>
public partial class CloudPhoneAppOperateView : UserControl
{
    public CloudPhoneAppOperateView(CloudPhoneAppOperateViewModel vm)
    {
        vm.View = this;
        DataContext = vm;
        InitializeComponent();
    }
}
