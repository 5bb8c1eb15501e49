/*
 * Shows an upload panel bound to a caller-supplied view model, which is handed this view before
 * the XAML loads.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

public partial class FileUploadView : UserControl
{
    public FileUploadView(FileUploadViewModel vm)
    {
        vm.View = this;

        DataContext = vm;

        InitializeComponent();


    }
}
