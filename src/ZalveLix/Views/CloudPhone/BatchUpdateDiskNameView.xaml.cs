/*
 * Links the batch rename view to its view model before the XAML is loaded.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>
/// 按前缀、序号、后缀批量重命名
/// </summary>
public partial class BatchUpdateDiskNameView : UserControl
{
    public BatchUpdateDiskNameView(BatchUpdateDiskNameViewModel vm)
    {
        vm.View = this;
        DataContext = vm;
        InitializeComponent();
    }
}
