/*
 * Loads the markup first, then binds a CloudStreamWindowCloseViewModel and gives it this view; the
 * dialog's actions live in bindings.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>
/// 计时云手机关闭窗口确认
/// </summary>
public partial class CloudStreamWindowCloseView : UserControl
{
    public CloudStreamWindowCloseView(CloudStreamWindowCloseViewModel vm)
    {
        InitializeComponent();
        DataContext = vm;
        vm.View = this;
    }
}
