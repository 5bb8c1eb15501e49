/*
 * Lets the signed-in user confirm their bound phone number with an SMS code before resetting the
 * password. The constructor sets up paste, key and text filters on the two text boxes. Each text
 * change re-runs the checks that show field errors and enable the send and bind buttons.
 * btnVCode_Click starts a 60-tick countdown and requests a code. btnBind_Click verifies phone and
 * code, closes the host window stored in pwindow at load time, and opens ResetPasswordPage2 with
 * both values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;
using ZalveLix.Foundation.Extensions;
using ZalveLix.WindowViews;
using System.Threading;
using ZalveLix.Foundation;


namespace ZalveLix.Pages.User
{
    /// <summary>
    /// UpdatePhone3.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePhone3 : Page
    {
        /**
        * 定义页面变量.
        */
        System.Windows.Window pwindow;//保存传进来的window句柄

        public UpdatePhone3()
        {
            InitializeComponent();
            this.Loaded += UpdatePhone3_Loaded;
            // A paste into txtPhone goes through only if the pasted string on its own passes
            // IsPhone; other pastes are cancelled.
            DataObject.AddPastingHandler(txtPhone, (s, e) =>
            {
                //禁止粘贴其他内容到文本框
                if (!((string)e.DataObject.GetData(typeof(string))).IsPhone())//判断是否为完整的手机号
                {
                    e.CancelCommand();//撤销粘贴
                }
            });
            // A paste into txtCode is allowed only when the pasted string itself is 1 to 6 digits;
            // the existing text is not counted.
            DataObject.AddPastingHandler(txtCode, (s, e) =>
            {
                //禁止粘贴其他内容到文本框
                if (!Regex.IsMatch(((string)e.DataObject.GetData(typeof(string))), @"^[0-9]{1,6}$"))//判断是否为正整数
                {
                    e.CancelCommand();//撤销粘贴
                }
            });
            // Space is blocked in PreviewKeyDown because a WPF TextBox does not reliably report a
            // space through PreviewTextInput.
            txtPhone.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space)
                    e.Handled = true;
            };
            txtCode.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space)
                    e.Handled = true;
            };
            // Typed text must be exactly one digit per input event.
            txtCode.PreviewTextInput += (sender, e) =>
            {
                // 验证是否为数字
                if (!Regex.IsMatch(e.Text, @"^[0-9]$"))
                {
                    e.Handled = true; // 如果输入的不是数字，则阻止输入
                }
            };
        }

        /**
         * 页面加载方法.
         */
        private void UpdatePhone3_Loaded(object sender, RoutedEventArgs e)
        {
            // The host window comes from UI.GetTag; if it is not a Window, pwindow is null and the
            // later ?.Close() calls do nothing.
            this.pwindow = UI.GetTag(this) as Window;
            this.xrun.Text = V.User.phoneNumber;
        }

        #region 绑定事件

        /**
        * 跳转事件 .
        */
        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {


        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        private async void btnVCode_Click(object sender, RoutedEventArgs e)
        {

            // ms is captured by the timer callback, so setting it to 0 below ends the countdown on
            // the next tick. Trace: 60 leads to "59s" on the first tick and to "0s" on the 60th,
            // and the 61st tick restores the button.
            int ms = 60;
            VTimer.Timer(1000, x =>
            {
                if (ms <= 0)
                {
                    x.Stop();
                    this.btnVCode.Text = "获取验证码";
                    this.btnVCode.IsEnabled = true;
                    this.btnVCode.Foreground = "#3666F2".Brush();
                }
                else
                    this.btnVCode.Text = $"{--ms}s后重试";
            });
            // The countdown and grey colour start before the request returns, so a second click
            // cannot start while it is in flight.
            this.btnVCode.Foreground = "#999999".Brush();
            var result = await Http.PostAsync(ApiUri.VCodePhone, new { type = "passwd_back", phone = txtPhone.Text }.ToJson(), V.AuthorizationHeader);
            var api = result.Json<ApiResult>();
            if (api?.IsSuccess != true)
            {
                // On failure, ms is set to 0 so the next tick stops the timer and re-enables the
                // button.
                ms = 0;

                // Failure messages containing "隔" or "绑定" are shown under the phone field in
                // xError1; all others go to xError2.
                if (api?.msg?.Contains("隔") == true || (api?.msg?.Contains("绑定") == true))
                {
                    this.xError1.Visibility = Visibility.Visible;
                    this.xError1.Content = api.msg;
                }
                else
                {
                    this.xError2.Visibility = Visibility.Visible;
                    this.xError2.Content = api?.msg;
                }
            }
            else
            {
                VToastBox.Show(this, "验证码已发送", 60, 170, 2000, VToastState.Success);
                // The button is disabled only on success; the timer re-enables it when the
                // countdown reaches zero.
                this.btnVCode.IsEnabled = false;
            }
        }

        #region TextBox 相关


        /// <summary>
        /// Handler for phone text changes; it reads txtPhone directly, whatever the sender is.
        /// </summary>
        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(sender as Control);
            var phone1 = CheckPhone1();
            // The error is collapsed first so a stale message is cleared when both checks now
            // pass.
            xError1.Visibility = Visibility.Collapsed;
            
            if (!CheckPhone1())
            {
                xError1.Visibility = Visibility.Visible;
                xError1.Content = "手机号输入不完整";
            }
            // When the text is 11 characters and differs from the bound number, this message
            // replaces the earlier one.
            if (txtPhone.Text.Length == 11 && !CheckPhone2())
            {
                xError1.Visibility = Visibility.Visible;
                xError1.Content = "填写的手机号非当前账号绑定手机号";
            }

            // The send button is enabled only when no countdown is running, which the code detects
            // by the button text being back to its idle label.
            if (phone1 && btnVCode.Text.ToString() == "获取验证码")
            {
                btnVCode.IsEnabled = true;
            }
            else
            {
                btnVCode.IsEnabled = false;
            }
            // UpdateLoginButton can collapse the errors set above once all checks pass.
            UpdateLoginButton();
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(sender as Control);
            UpdateLoginButton();
        }
        #endregion

        /// <summary>
        /// 手机号输入检测
        /// </summary>
        /// <returns>是否为完整手机号</returns>
        private bool CheckPhone1()
        {
            // Returns false for empty or whitespace text; otherwise it returns the IsEmail
            // extension's result on the text.
            if (string.IsNullOrWhiteSpace(txtPhone.Text))
                return false;

            return txtPhone.Text.IsEmail();
        }
        private bool CheckPhone2()
        {

            // Exact string comparison, so any extra or different character counts as a mismatch.
            return txtPhone.Text == V.User.phoneNumber;

        }

        /// <summary>
        /// 验证码输入检测
        /// </summary>
        /// <returns>是否为6位数字验证码</returns>
        private bool CheckCode()
        {
            Regex regex = new Regex(@"^\d{6}$");
            return regex.IsMatch(txtCode.Text);
        }

        /// <summary>
        /// 检查绑定按钮状态 
        /// </summary>
        private void UpdateLoginButton()
        {
            // Bind is enabled only when all three checks pass, and then both error labels are
            // hidden.
            if (CheckPhone1() && CheckPhone2() && CheckCode())
            {
                xError1.Visibility = Visibility.Collapsed;
                xError2.Visibility = Visibility.Collapsed;
                btnBind.IsEnabled = true;
            }
            else
            {
                btnBind.IsEnabled = false;
            }
        }


        /// <summary>
        /// 绑定按钮 
        /// </summary>
        private async void btnBind_Click(object sender, RoutedEventArgs e)
        {
            // Both this request and the send request use type "passwd_back".
            ApiResult api = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheck, new { type = "passwd_back", phone = txtPhone.Text, code = txtCode.Text }.ToJson(), V.AuthorizationHeader);
         if (!api.IsSuccess)
            {
                xError2.Visibility = Visibility.Visible;
                xError2.Content = api.msg;
            }
            else
            {
                //关闭外层窗口
                pwindow?.Close();

                // The window is closed first; the next dialog gets the phone and code just
                // verified.
                VDialogPage.Show(new ResetPasswordPage2(txtPhone.Text, txtCode.Text), "设置密码", isCloseVisible: Visibility.Visible);
            
            }
        }

        private void txtCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }


        // 取消按钮点击事件，关闭窗口 
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //关闭外层窗口
            pwindow?.Close();
        }

        //输入控件中的文字清空事件
        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            // Each clear image keeps its TextBox in Tag. Setting Text to "" raises that box's
            // TextChanged, which re-runs the checks.
            Image qc = (Image)sender;
            if (qc.Tag is TextBox)
                ((TextBox)qc.Tag).Text = "";

        }

        ////控件是否显示清空按钮事件
        private void ClearVisibility(Control sender)
        {
            // The text box's Tag must be an Image, or the cast below throws. A control that is not
            // a TextBox counts as empty, so its image is hidden.
            int textLength = 0;
            if (sender is TextBox)
            {
                textLength = ((TextBox)sender).Text.Length;
            }
            Image qc = (Image)sender.Tag;
            if (textLength > 0)
            {
                qc.Visibility = Visibility.Visible;
            }
            else
            {
                qc.Visibility = Visibility.Hidden;
            }

        }

        //输入限制手机号vc
        private void txtPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //输入长度限制 当前textbox没有可选择的文本(在PreviewTextInput事件里e.Text在textbox.text里不存在) 并且textbox.text长度已经为11
            if (string.IsNullOrWhiteSpace(txtPhone.SelectedText) && txtPhone.Text.Length == 11)
            {
                e.Handled = true;
                return;
            }
            // Anything that fails IsNumber is rejected, so only digit input reaches the box.
            if (!e.Text.IsNumber())
            {
                e.Handled = true;
            }
        }


        /**
        * 控件是否显示清空按钮事件
        * sender 清空的控件 Vis是否显示
        */
        private void ClearVisibility(Control sender, bool Vis)
        {
            int textLength = 0;
            if (sender is TextBox)
            {
                textLength = ((TextBox)sender).Text.Length;
            }
            Image qc = (Image)sender.Tag;
            // Unlike the one-argument overload, this one also needs Vis to be true, so the image
            // shows only while the box has focus and holds text.
            if (textLength > 0 & Vis == true)
            {
                qc.Visibility = Visibility.Visible;
            }
            else
            {
                qc.Visibility = Visibility.Hidden;
            }

        }

        //文本框选中时清空按钮是否显示
        private void txtPhone_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus shows the clear image if the box has text; losing focus hides it regardless.
            ClearVisibility(txtPhone, true);
        }

        //文本框离开时清空按钮是否显示
        private void txtPhone_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtPhone, false);
        }
        private void txtCode_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtCode, true);
        }

        private void txtCode_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtCode, false);
        }


        #endregion
    }

}
