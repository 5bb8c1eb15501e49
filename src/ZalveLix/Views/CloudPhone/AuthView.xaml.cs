/*
 * Code-behind that forwards each control event of the authorization page to AuthViewModel. Row
 * handlers use Item<T> to pass the clicked element's DataContext, such as a group, phone or
 * record. On load it takes over a default id from Auth, picks the tab by IndexPage, then starts
 * loading.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Models;
using ZalveLix.Pages.CloudPhone;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>云手机授权与授权记录（AuthViewModel）</summary>
public partial class AuthView : UserControl
{
    public AuthViewModel ViewModel { get; }

    public AuthView(AuthViewModel vm)
    {
        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }

    /// <summary>
    /// Returns null when the sender is not a FrameworkElement or its context is not a T.
    /// </summary>
    private static T Item<T>(object sender) where T : class => (sender as FrameworkElement)?.DataContext as T;

    private void AuthView_Loaded(object sender, RoutedEventArgs e)
    {
        // An id already set on AuthViewModel is kept; otherwise it comes from Auth. Auth's id is
        // then reset to 0 so it is used only once.
        if (AuthViewModel.DefaultId == 0) AuthViewModel.DefaultId = Auth.DefaultId;
        Auth.DefaultId = 0;
        (ViewModel.IndexPage == 3 ? ReportRadio : SetRadio).IsChecked = true;
        ViewModel.Loaded();
    }

    private void SetRadio_Click(object sender, RoutedEventArgs e) => ViewModel.SetChecked();

    private void ReportRadio_Click(object sender, RoutedEventArgs e) => ViewModel.ReportChecked();

    private void BuyPhone_Click(object sender, RoutedEventArgs e) => ViewModel.BuyPhone();

    private void SelectAll_Click(object sender, RoutedEventArgs e) => ViewModel.SelectAllClick();

    private void Group_Click(object sender, RoutedEventArgs e) => ViewModel.GroupCheckChanged(Item<MultiWinMonitorGroupViewModel>(sender));

    private void Phone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.PhoneItemClick(Item<PhoneItemViewModel>(sender));

    /// <summary>
    /// The password is copied here because PasswordBox.Password cannot be bound.
    /// </summary>
    private void Password_Changed(object sender, RoutedEventArgs e) => ViewModel.Password = txtPwd.Password;

    private void Password_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => ViewModel.SetSecondaryPassword();

    private void Submit_Click(object sender, RoutedEventArgs e) => ViewModel.SubmitAuth();

    private void Search_Click(object sender, RoutedEventArgs e) => ViewModel.SearchClick();

    private void AuthType_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.AuthTypePopupOpen();

    /// <summary>
    /// The auth type is passed as the radio button's content text. The cast throws if the sender is
    /// not a RadioButton.
    /// </summary>
    private void AuthType_Click(object sender, RoutedEventArgs e) => ViewModel.AuthTypeChanged($"{((RadioButton)sender).Content}");

    private void Detail_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.ViewAuthDetail(Item<AuthRecordModel>(sender));

    private void Revoke_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.RevokeAuth(Item<AuthRecordModel>(sender));
}
