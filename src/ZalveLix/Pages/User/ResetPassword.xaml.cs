/*
 * Password reset window. The caller sets Phone and Code and shows it, then reads IsOK afterwards.
 * PutNewPassword is shared and internal: it validates the two boxes, encrypts the password, PUTs
 * phone, password and code, and reports failures in the given TextBlock.
 */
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
    /// <summary>找回密码：邮箱验证码校验后设置新密码（passwd_back），IsOK 为是否成功</summary>
    public partial class ResetPassword : Window
    {
        public string Phone { get; set; }
        public string Code { get; set; }
        public bool IsOK { get; private set; }

        public ResetPassword(string title, string btnText)
        {
            InitializeComponent();
            Title = title;
            btnOk.Content = btnText;
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // No extra headers here; the class name is passed as the log source.
            if (await PutNewPassword(txtPassword1, txtPassword2, xError, btnOk, Phone, Code, null, nameof(ResetPassword)))
            {
                IsOK = true;
                // The toast goes to Owner when there is one, because this window closes right
                // away.
                VToastBox.Show(Owner ?? this, "修改成功！", 60, 170, 2000, VToastState.Success);
                Close();
            }
        }

        /// <summary>校验两次输入后用验证码提交新密码，失败信息显示在 error</summary>
        internal static async Task<bool> PutNewPassword(PasswordBox password1, PasswordBox password2, TextBlock error, Button ok, string phone, string code, Dictionary<string, string> headers, string source)
        {
            // Checks the format first, then that both entries match; either failure returns
            // without any request.
            if (!password1.Password.IsPassword8_16())
            {
                error.Text = "密码支持8-16个字符，大小写字母、数字的任意组合";
                return false;
            }
            if (password1.Password != password2.Password)
            {
                error.Text = "两次输入的密码不一致";
                return false;
            }
            error.Text = "";
            // Disabled during the request to stop repeat submits. It is re-enabled only on
            // failure, because on success the caller closes the window.
            ok.IsEnabled = false;
            try
            {
                // The password is RSA-encrypted with V.GetRsaPassword before it is sent.
                var pwd = await V.GetRsaPassword(password1.Password);
                // The body is JSON with phone, password and code. The headers may be null.
                var result = (await Http.PutAsync(ApiUri.UserPasswordBackEncryption, new { phone, password = pwd, code }.Json(), headers)).Json<ApiResult>();
                if (result?.IsSuccess == true)
                    return true;
                // Shows the server's msg, or a default when the response or its msg is null.
                error.Text = result?.msg ?? "修改失败";
            }
            catch (Exception ex)
            {
                Log.Error(ex, source);
                error.Text = "网络异常,请检查你的网络是否正常!";
            }
            ok.IsEnabled = true;
            return false;
        }
    }
}
