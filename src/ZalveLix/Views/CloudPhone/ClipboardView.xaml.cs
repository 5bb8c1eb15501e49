/*
 * Binds a ClipboardViewModel and forwards to it the control's lifecycle, the title drag, and the
 * numbered text box's line-change and text-change events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Foundation.Controls;
using ZalveLix.ViewModels;

namespace ZalveLix.Views.CloudPhone;

/// <summary>
/// 剪贴板管理窗口
/// </summary>
public partial class ClipboardView : UserControl
{
    private readonly ClipboardViewModel vm;

    public ClipboardView(ClipboardViewModel vm)
    {
        this.vm = vm;
        InitializeComponent();
        DataContext = vm;
        vm.View = this;
    }

    /// <summary>
    /// In WPF, Loaded and Unloaded can each fire more than once when the control leaves and
    /// re-enters the tree, so the view model's Loaded and Unloaded pair must tolerate repeats.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e) => vm.Loaded();
    private void UserControl_Unloaded(object sender, RoutedEventArgs e) => vm.Unloaded();
    private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => vm.WindowMove(e);
    private void TxtNumberedTextBox_LineChanged(object sender, NumberedTextBoxLineChangedArgs e) => vm.ListLineChanged(e);
    private void TxtNumberedTextBox_TextBoxTextChanged(object sender, NumberedTextBoxTextChangedArgs e) => vm.ListTextBoxTextChanged(e);
}
