using System.Windows;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>RenewalView 的事件：把点选转给 RenewalViewModel</summary>
public partial class RenewalView
{
    /// <summary>
    /// This throws if DataContext is not a RenewalViewModel, and every handler below goes through
    /// it.
    /// </summary>
    private RenewalViewModel VM => (RenewalViewModel)DataContext;

    /// <summary>
    /// Returns the sender's DataContext as T. It is null when the sender is not a FrameworkElement
    /// or its context is of another type.
    /// </summary>
    private static T Item<T>(object sender) where T : class => (sender as FrameworkElement)?.DataContext as T;

    private void RenewalView_Loaded(object sender, RoutedEventArgs e)
    {
        // Loaded fires again whenever the view re-enters the tree. This check keeps VM.Loaded from
        // running twice for the same view.
        if (VM.View == this) return;
        VM.View = this;
        VM.Loaded();
    }

    private void MealType_Click(object sender, RoutedEventArgs e) => VM.MealInfoChecked(Item<PhoneMealConfigure>(sender));

    /// <summary>
    /// The sender's DataContext must be an AndroidVersionViewModel, because Version is read without
    /// a null check.
    /// </summary>
    private void Android_Click(object sender, RoutedEventArgs e) => VM.AndroidVersion(Item<AndroidVersionViewModel>(sender).Version);

    private void AllSelect_Click(object sender, RoutedEventArgs e) => VM.AllSelectMouseDow();

    private void Except3day_Click(object sender, RoutedEventArgs e) => VM.ExpiredLessThan3Day();

    private void Phone_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) => VM.ItemPhoneMouseDown(Item<PhoneItemViewModel>(sender));

    private void Group_Click(object sender, RoutedEventArgs e) => VM.GroupStateChanged(Item<PhoneGroupViewModel>(sender));

    private void Meal_Click(object sender, RoutedEventArgs e) => VM.ItemMealMouseDown(Item<MealModel.MealInfo>(sender));

    private void MealBatch_Click(object sender, RoutedEventArgs e) => VM.ItemMealBatchMouseDown(Item<MealBatchPurchaseModel>(sender));

    private void Buy_Click(object sender, RoutedEventArgs e) => VM.Buy();
}
