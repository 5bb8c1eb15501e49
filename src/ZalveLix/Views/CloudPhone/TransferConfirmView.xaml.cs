/*
 * Confirmation panel bound to a caller-supplied view model, which is handed this view before the
 * XAML loads.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

public partial class TransferConfirmView : UserControl
{
    public TransferConfirmView(TransferConfirmViewModel vm)
    {
        vm.View = this;
        DataContext = vm;

        InitializeComponent();
    }
}
