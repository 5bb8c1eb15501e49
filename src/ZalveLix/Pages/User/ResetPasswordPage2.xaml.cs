using System;
using System.Windows;
using System.Windows.Controls;
using Serilog;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.User
{
    /// <summary>Sets a new password once the bound e-mail was verified (UpdatePhone3), then logs out.</summary>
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
            if (!txtPassword1.Password.IsPassword8_16())
            {
                xError.Text = "密码支持8-16个字符，大小写字母、数字的任意组合";
                return;
            }
            if (txtPassword1.Password != txtPassword2.Password)
            {
                xError.Text = "两次输入的密码不一致";
                return;
            }
            xError.Text = "";
            btnOk.IsEnabled = false;
            try
            {
                var pwd = await V.GetRsaPassword(txtPassword1.Password);
                var result = (await Http.PutAsync(ApiUri.UserPasswordBackEncryption, new { phone, password = pwd, code }.Json(), V.AuthorizationHeader)).Json<ApiResult>();
                if (result?.IsSuccess == true)
                {
                    (UI.GetTag(this) as Window)?.Close();
                    VToastBox.Show(V.MainWindow, "修改成功！", 60, 170, 2000, VToastState.Success);
                    V.MainWindow.VM.ForceLogout();
                    return;
                }
                xError.Text = result?.msg ?? "修改失败";
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(ResetPasswordPage2));
                xError.Text = "网络异常,请检查你的网络是否正常!";
            }
            btnOk.IsEnabled = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (UI.GetTag(this) as Window)?.Close();
        }
    }
}
