/*
 * Window for changing the account's phone number: the user enters a number, requests a
 * verification code, types the six-digit code and confirms. The code button is enabled by
 * txtPhone_TextChanged and then locked by a 60-second countdown, and both compare against the same
 * idle label text. OK is enabled only while CheckCode passes. Confirming first asks the server to
 * check the code and only then posts the new number as the bound account.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.Extensions;
using System.Text.RegularExpressions;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.User
{
    /// <summary>
    /// UpdatePhone.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePhone : Window
    {
        public PersonalInfoModel Personal;
        public UpdatePhone()
        {
            InitializeComponent();
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Cancel reuses the close-icon handler; passing null arguments works because that handler
        /// ignores them.
        /// </summary>
        private void btnCanel_Click(object sender, RoutedEventArgs e)
        {
            Image_MouseLeftButtonDown(null, null);
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private async void vCode_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Countdown seconds, captured by the timer callback and by the failure branch, which
            // sets it to 0 so the next tick restores the button.
            int ms = 60;
            // Started before the request so the label changes at once. With ms at 60 the first
            // tick shows 60s, the count reaches 0 after 60 ticks, and the tick after that stops
            // the timer and restores the idle label, enabled state and colour.
            VTimer.Timer(1000, x =>
            {
                if (ms <= 0)
                {
                    x.Stop();
                    vCode.Content = $"获取验证码";
                    vCode.IsEnabled = true;
                    vCode.Foreground = "#0886F5".Brush<SolidColorBrush>();
                    return;
                }
                vCode.Content = $"{ms--}s后重新获取";
            });
            string json = await Http.PostAsync(ApiUri.VCodePhone, new { type = "modify_phone", phone = txtPhone.Text }.ToJson(), V.AuthorizationHeader);
            ApiResult result = json.Json<ApiResult>();
            // A null result and a false IsSuccess are both treated as failure.
            if (result?.IsSuccess != true)
            {
                ms = 0;
                VToastBox.Show(this, result?.msg ?? "失败");
                return;
            }
            VToastBox.Show(this, "验证码已发送");
            vCode.IsEnabled = false;
            vCode.Foreground = "#B4DCFF".Brush<SolidColorBrush>();
        }
        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ApiResult data = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheck, new { type = "modify_phone", phone = txtPhone.Text, code = txtCode.Text }.ToJson(), V.AuthorizationHeader);//验证验证码是否正确

            if (!data.IsSuccess)
            {
                VToastBox.Show(data.msg);
                return;
            }
            // Reached only after the code check passed. Its message, or the fallback, is shown
            // either way, but the window closes only if this call also succeeds.
            string json = await Http.PostAsync(ApiUri.UserNotify, new { account = txtPhone.Text, type = "phone" }.ToJson(), V.AuthorizationHeader);//成功进行绑定
            ApiResult result = json.Json<ApiResult>();

            VToastBox.Show($"{result?.msg ?? "失败"}");
            if (result?.IsSuccess == true)
            {
                this.Close();
            }
        }

        private void txtPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Comparing with the idle label keeps the button disabled while a countdown runs, even
            // once the number becomes valid.
            if (txtPhone.Text.Length > 0 && txtPhone.Text.IsPhone() && vCode.Content.ToString() == "获取验证码")
            {
                vCode.IsEnabled = true;
                vCode.Foreground = "#0886F5".Brush<SolidColorBrush>();
            }
            else
            {
                vCode.IsEnabled = false;
                vCode.Foreground = "#B4DCFF".Brush<SolidColorBrush>();
            }
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnOk.IsEnabled = CheckCode();
        }
        private bool CheckCode()
        {
            Regex reg = new Regex(@"^\d{6}$");
            return reg.IsMatch(txtCode.Text);
        }

        private void txtPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            // Blocks typing once eleven characters are present, unless a non-blank selection would
            // be replaced; non-numeric input is blocked separately below.
            if (string.IsNullOrWhiteSpace(txtPhone.SelectedText) && txtPhone.Text.Length == 11)
            {
                e.Handled = true;
            }
            if (!e.Text.IsNumber())
            {
                e.Handled = true;
            }
        }
    }
}
