/*
 * Runs the account-deactivation page: the signed-in user's masked phone number is shown, an SMS
 * code is requested as soon as the page loads, and the typed code gates the OK button. The code
 * box takes digits only, through paste, key and text-input filters, and OK is enabled only for
 * exactly six digits. OK first has the server check the code, then asks the user to confirm, then
 * submits the deactivation request, closes the hosting window and forces a logout. Server errors
 * are shown in xError2.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Foundation.Extensions;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.User
{
    /// <summary>
    /// UnUserPhone.xaml 的交互逻辑
    /// </summary>
    public partial class UnUserPhone : System.Windows.Controls.Page
    {
        /// <summary>
        /// Hosting window, read from the page's tag on Loaded; it owns the dialogs and is what
        /// cancel and success close, and it is null until Loaded runs, hence the ?. calls.
        /// </summary>
        Window pwindow;
        public UnUserPhone()
        {
            InitializeComponent();
            // The hosting window is only fetched in Loaded; the paste handler added next cancels
            // any paste whose text is not 1 to 6 digits, judging the pasted string alone, not the
            // box's resulting text.
            Loaded += UnUserPhone_Loaded;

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
                // Swallowing IME-processed keys keeps an input method from composing text into the
                // box past the digit filter below.
                if (e.Key == Key.ImeProcessed) { e.Handled = true; }
            };

            txtCode.PreviewTextInput += delegate (object sender, TextCompositionEventArgs e)
            {
                // Each typed character must be a single digit, otherwise the input is marked
                // handled and dropped.
                if (!Regex.IsMatch(e.Text, "^[0-9]$"))
                    e.Handled = true;
            };
        }


        private void UnUserPhone_Loaded(object sender, RoutedEventArgs e)
        {
            pwindow = ZalveLix.UI.GetTag(this) as Window;
            xphone.Text = V.User.phoneNumber.GetStarPhone();
            // Calls the send handler directly with null event args, which it never reads, so a
            // code goes out as soon as the page opens.
            btnVCode_Click(btnVCode, null);
        }

        private async void btnVCode_Click(object sender, MouseButtonEventArgs e)
        {
            const double Interval = 1000;
            // Countdown: ticks every 1000 ms from 60; each tick pre-decrements, so tick 1 shows
            // 59s and tick 60 shows 0s, and tick 61 sees ms <= 0, stops the timer and restores the
            // button.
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
                }
            });

            btnVCode.Foreground = "#999999".Brush();
          
            //发送验证码
            ApiResult api = (await Http.PostAsync(ApiUri.VCodePhone,
                new { type = "logout_user", phone = V.User.phoneNumber }.ToJson(),
                V.AuthorizationHeader)).Json<ApiResult>();
            // A null result counts as a failure too.
            if (!(api?.IsSuccess ?? false))
            {
                // Zeroing ms makes the next tick end the countdown, so the user can retry at once.
                ms = 0;
                xError2.Visibility = Visibility.Visible;
                xError2.Content = api?.msg;
            }
            else
            {
                VToastBox.Show(this, "验证码已发送", 60, 170, 2000, VToastState.Success);
                // The button is disabled only after a successful send; the tick at zero re-enables
                // it.
                btnVCode.IsEnabled = false;
            }
        }


   
        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(txtCode);//文本显示

            UpdateLoginButton();
        }

        /// <summary>
        /// Accepts exactly six digits, e.g. "123456" but not "12345".
        /// </summary>
        private bool CheckCode()
        {
            var reg = new Regex(@"^\d{6}$");
            return reg.IsMatch(txtCode.Text);
        }
        private void UpdateLoginButton()
        {
            if (CheckCode())
            {
                // A valid code also hides any earlier server error.
                xError2.Visibility = Visibility.Hidden;
                btnOk.IsEnabled = true;
            }
            else
            {
                btnOk.IsEnabled = false;
            }
        }
        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            // The clear icon's Tag holds its TextBox; emptying the text raises TextChanged, which
            // hides the icon and disables OK.
            if (((sender as Image).Tag) is TextBox textBox)
            {
                textBox.Text = "";
            }
        }

        private void txtCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.ImeProcessed) { e.Handled = true; }
        }

        private void ClearVisibility(Control sender)
        {
            // A control that is not a TextBox counts as empty, so its icon collapses; Tag must
            // hold an Image.
            int textLength = 0;
            if (sender is TextBox)
            {
                textLength = (sender as TextBox).Text.Length;
            }
            var image = sender.Tag as Image;

            if (textLength > 0)
                image.Visibility = Visibility.Visible;
            else
                image.Visibility = Visibility.Collapsed;

        }

        private void ClearVisibility(Control sender, bool Vis)
        {
            int textLength = 0;
            if (sender is TextBox)
            {
                textLength = (sender as TextBox).Text.Length;
            }
            var image = sender.Tag as Image;

            // Passing false always collapses the icon, which is how the focus handlers hide it on
            // LostFocus.
            if (textLength > 0 && Vis)
                image.Visibility = Visibility.Visible;
            else
                image.Visibility = Visibility.Collapsed;
        }

        #region 事件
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

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The check uses the same type and phone as the send request; only on success is the
            // confirmation dialog shown, and cancelling it leaves the page open.
            ApiResult api = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheck2,
                new { type = "logout_user", phone = V.User.phoneNumber, code = txtCode.Text }.ToJson(),
                V.AuthorizationHeader);
            if (! api.IsSuccess)
            {
                xError2.Visibility = Visibility.Visible;
                xError2.Content = api?.msg;
            }
            else
            {
                if (VDialogBox.Show(pwindow, $"注销账号\nLPCloud账号注销后您的账号信息、星币积分、云手机里面的信息资料将全部清除，云盘存储数据将无法找回。账号将无法登录使用。", $"系统消息", MessageBoxButton.OKCancel))
                {
                    // The deactivation request carries only the authorization header.
                    var result = (await Http.GetAsync(ApiUri.ApplyLogoutUser, V.AuthorizationHeader))?.Json<ApiResult>();
                    if (result?.IsSuccess ?? false)
                    {
                        VDialogBox.Show(pwindow, $"账号已注销\n您的账号{V.User.phoneNumber.GetStarPhone()}的注销申请已提交，我们将会在15个自然日内进行审核，审核通过后，账号完成注销。" +
                            $"LPCloud感谢您的使用和支持，欢迎再次使用LPCloud。", $"系统提示", MessageBoxButton.OK, new[] { "知道了" });
                        // After the notice, the hosting window closes and the main window's view
                        // model forces a logout.
                        pwindow?.Close();
                        V.MainWindow.VM.ForceLogout();
                    }
                    else
                    {
                        xError2.Visibility = Visibility.Visible;
                        xError2.Content = result?.msg;
                    }
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            pwindow?.Close();
        }
    }
}
