/*
 * Forwards loading, search clicks and list scrolling to CloudPhoneTimeRecordViewModel, which is
 * set as DataContext and given this view.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>计时云手机下机记录（搜索、滚动分页）</summary>
public partial class CloudPhoneTimeRecordView : UserControl
{
    public CloudPhoneTimeRecordViewModel ViewModel { get; }

    public CloudPhoneTimeRecordView(CloudPhoneTimeRecordViewModel vm)
    {
        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }

    private void CloudPhoneTimeRecordView_Loaded(object sender, RoutedEventArgs e) => ViewModel.Loaded();

    private void Search_Click(object sender, RoutedEventArgs e) => ViewModel.Search();

    /// <summary>
    /// The full ScrollChangedEventArgs are passed on so the view model can read offsets and extents
    /// to decide when to fetch the next page.
    /// </summary>
    private void List_ScrollChanged(object sender, ScrollChangedEventArgs e) => ViewModel.ScrollChanged(e);
}
