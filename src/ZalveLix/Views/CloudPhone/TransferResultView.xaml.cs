/*
 * Gets its view model from an externally assigned DataContext and, once loaded, gives that model
 * this view; any other DataContext type is ignored.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

public partial class TransferResultView : UserControl
{
    public TransferResultView()
    {
        InitializeComponent();
        Loaded += TransferResultView_Loaded;
    }

    private void TransferResultView_Loaded(object sender, RoutedEventArgs e)
    {
        if (DataContext is TransferResultViewModel vm)
        {
            vm.View = this;
        }
    }
}
