/*
 * Builds its own UserSecondaryPasswordViewModel in the field initializer, which runs before the
 * constructor links it to this view. Both password boxes push their text on every change because
 * PasswordBox.Password cannot be bound, and the code button passes itself to GetCode.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main
{
    /// <summary>用邮箱验证码设置二级密码（转移/授权）</summary>
    public partial class UserSecondaryPasswordView : UserControl
    {
        private readonly UserSecondaryPasswordViewModel vm = new();

        public UserSecondaryPasswordView()
        {
            vm.View = this;
            DataContext = vm;
            InitializeComponent();
        }

        private void GetCode_Click(object sender, RoutedEventArgs e) => vm.GetCode((Button)sender);

        private void Password1_PasswordChanged(object sender, RoutedEventArgs e) => vm.SetPassword1(((PasswordBox)sender).Password);

        private void Password2_PasswordChanged(object sender, RoutedEventArgs e) => vm.SetPassword2(((PasswordBox)sender).Password);

        private void Ok_Click(object sender, RoutedEventArgs e) => vm.Ok();

        private void Close_Click(object sender, RoutedEventArgs e) => vm.Close();
    }
}
