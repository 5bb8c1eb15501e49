/*
 * Binds the view model to this view and, once the control has loaded, moves keyboard focus to
 * TxtName.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

public partial class UpdateDiskNameBatchView : UserControl
{
    public UpdateDiskNameBatchView(UpdateDiskNameBatchViewModel vm)
    {
        vm.View = this;
        DataContext = vm;
        InitializeComponent();
        Loaded += UpdateDiskNameView_Loaded;
    }

    private void UpdateDiskNameView_Loaded(object sender, RoutedEventArgs e)
    {
        TxtName.Focus();
    }
}
