/*
 * Links the batch app stop view to its view model before the XAML is loaded.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>
/// 批量停止应用
/// </summary>
public partial class BatchStopView : UserControl
{
    public BatchStopView(BatchStopViewModel vm)
    {
        vm.View = this;
        DataContext = vm;
        InitializeComponent();
    }
}
