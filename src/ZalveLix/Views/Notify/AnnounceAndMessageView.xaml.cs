/*
 * Serves one list for both announcements and messages. Each handler passes straight to the
 * AnnounceAndMessageViewModel held in DataContext, so that must be set before any event fires.
 * Item-level handlers read the clicked NoticeInfoItemViewModel from the sender's DataContext and
 * choose the announcement or message path by VM.IsAnnounce.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.Notify;
using ZalveLix.Models;
using ZalveLix.Services;

namespace ZalveLix.Views.Notify;

/// <summary>
/// AnnounceAndMessageView.xaml 的交互逻辑
/// </summary>
public partial class AnnounceAndMessageView : UserControl
{
    public AnnounceAndMessageView()
    {
        InitializeComponent();

    }

    /// <summary>
    /// The cast is redone on every access; a DataContext of another type throws
    /// InvalidCastException.
    /// </summary>
    private AnnounceAndMessageViewModel VM => (AnnounceAndMessageViewModel)DataContext;

    private void UserControl_Loaded(object sender, RoutedEventArgs e) => VM.Loaded();

    private void UserControl_Unloaded(object sender, RoutedEventArgs e) => VM.Unloaded();

    private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e) => VM.ScrollViewerScrollChanged(sender);

    private void AllSelected_Checked(object sender, RoutedEventArgs e) => VM.AllSelected();

    private void AllSelected_Unchecked(object sender, RoutedEventArgs e) => VM.AllUnselected();

    private void AllRead_Click(object sender, RoutedEventArgs e) => VM.AllRead();

    private void DeleteSelected_Click(object sender, RoutedEventArgs e) => VM.DeleteSelected();

    private void Item_Selected(object sender, RoutedEventArgs e) => VM.ItemSelected();

    /// <summary>
    /// The preview mode passed is 1 for announcements and 2 for messages.
    /// </summary>
    private void Item_Preview(object sender, RoutedEventArgs e) => ((NoticeInfoItemViewModel)((FrameworkElement)sender).DataContext).OpenPreview(VM.IsAnnounce ? 1 : 2);

    private void Item_Delete(object sender, RoutedEventArgs e)
    {
        var item = (NoticeInfoItemViewModel)((FrameworkElement)sender).DataContext;
        // The item is removed through the collection that matches the current mode.
        if (VM.IsAnnounce) VM.DeleteAnnounceItem(item);
        else VM.DeleteMessageItem(item);
    }
}
