/*
 * Only links EditGroupViewModel to this view and sets it as DataContext before the markup loads.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>添加分组 / 修改分组名称</summary>
public partial class EditGroupView : UserControl
{
    public EditGroupView(EditGroupViewModel vm)
    {
        vm.View = this;
        DataContext = vm;
        InitializeComponent();
    }
}
