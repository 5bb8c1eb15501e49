/*
 * Final step of a password reset: the page keeps the phone and code it was built with and shows
 * the phone formatted by GetStarEmail. OK hands the two password boxes, the error text and the
 * button to ResetPassword.PutNewPassword, together with the session authorization header. Only
 * when that returns true does the page close its window, show a toast on the main window and call
 * ForceLogout.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.User
{
    /// <summary>验证绑定邮箱后（UpdatePhone3）设置新密码，然后退出登录</summary>
    public partial class ResetPasswordPage2 : Page
    {
        private readonly string phone;
        private readonly string code;

        public ResetPasswordPage2(string phone, string code)
        {
            this.phone = phone;
            this.code = code;
            InitializeComponent();
            xPhone.Text = phone.GetStarEmail();
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The hosting window is found through the attached UI Tag; if no Window is stored
            // there, the close is skipped but the toast and logout still run.
            if (await ResetPassword.PutNewPassword(txtPassword1, txtPassword2, xError, btnOk, phone, code, V.AuthorizationHeader, nameof(ResetPasswordPage2)))
            {
                (UI.GetTag(this) as Window)?.Close();
                VToastBox.Show(V.MainWindow, "修改成功！", 60, 170, 2000, VToastState.Success);
                V.MainWindow.VM.ForceLogout();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (UI.GetTag(this) as Window)?.Close();
        }
    }
}
