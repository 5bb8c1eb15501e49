/*
 * Registration window that collects a phone number, a six-digit verification code, a password and
 * an optional invite code, then posts them to the registration API. Each field gets paste, key and
 * character filters, so only well-formed text gets in. Every edit re-runs UpdateButtonState to
 * enable or disable the submit button. The code button starts a 60-second countdown whose counter
 * is shared with the request that follows. Input boxes and their clear icons point at each other
 * through Tag. On success the caller hears back through OnLogon.
 */
using System;
using System.Linq;
using ZalveLix.WindowViews;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Data;
using System.Text.RegularExpressions;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Foundation;
using System.Windows.Threading;

using static ZalveLix.Foundation.Extensions.StringExtension;


namespace ZalveLix.Pages.User
{
    /// <summary>
    /// Logon.xaml 的交互逻辑
    /// </summary>
    public partial class Logon : Window
    {

        /// <summary>
        /// Set by the caller before the window is shown. It receives the typed phone and the plain
        /// password from txtPassword1 on success, or the phone with "-1" when the user chooses to
        /// reactivate.
        /// </summary>
        public Action<(string phone, string password)> OnLogon;//登录回调


        /// <summary>
        /// Loaded once per window. It sets the agreement checkbox's starting state, and the
        /// checkbox handlers write back to it and save.
        /// </summary>
        private VSettings Settings { get; set; } = VSettings.Get();

        public Logon()
        {
            InitializeComponent();
            this.Loaded += Logon_Loaded;
            // Each paste filter tests only the pasted text, not the result of merging it with what
            // is already in the box. A paste that fails is cancelled whole rather than trimmed.
            DataObject.AddPastingHandler(this.txtPhone, (s, e) =>
            {
                string text = e.DataObject.GetData(typeof(string)).ToString();
                if (!text.IsPhone())
                {
                    e.CancelCommand();
                }
            });
            DataObject.AddPastingHandler(this.txtCode, (s, e) =>
            {
                string text = e.DataObject.GetData(typeof(string)).ToString();
                // A pasted code must be 1 to 6 digits; "1234567" or "12a" is rejected.
                if (!Regex.IsMatch(text, "^[0-9]{1,6}$"))
                {
                    e.CancelCommand();
                }
            });

            DataObject.AddPastingHandler(this.txtInviteCode, (s, e) =>
            {
                string text = e.DataObject.GetData(typeof(string)).ToString();
                // Invite codes allow 1 to 8 ASCII letters or digits.
                if (!Regex.IsMatch(text, "^[a-zA-Z0-9]{1,8}$"))
                {
                    e.CancelCommand();
                }
            });
            DataObject.AddPastingHandler(this.txtPassword1, (s, e) =>
            {
                string text = e.DataObject.GetData(typeof(string)).ToString();
                // A pasted password is checked against the full 8-16 rule on its own, so pasting
                // "abc" is refused even into a box that already holds five characters. The tip is
                // refreshed to show the rejection.
                if (!CheckPassWord(text))
                {
                    PasswodTips(text);
                    e.CancelCommand();
                }
            });
            DataObject.AddPastingHandler(this.txtPasswordShow1, (s, e) =>
            {
                string text = e.DataObject.GetData(typeof(string)).ToString();
                if (!CheckPassWord(text))
                {
                    PasswodTips(text);
                    e.CancelCommand();
                }
            });

            this.txtPhone.PreviewKeyDown += (sender, e) =>
            {
                // Space is stopped at key level. The per-character filters below are not relied on
                // to catch it.
                if (e.Key == Key.Space) e.Handled = true;
            };
            this.txtCode.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space) e.Handled = true;
            };
            this.txtCode.PreviewTextInput += (sender, e) =>
            {
                // Exactly one digit per text input event passes; everything else, including
                // letters, is swallowed.
                if (!Regex.IsMatch(e.Text, "^[0-9]$"))
                {
                    e.Handled = true;
                }
            };
            this.txtInviteCode.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key==Key.Space)
                {
                    e.Handled = true;
                }
            };
            this.txtInviteCode.PreviewTextInput += (sender, e) =>
            {
                if (!Regex.IsMatch(e.Text, "^[a-zA-Z0-9]$"))
                {
                    e.Handled = true;
                }
            };
            // The checkbox starts from whatever choice was last saved by ckbagree_Checked or
            // ckbagree_Unchecked.
            ckbagree.IsChecked = Settings.IHaveReadTheAgreementByDefault;
        }

        private void Logon_Loaded(object sender, RoutedEventArgs e)
        {
            // When V.GetRegistryValue("ChannelCode") returns a non-empty string, the invite code
            // box is locked. The same value is sent as "channel" on registration.
            if (!string.IsNullOrEmpty(V.GetRegistryValue("ChannelCode")))
            {
                txtInviteCode.IsEnabled = false;
            }
        }

        #region 标题栏

        /// <summary>
        /// 标题栏拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// 标题栏最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 标题栏退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }



        #endregion

        #region 注册框的UI交互
        /// <summary>
        /// The submit button needs a phone accepted by IsPhone, a code of exactly six digits and a
        /// valid password. The agreement checkbox is not part of this check; it is tested only when
        /// the button is clicked.
        /// </summary>
        private void UpdateButtonState()
        {
            if (txtPhone.Text.IsPhone() &&
              CheckCode() && CheckPassWord(this.txtPassword1.Password))
            {
                this.btnRegist.IsEnabled = true;
            }
            else
            {
                this.btnRegist.IsEnabled = false;
            }
        }
        private void txtPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(this.txtPhone, true);
            // The code button is re-enabled only while its label shows the idle text. During a
            // countdown the label reads "Ns…", so editing the phone cannot re-arm the button
            // early.
            if (this.txtPhone.Text.Length > 0 && this.txtPhone.Text.IsPhone() && this.vCode.Text.ToString() == "获取验证码")
            {
                this.vCode.IsEnabled = true;
            }
            else
            {
                this.vCode.IsEnabled = false;
            }

            UpdateButtonState();
        }



        #region 密码输入的显示和隐藏

        /// <summary>
        /// 验证码框改动做状态判断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(this.txtCode, true);
            UpdateButtonState();
        }
        /// <summary>
        /// 密码框改动做状态判断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPassword1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPassword1, true);
            UpdateButtonState();
            // Tips are refreshed after the button state, so the message follows each keystroke.
            PasswodTips(txtPassword1.Password);
        }

        private void PasswodTips(string password)
        {
            // Three states: empty shows the rule in grey, valid shows a success line in green, and
            // anything else shows the same rule in red. For example, "abc123" is red (too short),
            // "abc12345" is green.
            if (string.IsNullOrWhiteSpace(password))
            {
                psdTips.Content = "密码支持8-16个字符，大小写字母、数字的任意组合";
                psdTips.Foreground = "#BBBBBB".Brush();
                return;
            }
            if (CheckPassWord(password))
            {
                psdTips.Content = "密码符合安全规则";
                psdTips.Foreground = "#00C204".Brush();
                return;
            }
            psdTips.Content = "密码支持8-16个字符，大小写字母、数字的任意组合";
            psdTips.Foreground = "#F5222D".Brush();
        }

        private void txtPasswordShow1_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(this.txtPasswordShow1, true);
            // Copying the visible text into the PasswordBox keeps one source of truth. Validation
            // and submit read only txtPassword1.Password.
            this.txtPassword1.Password = this.txtPasswordShow1.Text;
        }


        #endregion


        #endregion
        #region 注册
        /// <summary>
        /// 用户协议
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each agreement link carries its document identifier in Tag, which is passed to the
            // Agreement dialog.
            new Agreement(((TextBlock)sender).Tag.ToString()).ShowDialog();
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Label_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// 确认注册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            // The password is transformed before the agreement check. The transformed value goes
            // to the server, while OnLogon receives the untransformed text.
            var password = await this.txtPassword1.Password.GetRsaPassword();
            // Submission stops here with a warning if the agreement box is unchecked, even though
            // the button is enabled.
            if (!ckbagree.IsChecked.Value)
            {
                VToastBox.Show(this, "请选择同意用户协议", 60, 170, 2000, VToastState.Warning);
                return;
            }
            //请求注册接口
            var rs = await Http.PostAsync<ApiResult>(ApiUri.UserRegistEncryption,
              new { phone = txtPhone.Text ?? "", password = password ?? "", code = txtCode.Text ?? "", type = "pc", referrerCode = txtInviteCode.Text ?? "", channel = V.GetRegistryValue("ChannelCode") ?? "" }.Json());
            if (rs.IsSuccess)
                {
                    OnLogon?.Invoke((txtPhone.Text, txtPassword1.Password));
                    this.Close();
            }
            else if (rs.status == 2101)
            {
                if (VDialogBox.Show(this,new Run[] { new Run("提示") { Foreground = "#333333".Brush(), FontSize = 13 }, new Run(Environment.NewLine + "此账号已注销，是否重新激活？") { Foreground = "#666666".Brush(), FontSize = 12 } }, "系统消息", MessageBoxButton.YesNo, new string[] { "激活", "取消" }))
                {
                    OnLogon?.Invoke((txtPhone.Text, "-1"));
                    this.Close();
                }
            }
            else
            {
                // A message containing "错误" is shown as an error, any other as a warning.
                VToastBox.Show(this, rs.msg, 60, 170, 2000, rs.msg.Contains("错误") ? VToastState.Error : VToastState.Warning);
            }
        }
        private async void vCode_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //倒计时60s
            this.vCode.IsEnabled = false;
            // The counter is captured by the timer callback. Setting it to 0 later, after a failed
            // request, makes the next tick end the countdown.
            int ms = 60;
            VTimer.Timer(1000, x =>
            {
                // Trace: the counter starts at 60, and the first tick after one second shows
                // "59s后重新获取". After 60 ticks it reaches 0, and the 61st tick stops x and restores
                // the idle label.
                if (ms <= 0)
                {
                    x.Stop();
                    this.vCode.Text = "获取验证码";
                    // After the countdown the button comes back only if the phone still passes
                    // IsPhone, matching txtPhone_TextChanged.
                    if (this.txtPhone.Text.IsPhone())
                    {
                        this.vCode.IsEnabled = true;
                    }
                    else
                    {
                        this.vCode.IsEnabled = false;
                    }
                }
                else
                {
                    this.vCode.Text = $"{--ms}s后重新获取";
                }
            });
            try
            {
                // The body is built by string concatenation. The phone comes from a box that only
                // accepts digits, up to 11 of them.
                var res = await Http.PostAsync(ApiUri.VCodePhone, "{\"type\": \"regist\",\"phone\": \"" + this.txtPhone.Text + "\"}");
                var rs = JsonExtends.Json<ApiResult>(res);
                // A null parse result counts as failure as well as IsSuccess false. In both cases
                // the countdown is cut short and the server message, or "", is shown.
                if (!rs?.IsSuccess ?? true)
                {
                    ms = 0;//终止计时
                    VToastBox.Show(this, rs?.msg ?? "", 60, 170, 2000, rs?.msg?.Contains("错误") == true ? VToastState.Error : VToastState.Warning);
                    return;
                }
                VToastBox.Show(this, "验证码已发送", 60, 170, 2000, VToastState.None);
            }
            catch (Exception ex)
            {
                // On any exception the countdown is also cut short. The toast text depends on
                // whether the message mentions "Internal Server Error", and the exception is then
                // rethrown.
                ms = 0;//终止计时
                if (ex.Message.Contains("Internal Server Error"))
                {
                    VToastBox.Show(this, "服务出现异常,请稍后重试!", 60, 170, 2000, VToastState.Error);
                }
                else
                {
                    VToastBox.Show(this, "网络异常,请检查你的网络是否正常!", 60, 170, 2000, VToastState.Error);
                }
                throw ex;
            }
        }

        private bool CheckCode()
        {
            // Exactly six digits; "12345" or "1234567" fails. Typing and paste filters already
            // limit the box to at most six digits.
            Regex regex = new Regex(@"^\d{6}$");
            return regex.IsMatch(txtCode.Text);
        }

        private bool CheckPassWord(string passwd)
        {
            if (string.IsNullOrWhiteSpace(passwd))
            {
                return false;
            }
            // Only ASCII letters and digits, 8 to 16 characters; "password1" passes, "pass word1"
            // and "Pässwort1" fail.
            Regex regex = new Regex(@"^[a-zA-Z0-9]{8,16}$");
            return regex.IsMatch(passwd);
        }
        #endregion

        /// <summary>
        /// 注册框隐藏密码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as Image).Source = new BitmapImage(new Uri(@"../../Resource/Images/yincang_icon.png", UriKind.Relative));
            // Hiding restores the masked box and copies back any edits made while the text was
            // visible.
            this.txtPassword1.Visibility = Visibility.Visible;
            this.PasswordShow1.Visibility = Visibility.Collapsed;
            this.txtPassword1.Password = this.txtPasswordShow1.Text;
        }

        /// <summary>
        /// 注册框显示密码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // The same icon acts as a toggle: a second press while the text is visible falls
            // through to the hide handler.
            if (this.PasswordShow1.Visibility == Visibility.Visible)
            {
                Image_MouseLeftButtonUp(sender, e);
                return;
            }
            // An empty password cannot be revealed, so the visible box never opens blank.
            if (!string.IsNullOrWhiteSpace(txtPassword1.Password))
            {
                (sender as Image).Source = new BitmapImage(new Uri(@"../../Resource/Images/xianshi_icon.png", UriKind.Relative));
                this.txtPassword1.Visibility = Visibility.Collapsed;
                this.PasswordShow1.Visibility = Visibility.Visible;
                this.txtPasswordShow1.Text = txtPassword1.Password;
                // The caret goes to the end so typing continues after the revealed text instead of
                // at position 0.
                this.txtPasswordShow1.SelectionStart = this.txtPasswordShow1.Text.Length;
                this.txtPasswordShow1.Focus();
            }
        }

        /// <summary>
        /// 手机号码框做限制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Once 11 characters are present, input is refused unless some text is selected. This
            // lets a selection be overtyped while blocking a 12th digit.
            if (String.IsNullOrWhiteSpace(this.txtPhone.SelectedText) && txtPhone.Text.Length == 11)
            {
                e.Handled = true;
                return;
            }
            if (!e.Text.IsNumber())
            {
                e.Handled = true;
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Whatever command is bound to this handler is always reported as unavailable. Marking
            // it handled stops the query from reaching other handlers.
            e.CanExecute = false;
            e.Handled = true;
        }

        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            // A clear icon's Tag names the box it empties. Clearing raises that box's change
            // handler, which hides the icon again and re-checks the button.
            if (img.Tag is TextBox txtbox)
            {
                txtbox.Text = "";
                return;
            }
            if (img.Tag is PasswordBox txtpsd)
            {
                txtpsd.Password = "";
                return;
            }
        }


        /// <summary>
        /// Every control passed here must hold its clear icon in Tag; the cast fails otherwise. The
        /// icon shows only when the box has text and the caller reports focus or an edit. Hidden
        /// keeps its layout space, so the row does not shift.
        /// </summary>
        private void ClearVisibility(Control sender, bool Vis)
        {
            int len = 0;
            if (sender is TextBox text)
            {
                len = text.Text.Length;
            }
            if (sender is PasswordBox pwd)
            {
                len = pwd.Password.Length;
            }
            var img = (Image)sender.Tag;
            if ((len > 0) & Vis)
                img.Visibility = Visibility.Visible;
            else
                img.Visibility = Visibility.Hidden;
        }

        private void Password_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space) e.Handled = true;
        }

        private void Password_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The same one-character rule as the invite box, but without the 8-character limit.
            // Length is enforced only by CheckPassWord.
            Regex regex = new Regex(@"^[a-zA-Z0-9]$");
            if (!regex.IsMatch(e.Text)) e.Handled = true;
        }

        /// <summary>
        /// Hand cursor on hover marks the image as clickable; MouseLeave restores the arrow.
        /// </summary>
        private void i1_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Image).Cursor = Cursors.Hand;
        }

        private void i1_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Image).Cursor = Cursors.Arrow;
        }

        private void txtInviteCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(this.txtInviteCode, true);
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Same as the title bar image: minimize rather than close.
        /// </summary>
        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;

        }

        private void Button_Click1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtPhone_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus shows the clear icon if there is text, and losing focus hides it. Each field
            // below pairs its GotFocus and LostFocus this way.
            ClearVisibility(this.txtPhone, true);
        }

        private void txtPhone_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPhone, false);
        }

        private void txtCode_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtCode, true);
        }

        private void txtCode_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtCode, false);
        }

        private void txtPassword1_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPassword1, true);
        }

        private void txtPassword1_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPassword1, false);
        }

        private void txtPasswordShow1_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPasswordShow1, true);
        }

        private void txtPasswordShow1_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPasswordShow1, false);
        }

        private void txtInviteCode_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtInviteCode, true);
        }

        private void txtInviteCode_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtInviteCode, false);
        }

        private void ckbagree_Checked(object sender, RoutedEventArgs e)
        {
            // The button state is re-evaluated, and the choice is saved right away so the next
            // window opens with the same checkbox state.
            UpdateButtonState();
            Settings.IHaveReadTheAgreementByDefault = true;
            Settings.Save();
        }

        private void ckbagree_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking is saved as well, so the next window opens unchecked.
            UpdateButtonState();
            Settings.IHaveReadTheAgreementByDefault = false;
            Settings.Save();

        }
    }
}
