/*
 * Drives the page for binding a new email address. Each keystroke in the email box rechecks its
 * format, shows or hides the format error and enables the send-code button only when the address
 * is valid and no countdown is running. Sending posts the address and starts a 60-second countdown
 * on the button; Bind posts the address with the six-digit code, then posts the new address to the
 * user-notify endpoint. On success the main window's user information is refreshed, the hosting
 * window closes and an image toast appears. Server messages are routed to the email error label or
 * the code error label by keyword.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ZalveLix.Foundation.Extensions;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.User
{
    /// <summary>
    /// UpdateEmail.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateEmail : Page
    {
        /// <summary>
        /// Hosting window, read from the page's tag on Loaded; it is null before then, hence the ?.
        /// calls.
        /// </summary>
        Window PWindow;
        public UpdateEmail()
        {
            InitializeComponent();
            // The paste handler below cancels any paste of anything but 1 to 6 digits, judging the
            // pasted string only.
            Loaded += UpdateEmail_Loaded;

            //只能输入数字
            DataObject.AddPastingHandler(txtCode, (s, e) =>
            {
                //判断Text是否为6位及以下纯数字，如果不是
                if (!Regex.IsMatch(e.DataObject.GetData(typeof(string)).ToString(), "^[0-9]{1,6}$"))
                {
                    //令粘贴内容失败
                    e.CancelCommand();
                }
            });

            txtCode.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.ImeProcessed) { e.Handled = true; }
            };

            txtCode.PreviewTextInput += delegate (object sender, TextCompositionEventArgs e)
            {
                // Each typed character must be a single digit, otherwise it is dropped.
                if (!Regex.IsMatch(e.Text, "^[0-9]$"))
                    e.Handled = true;
            };
        }

        private void UpdateEmail_Loaded(object sender, RoutedEventArgs e)
        {
            PWindow = ZalveLix.UI.GetTag(this) as Window;
        }

        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private async void btnVCode_Click(object sender, MouseButtonEventArgs e)
        {
            // An invalid address disables the button and returns before any countdown starts.
            if (!CheckEmail())
            {
                btnVCode.IsEnabled = false;
                return;
            }

            //重发验证码
            const double Interval = 1000;
            // Ticks every 1000 ms from 60, showing 59s down to 0s in grey; the tick after 0s stops
            // the timer and restores the blue idle label.
            var ms = 60;
            VTimer.Timer(Interval, x =>
            {
                if (ms <= 0)
                {
                    x.Stop();
                    btnVCode.Text = "获取验证码";
                    btnVCode.IsEnabled = true;
                    btnVCode.Foreground = "#3666F2".Brush();
                }
                else
                {
                    btnVCode.Text = $"{--ms}s后重试";
                    btnVCode.Foreground = "#999999".Brush();
                }
            });

            //发送验证码
            ApiResult api = await Http.PostAsync<ApiResult>(ApiUri.VCodeEmail,
                "{\"type\": \"common\",\"newEmail\": \"" + txtEmail.Text + "\"}");
            if (!api.IsSuccess)
            {
                // Zeroing ms ends the countdown on the next tick, so the user can resend at once.
                ms = 0;
                // Messages containing either keyword belong to the address and go under the email
                // box; any other message goes under the code box.
                if (api.msg.Contains("隔") || api.msg.Contains("绑定"))
                {
                    xError1.Visibility = Visibility.Visible;
                    xError1.Content = api.msg;
                }
                else
                {
                    xError2.Visibility = Visibility.Visible;
                    xError2.Content = api.msg;
                }
            }
            else
            {
                VToastBox.Show(PWindow, "验证码已发送", 60, 170, 2000, VToastState.Success);
                // Disabled only on success; the countdown's final tick re-enables it.
                btnVCode.IsEnabled = false;
            }
        }

        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(txtEmail, true);//文本显示
            var result = CheckEmail();
            // The error is hidden first and shown again only if the format still fails, so it
            // always matches the current text.
            xError1.Visibility = Visibility.Hidden;
            #region 输入邮箱格式正确
            if (!result)
            {
                xError1.Visibility = Visibility.Visible;
                xError1.Content = "邮箱格式不正确";
            }
            #endregion
            // The send button is idle only while its text equals the label the timer restores;
            // during a countdown it reads like "42s后重试", so typing keeps it disabled.
            if (result && btnVCode.Text == "获取验证码")
            {
                btnVCode.IsEnabled = true;
            }
            else
            {
                btnVCode.IsEnabled = false;
            }
            UpdateLoginButton();
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(txtCode, true);//文本显示

            UpdateLoginButton();
        }
        private bool CheckEmail()
        {
            return txtEmail.Text.IsEmail();
        }

        private bool CheckCode()
        {
            var reg = new Regex(@"^\d{6}$");
            return reg.IsMatch(txtCode.Text);
        }
        private void UpdateLoginButton()
        {
            // Bind needs both a valid address and a six-digit code, and enabling it clears both
            // error labels.
            if (CheckEmail() && CheckCode())
            {
                xError1.Visibility = Visibility.Hidden;
                xError2.Visibility = Visibility.Hidden;
                btnBind.IsEnabled = true;
            }
            else
            {
                btnBind.IsEnabled = false;
            }

        }

        private async void btnBind_Click(object sender, RoutedEventArgs e)
        {
            ApiResult api = await Http.PostAsync<ApiResult>(ApiUri.VCodeEmailCheck,
                new { type = "common", newEmail = txtEmail.Text, code = txtCode.Text }.Json(),
                V.AuthorizationHeader);
            if (!api.IsSuccess)
            {
                // Same keyword routing as the send handler.
                if (api.msg.Contains("隔") || api.msg.Contains("绑定"))
                {
                    xError1.Visibility = Visibility.Visible;
                    xError1.Content = api.msg;
                }
                else
                {
                    xError2.Visibility = Visibility.Visible;
                    xError2.Content = api.msg;
                }
            }
            else
            {
                // The check passed, so the new address is reported to the notify endpoint with
                // type "email"; on failure the window stays open.
                api = (await Http.PostAsync(ApiUri.UserNotify,
                   new { account = txtEmail.Text, type = "email" }.ToJson(),
                    V.AuthorizationHeader)).Json<ApiResult>();

                if (!(api?.IsSuccess ?? false))
                {
                    // The toast shows the server message or a fallback, followed by "！"; its state
                    // is Error only when the message contains "错误", otherwise None, including when
                    // the result is null.
                    VToastBox.Show($"{api?.msg ?? "失败"}！" ,api?.msg?.Contains("错误") ?? false ? VToastState.Error : VToastState.None);
                }
                else
                {
                    // Refreshes the main window's user information and then closes this window, so
                    // the image toast is shown on the main window instead.
                    V.MainWindow.VM.MyInformation();
                    PWindow?.Close();
                    VToastBox.Show(V.MainWindow, new BitmapImage(new Uri("pack://application:,,,/Resource/Images/EmailToastSuccess.png")), 244, 60);
                }
            }
        }

        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;
            // The clear icon's Tag holds the TextBox it empties; the text change then updates both
            // buttons.
            if (image.Tag is TextBox)
            {
                (image.Tag as TextBox).Text = "";
            }
        }

        private void ClearVisibility(Control sender, bool Vis)
        {
            int textLength = 0;
            if (sender is TextBox)
            {
                textLength = (sender as TextBox).Text.Length;
            }
            var image = sender.Tag as Image;

            // The icon shows only for a non-empty TextBox when Vis is true; anything else
            // collapses it, and Tag must hold an Image.
            if (textLength > 0 && Vis)
                image.Visibility = Visibility.Visible;
            else
                image.Visibility = Visibility.Collapsed;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            PWindow?.Close();
        }

        #region 事件
        #region 登录名输入框
        private void txtEmail_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus shows the clear icon if there is text, and LostFocus hides it, so the icon
            // appears only in the focused box.
            ClearVisibility(txtEmail, true);
        }

        private void txtEmail_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtEmail, false);
        }
        #endregion

        #region 验证码输入框
        private void txtCode_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtCode, true);
        }

        private void txtCode_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtCode, false);
        }
        #endregion      

        #endregion
    }
}
