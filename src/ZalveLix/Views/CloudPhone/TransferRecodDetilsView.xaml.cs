/*
 * Gives the view model this view and sets it as the data context before the XAML loads.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

public partial class TransferRecodDetilsView : UserControl
{
    public TransferRecodDetilsView(TransferRecodDetilsViewModel vm)
    {
        vm.View = this;
        DataContext = vm;
        InitializeComponent();
    }
}
