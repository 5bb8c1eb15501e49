/*
 * Shows the captcha dialog window: the view model gets a reference to the window and is bound as
 * DataContext before the XAML loads.
 */
using System.CodeDom.Compiler;
using System.Windows;
using ZalveLix.ViewModels;

namespace ZalveLix.Views;

/// <summary>
/// VCaptchaDialogView.xaml 的交互逻辑
/// </summary>
public partial class VCaptchaDialogView : Window
{
    public VCaptchaDialogView(VCaptchaDialogViewModel vm)
    {
        vm.View = this;
        this.DataContext = vm;

        InitializeComponent();
    }
}
