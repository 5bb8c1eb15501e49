/*
 * Code-behind for batch purchase. Unlike the other views, it creates its own BuyBatchViewModel.
 * Load and unload are forwarded so the view model can start and stop its work. Option clicks pass
 * the clicked item's DataContext through Item<T>. The quantity box's input, key and focus events
 * are passed on raw, so the view model does the filtering and correction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>批量购买云手机（BuyBatchViewModel）</summary>
public partial class BuyBatchView : UserControl
{
    public BuyBatchViewModel ViewModel { get; }

    public BuyBatchView()
    {
        DataContext = ViewModel = new BuyBatchViewModel();
        ViewModel.View = this;
        InitializeComponent();
    }

    /// <summary>
    /// Returns null when the sender is not a FrameworkElement or its context is not the expected
    /// type.
    /// </summary>
    private static T Item<T>(object sender) where T : class => (sender as FrameworkElement)?.DataContext as T;

    private void BuyBatchView_Loaded(object sender, RoutedEventArgs e) => ViewModel.Loaded();

    /// <summary>
    /// Unloaded is forwarded so the view model can release what Loaded started.
    /// </summary>
    private void BuyBatchView_Unloaded(object sender, RoutedEventArgs e) => ViewModel.Unloaded();

    private void MealType_Click(object sender, RoutedEventArgs e) => ViewModel.MealInfo_Checked(Item<PhoneMealConfigure>(sender));

    private void Android_Click(object sender, RoutedEventArgs e) => ViewModel.AndroidVersion_Checked(Item<AndroidVersionViewModel>(sender));

    private void Meal_Click(object sender, RoutedEventArgs e) => ViewModel.ItemMealMouseDown(Item<MealModel.MealInfo>(sender));

    private void MealCount_Click(object sender, RoutedEventArgs e) => ViewModel.MealCount_Checked(Item<MealBatchPurchaseModel>(sender));

    private void NumberUp_Click(object sender, RoutedEventArgs e) => ViewModel.NumberUp();

    private void NumberDown_Click(object sender, RoutedEventArgs e) => ViewModel.NumberDown();

    /// <summary>
    /// The raw event args are passed on so the view model can set Handled and reject input.
    /// </summary>
    private void Number_PreviewTextInput(object sender, TextCompositionEventArgs e) => ViewModel.Number_PreviewTextInput(e);

    private void Number_PreviewKeyDown(object sender, KeyEventArgs e) => ViewModel.Number_PreviewKeyDown(e);

    private void Number_LostFocus(object sender, RoutedEventArgs e) => ViewModel.TextBox_LostFocus(e);

    private void Buy_Click(object sender, RoutedEventArgs e) => ViewModel.BuyPhone();
}
