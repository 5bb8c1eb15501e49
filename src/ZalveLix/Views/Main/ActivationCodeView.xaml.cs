/*
 * Runs a two-step code redemption form on ActivationCodeViewModel. First the user picks a group,
 * plan type and devices and goes on with Next; then codes are edited in one rich text box while
 * results appear in another. The view gives the model lazy access to both documents and forwards
 * clicks, passing cards and plan items as their bound objects.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main;

/// <summary>批量兑换激活码（新增设备或续费设备，逐行结果）</summary>
public partial class ActivationCodeView : UserControl
{
    internal ActivationCodeViewModel ViewModel { get; }

    internal ActivationCodeView(ActivationCodeViewModel vm)
    {
        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
        vm.GetCodeFlowDocument = () => rtbCode.Document;
        // The getters read the current Document on each call. They are set only after
        // InitializeComponent, so the view model must not call them while the markup is still
        // loading.
        vm.GetStateFlowDocument = () => rtbState.Document;
    }

    /// <summary>
    /// Returns null when the sender is not a FrameworkElement or its DataContext isn't T, and that
    /// null is passed on.
    /// </summary>
    private static T Item<T>(object sender) where T : class => (sender as FrameworkElement)?.DataContext as T;

    private void ActivationCodeView_Loaded(object sender, RoutedEventArgs e) => ViewModel.Loaded();

    private void Group_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.OpenGroupPopup();

    private void GroupItem_Click(object sender, RoutedEventArgs e) => ViewModel.GroupItemClick(e);

    private void MealType_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.OpenMealTypePopup();

    private void MealTypeItem_Click(object sender, RoutedEventArgs e) => ViewModel.MealTypeItemClick(Item<MealIconInfoModel>(sender));

    private void Expiring_Click(object sender, RoutedEventArgs e) => ViewModel.SetExpiring();

    private void AllSelected_Click(object sender, RoutedEventArgs e) => ViewModel.ChbAllSelected();

    private void Card_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.ItemSelected(Item<PhoneItemViewModel>(sender));

    private void Next_Click(object sender, RoutedEventArgs e) => ViewModel.ToRenewal();

    private void Code_TextChanged(object sender, TextChangedEventArgs e) => ViewModel.EditableRichTextBoxTextChanged();

    private void Back_Click(object sender, RoutedEventArgs e) => ViewModel.BackRenewal();

    private void Clear_Click(object sender, RoutedEventArgs e) => ViewModel.ClearAll();

    private void RemoveError_Click(object sender, RoutedEventArgs e) => ViewModel.RemoveErrorCodes();

    private void CopyError_Click(object sender, RoutedEventArgs e) => ViewModel.CopyErrorCodes();

    private void UseCode_Click(object sender, RoutedEventArgs e) => ViewModel.UseCode();
}
