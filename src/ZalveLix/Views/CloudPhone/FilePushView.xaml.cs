/*
 * Shows a file-push panel bound to a view model passed in by the caller, which also gets a
 * reference to this view.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

public partial class FilePushView : UserControl
{
    public FilePushView(FilePushViewModel vm)
    {
        vm.View = this;

        DataContext = vm;

        InitializeComponent();
    }
}
