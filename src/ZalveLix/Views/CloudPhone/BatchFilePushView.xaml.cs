/*
 * Links the batch file push view to its view model before the XAML is loaded.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>
/// 批量安装/推送文件
/// </summary>
public partial class BatchFilePushView : UserControl
{
    public BatchFilePushView(BatchFilePushViewModel vm)
    {
        vm.View = this;
        DataContext = vm;
        InitializeComponent();
    }
}
