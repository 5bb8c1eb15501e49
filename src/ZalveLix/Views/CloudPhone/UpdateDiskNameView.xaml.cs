/*
 * Gives the view model this view and uses the model as the data context.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

public partial class UpdateDiskNameView : UserControl
{
    public UpdateDiskNameView(UpdateDiskNameViewModel vm)
    {
        vm.View = this;
        DataContext = vm;
        InitializeComponent();
    }
}
