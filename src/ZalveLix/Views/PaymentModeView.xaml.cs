/*
 * Loads the XAML of a payment mode user control and has no logic of its own.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace ZalveLix.Views;

/// <summary>
/// PaymentModeView.xaml 的交互逻辑
/// </summary>
public partial class PaymentModeView : UserControl
{
    public PaymentModeView()
    {
        InitializeComponent();
    }
}
