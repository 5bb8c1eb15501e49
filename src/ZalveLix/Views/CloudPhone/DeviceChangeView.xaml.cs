/*
 * Drives the device-change form. The constructor links DeviceChangeViewModel both ways and gives
 * it a callback for showing agreement HTML. Every control event is forwarded, with list items
 * passed as the objects they are bound to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>更换设备：目标套餐、数据同步、更换原因</summary>
public partial class DeviceChangeView : UserControl
{
    public DeviceChangeViewModel ViewModel { get; }

    public DeviceChangeView(DeviceChangeViewModel vm)
    {
        DataContext = ViewModel = vm;
        vm.View = this;
        // The lambda reads xAgreement only when it is invoked, so it may be assigned before
        // InitializeComponent but must not run until the markup has loaded. Null or empty HTML is
        // sent as a single space.
        vm.LoadHtml = html => xAgreement.NavigateToString(string.IsNullOrEmpty(html) ? " " : html);
        InitializeComponent();
    }

    /// <summary>
    /// Returns the clicked element's DataContext as T. When the sender is not a FrameworkElement,
    /// or its DataContext is another type, the result is null and the view model receives null.
    /// </summary>
    private static T Item<T>(object sender) where T : class => (sender as FrameworkElement)?.DataContext as T;

    private void DeviceChangeView_Loaded(object sender, RoutedEventArgs e) => ViewModel.Loaded();

    private void Close_Click(object sender, RoutedEventArgs e) => ViewModel.Close();

    private void Vip_Click(object sender, RoutedEventArgs e) => ViewModel.VipSelected(Item<MealIconInfoViewModel>(sender));

    private void Android_Click(object sender, RoutedEventArgs e) => ViewModel.AndroidVersionSelected(Item<AndroidVersionViewModel>(sender));

    private void OpenOption_Click(object sender, RoutedEventArgs e) => ViewModel.OpenOptionPopup();

    private void Order_Click(object sender, RoutedEventArgs e) => ViewModel.OrderPhone();

    private void AllChecked_Click(object sender, RoutedEventArgs e) => ViewModel.AllCheckedClick();

    private void Phone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.PhoneItemSelected(Item<PhoneItemViewModel>(sender));

    private void Group_Click(object sender, RoutedEventArgs e) => ViewModel.GroupStateChanged(Item<PhoneGroupViewModel>(sender));

    private void Meal_Click(object sender, RoutedEventArgs e) => ViewModel.MealItemSelected(Item<ChangePackageModel.MealUpgradeProductVO>(sender));

    private void NoSync_Click(object sender, RoutedEventArgs e) => ViewModel.RdoSyncData(1);

    private void Sync_Click(object sender, RoutedEventArgs e) => ViewModel.RdoSyncData(2);

    private void Reason_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.ReasonForReplacementOpenPopup(e);

    private void Reason_Click(object sender, RoutedEventArgs e)
    {
        var button = (Button)sender;
        // Each reason button's Tag must hold an integer string. A Tag of "3" gives 3, while a
        // missing Tag interpolates to an empty string and int.Parse throws.
        ViewModel.ReasonForReplacementSelected($"{button.Content}", int.Parse($"{button.Tag}"));
    }

    private void Ok_Click(object sender, RoutedEventArgs e) => ViewModel.OkChange();
}
