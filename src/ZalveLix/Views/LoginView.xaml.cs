/*
 * Hosts the login window with its own LoginViewModel and forwards nearly every input to it. A
 * button's Tag or IsRegister chooses which login, code request or register/reset action runs.
 * Password boxes push their text because PasswordBox.Password cannot be bound. Phone, password and
 * code input passes through preview handlers that see each keystroke before the box does.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Models;
using ZalveLix.ViewModels;

namespace ZalveLix.Views
{
    /// <summary>登录窗口：账号/验证码登录、扫码、微信/QQ、注册、找回密码、重新激活与新设备验证</summary>
    public partial class LoginView : Window
    {
        public LoginViewModel VM { get; }

        public LoginView()
        {
            VM = new LoginViewModel { View = this };
            DataContext = VM;
            InitializeComponent();
            // pb1, pb2 and pb3 are handed over on Loaded, once the markup has created them.
            Loaded += (s, e) => VM.Loaded(pb1, pb2, pb3);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => VM.WindowMove(this);

        private void Close_Click(object sender, RoutedEventArgs e) => VM.Close();

        /// <summary>
        /// The clicked element's Tag picks the login kind. It must be a string or null, otherwise
        /// the cast throws.
        /// </summary>
        private void Login_Click(object sender, RoutedEventArgs e) => VM.Login((string)((FrameworkElement)sender).Tag);

        private void RegisterOrReset_Click(object sender, RoutedEventArgs e) => VM.Login(VM.IsRegister ? "5" : "6");

        private void RefreshQrCode_Click(object sender, RoutedEventArgs e) => VM.LoadQrCode();

        private void LoginReturn_Click(object sender, RoutedEventArgs e) => VM.LoginReturn();

        /// <summary>
        /// Tag must hold an integer string, or int.Parse throws. Registration and reset instead use
        /// the fixed value 2 or 6, chosen by IsRegister.
        /// </summary>
        private void GetVerifyCode_Click(object sender, RoutedEventArgs e) => VM.GetVerifyCode(int.Parse((string)((FrameworkElement)sender).Tag));

        private void GetRegisterOrResetCode_Click(object sender, RoutedEventArgs e) => VM.GetVerifyCode(VM.IsRegister ? 2 : 6);

        private void ForgotPassword_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VM.ForgotPassword();
            // Marking the press handled stops it bubbling further, here and in Logon below, so
            // ancestor handlers such as the window drag don't also run.
            e.Handled = true;
        }

        private void Logon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VM.Logon();
            e.Handled = true;
        }

        private void Agreement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => VM.OpenAgreement(e);

        private void Users_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection leaves SelectedItem null, so nothing is sent.
            if (((ListBox)sender).SelectedItem is UserModel user)
                VM.UserItemSelected(user);
        }

        private void PwdViewShow_Click(object sender, RoutedEventArgs e) => VM.PwdViewShowChanged();

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e) => VM.PasswordBoxChanged(e);

        /// <summary>注册与找回密码只有密码框（登录页的明文切换不影响它们）</summary>
        private void NewPassword_PasswordChanged(object sender, RoutedEventArgs e) => VM.Password = ((PasswordBox)sender).Password;

        /// <summary>明文框收起时（如在注册页）不回写密码框</summary>
        private void Password_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (((TextBox)sender).IsVisible)
                VM.PasswordTextChanged(e);
        }

        private void Text_PreviewKeyDown(object sender, KeyEventArgs e) => VM.PreviewKeyDown(e);

        private void Phone_PreviewTextInput(object sender, TextCompositionEventArgs e) => VM.PhonePreviewTextInput(e);

        private void Password_PreviewTextInput(object sender, TextCompositionEventArgs e) => VM.PasswordPreviewTextInput(e);

        private void Code_PreviewTextInput(object sender, TextCompositionEventArgs e) => VM.CodePreviewTextInput(e);
    }
}
