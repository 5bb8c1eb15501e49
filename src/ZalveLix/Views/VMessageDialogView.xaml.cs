/*
 * Shows a message dialog: it links and binds its view model, then passes the OK and close buttons
 * to that view model's Ok and Close.
 */
using System.CodeDom.Compiler;
using System.Windows;
using ZalveLix.ViewModels;

namespace ZalveLix.Views;

public partial class VMessageDialogView : Window
{
    public VMessageDialogView(VMessageDialogViewModel vm)
    {
        vm.View = this;
        this.DataContext = vm;
        InitializeComponent();
    }

    private void Ok_Click(object sender, RoutedEventArgs e) => ((VMessageDialogViewModel)DataContext).Ok();

    private void Close_Click(object sender, RoutedEventArgs e) => ((VMessageDialogViewModel)DataContext).Close();
}
