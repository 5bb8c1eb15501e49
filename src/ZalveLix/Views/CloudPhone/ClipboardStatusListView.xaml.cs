/*
 * Binds a ClipboardStatusListViewModel and hands it this view. A left press on the title passes
 * its mouse arguments to WindowMove for dragging, and the close button calls Close.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.ViewModels;

namespace ZalveLix.Views.CloudPhone;

/// <summary>
/// 按序粘贴的复制状态列表
/// </summary>
public partial class ClipboardStatusListView : UserControl
{
    private readonly ClipboardStatusListViewModel vm;

    public ClipboardStatusListView(ClipboardStatusListViewModel vm)
    {
        this.vm = vm;
        InitializeComponent();
        DataContext = vm;
        vm.View = this;
    }

    private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => vm.WindowMove(e);
    private void Close_Click(object sender, RoutedEventArgs e) => vm.Close();
}
