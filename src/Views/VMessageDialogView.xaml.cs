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
}
