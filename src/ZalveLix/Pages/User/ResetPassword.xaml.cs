using System;
using System.Windows;
using Serilog;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.User
{
    /// <summary>Sets a new password for an account whose e-mail code was checked ("passwd_back"); IsOK tells success.</summary>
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
                var result = (await Http.PutAsync(ApiUri.UserPasswordBackEncryption, new { phone = Phone, password = pwd, code = Code }.Json())).Json<ApiResult>();
                if (result?.IsSuccess == true)
                {
                    IsOK = true;
                    VToastBox.Show(Owner ?? this, "修改成功！", 60, 170, 2000, VToastState.Success);
                    Close();
                    return;
                }
                xError.Text = result?.msg ?? "修改失败";
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(ResetPassword));
                xError.Text = "网络异常,请检查你的网络是否正常!";
            }
            btnOk.IsEnabled = true;
        }
    }
}
