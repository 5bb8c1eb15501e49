/*
 * Code-behind with no logic of its own; the constructor only loads this panel's XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalveLix.Views.CloudPhone;

/// <summary>
/// FileRulesDescView.xaml 的交互逻辑
/// </summary>
public partial class FileRulesDescView : UserControl
{
    public FileRulesDescView()
    {
        InitializeComponent();
    }
}
