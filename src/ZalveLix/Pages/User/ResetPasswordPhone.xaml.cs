/*
 * Window that takes a phone number and a six-digit SMS code, sends the code, and checks it.
 * Depending on flag, it then either binds the phone to a WeChat login (flag 1) or, for any flag
 * other than 1 or 2, opens ResetPassword to set a new password. Key, text and paste filters
 * restrict the two boxes, and each text change decides whether the send and confirm buttons are
 * enabled. Sending starts a 60-second countdown on the send button, and failure paths set the
 * shared counter to zero so the next tick restores the button. Results go back through the static
 * fields, V and NativeConfig, or the OnResetpasswd callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using ZalveLix;
using ZalveLix.Foundation;
using ZalveLix.WindowViews;
using ZalveLix.Models;
using ZalveLix.Foundation.Extensions;

namespace ZalveLix.Pages.User
{
    public partial class ResetPasswordPhone : Window
    {
        /// <summary>
        /// Mode selector. 1 binds a phone to wxLogin, and 2 does nothing in either handler. Any
        /// other value, including the default 0 left by the parameterless constructor, runs the
        /// password-reset flow.
        /// </summary>
        int flag;
        /// <summary>
        /// WeChat login data copied into the bind request. Only the second constructor sets it, and
        /// it is read only when flag is 1.
        /// </summary>
        WxLoginModel wxLogin;
        /// <summary>
        /// Phone number put into txtPhone on load; a non-blank value also locks the box.
        /// </summary>
        public string JumpPhone;
        /// <summary>
        /// Invoked with (rp.IsOK, null) after the reset dialog closes, or with (false, typed phone)
        /// when sending the reset code returns status 2101.
        /// </summary>
        public Action<bool, string> OnResetpasswd;

        /// <summary>
        /// 微信注册
        /// </summary>
        public static bool bangdingPh = false;
        /// <summary>
        /// 是哪个端注册的
        /// </summary>
        public static string zhuze = "pc";

        public ResetPasswordPhone()
        {
            InitializeComponent();
            // A paste into txtPhone is cancelled unless the whole pasted string passes IsPhone;
            // typed characters are filtered separately by txtPhone_PreviewTextInput.
            DataObject.AddPastingHandler(txtPhone, (s, e) =>
            {
                if (!e.DataObject.GetData(typeof(string)).ToString().IsPhone())
                {
                    e.CancelCommand();
                }
            });
            DataObject.AddPastingHandler(txtCode, (s, e) =>
            {
                // A pasted string must be one to six digits on its own; the length of the whole
                // box is judged later by UpdateRegistButton.
                if (!Regex.IsMatch(e.DataObject.GetData(typeof(string)).ToString(), "^[0-9]{1,6}$"))
                {
                    e.CancelCommand();
                }
            });

            //禁用输入法
            this.txtPhone.PreviewKeyDown += (sender, e) =>
            {
                // Key.ImeProcessed marks keys consumed by an input method, and swallowing them
                // keeps composed text out of the box.
                if (e.Key == Key.ImeProcessed)
                {
                    e.Handled = true;
                }
            };
            this.txtCode.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.ImeProcessed)
                {
                    e.Handled = true;
                }
            };
            //验证码输入控制
            this.txtCode.PreviewTextInput += (sender, e) =>
            {
                // Typed code input is accepted one digit at a time.
                if (!Regex.IsMatch(e.Text, @"^[0-9]$"))
                {
                    e.Handled = true;
                }
            };
        }

        /// <summary>
        /// Sets only the caption, the mode and the login data. It registers none of the paste, IME
        /// or digit filters that the parameterless constructor adds.
        /// </summary>
        public ResetPasswordPhone(int flag, WxLoginModel res, string title = "绑定邮箱")
        {
            this.InitializeComponent();
            this.bangdingPhone.Content = title;
            this.flag = flag;
            wxLogin = res;
        }



        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Button_Click1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #region

        private void txtPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The send button is enabled again only when its caption is back to the idle text, so
            // editing the number during a countdown cannot restart sending early.
            if (this.txtPhone.Text.Length > 0 && this.txtPhone.Text.IsPhone() && this.vCode.Text.ToString() == "获取验证码")
            {
                this.vCode.IsEnabled = true;
            }
            else
            {
                this.vCode.IsEnabled = false;
            }
            //清空按钮的显示控制
            if (this.txtPhone.Text.Length > 0)
            {
                this.clear.Visibility = Visibility.Visible;
            }
            else
            {
                this.clear.Visibility = Visibility.Hidden;
            }

            //更新注册按钮的状态
            UpdateRegistButton();
        }

        private void clear_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.txtPhone.Text = "";
        }

        private void clear_MouseLeftButtonDown1(object sender, MouseButtonEventArgs e)
        {
            this.txtCode.Text = "";
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        //取消选项
        private void Label_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 手机号登录确认按名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async private void btnRegist_Click(object sender, RoutedEventArgs e)
        {

            // Toasts are shown over the login view when one exists, otherwise over the main
            // window.
            Window owner = VWindow.Get<ZalveLix.Views.LoginView>();

            if (owner == null) { owner = V.MainWindow; }
            if (flag == 1)
            {
                // Bind mode checks the code with type common first, and sends the bind request
                // only if that check succeeds.
                var codeR = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheck, new { type = "common", phone = this.txtPhone.Text ?? "", code = this.txtCode.Text ?? "" }.Json());
                if (codeR.IsSuccess)
                {
                    var result = await Http.PostAsync<ApiResult<UserModel>>(ApiUri.VCodeBangPhone, new
                    {
                        uid = $"{wxLogin.uid}",
                        openId = $"{wxLogin.openId}",
                        unionid = $"{wxLogin.unionid}",
                        accessToken = $"{wxLogin.accessToken}",
                        name = $"{wxLogin.name}",
                        gender = $"{wxLogin.gender}",
                        authorizationType = $"{wxLogin.authorizationType}",
                        iconurl = $"{wxLogin.iconurl}",
                        client = 3.ToString(),
                        phoneNumber = this.txtPhone.Text ?? "",
                        registerSource = zhuze ?? ""
                    }.Json());

                    // Statuses 0 and 2 both count as a successful bind. The returned user becomes
                    // the logged-in user, and a non-empty username2 replaces its phoneNumber.
                    if (result.status == 0 || result.status == 2)
                    {
                        V.User = result.As();
                        var username2 = result.As<string>("username2");
                        if (!username2.IsEmpty())
                        {
                            V.User.phoneNumber = username2;
                        }
                        V.IsLogin = true;
                        V.LoginMethod = Foundation.Enums.LoginMethod.WeChart;
                        V.User.status = result.status;
                        // Static flag, so every caller can read it after this window closes.
                        bangdingPh = true;
                        this.Close();

                        // The user is stored and made current by phone number only after the
                        // window has been closed.
                        NativeConfig.Add(V.User);
                        NativeConfig.SetUser(V.User.phoneNumber);
                        NativeConfig.Save();
                    }
                    else
                    {
                        VToastBox.Show(owner, result.msg, 60, 170, 2000, result.State("错误", "失败") ? VToastState.Error : VToastState.None);
                    }
                }
                else
                {
                    VToastBox.Show(owner, codeR.msg, 60, 170, 2000, codeR.State("错误", "失败") ? VToastState.Error : VToastState.None);
                }

            }
            else if (flag == 2)
            {

            }
            else
            {
                //重置密码
                var code1 = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheckCode, new { phone = txtPhone.Text ?? "", type = "passwd_back", code = txtCode.Text ?? "" }.Json());
                // In reset mode, once the passwd_back check passes, this window is hidden while
                // ResetPassword runs modally with the same phone and code. It is closed only after
                // that dialog returns, and then OnResetpasswd receives rp.IsOK.
                if (code1.IsSuccess)
                {
                    this.Hide();
                    var rp = new ResetPassword("重置新密码", "保存");
                    rp.Phone = this.txtPhone.Text;
                    rp.Code = this.txtCode.Text;
                    rp.Owner = this;
                    rp.ShowDialog();
                    this.Close();

                    OnResetpasswd?.Invoke(rp.IsOK, null);
                }
                else
                {
                    VToastBox.Show(owner, code1.msg, 60, 170, 2000, code1.State("错误", "失败") ? VToastState.Error : VToastState.None);
                }

            }


        }

        /// <summary>
        /// 点击验证码按钮事件
        /// </summary>
        async private void vCode_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //验证手机好是否正确
            if (this.txtPhone.Text.IsPhone() == false)
            {
                // An invalid number disables the button and sends nothing.
                this.vCode.IsEnabled = false;
                return;
            }
            Window owner = VWindow.Get<ZalveLix.Views.LoginView>();
            if (owner == null)
            {
                owner = V.MainWindow;
            }
            //禁用按钮
            this.vCode.IsEnabled = false;
            // Countdown shared with the timer callback; the request paths set it to 0 to end the
            // countdown on the next tick.
            int ms = 60;
            // Each 1000 ms tick decrements ms before showing it, so the first tick shows 59. The
            // tick that finds ms at or below zero stops the timer, restores the idle caption and
            // enables the button only for a valid number.
            VTimer.Timer(1000, (x) =>
            {
                if (ms <= 0)
                {
                    x.Stop();
                    this.vCode.Text = "获取验证码";
                    //重启启用按钮
                    if (this.txtPhone.Text.IsPhone())
                    {
                        this.vCode.IsEnabled = true;
                    }
                    else
                    {
                        this.vCode.IsEnabled = false;
                    }
                    return;
                }
                this.vCode.Text = $"{--ms}s后重新获取";
            });
            try
            {
                if (flag == 1)
                {
                    // Bind mode requests a common-type code and includes the WeChat authorization
                    // type.
                    var apiResult = await Http.PostAsync<ApiResult>(ApiUri.VCodePhone, new { type = "common", phone = this.txtPhone.Text ?? "", authorizationType = $"{wxLogin.authorizationType}" }.Json());
                    if (!apiResult.IsSuccess)
                    {
                        ms = 0;
                        VToastBox.Show(owner, apiResult.msg, 60, 170, 2000, apiResult.State("错误", "失败") ? VToastState.Error : VToastState.None);
                        return;
                    }
                    VToastBox.Show(owner, "验证码已发送", 60, 170, 2000, VToastState.None);
                }
                else if (flag == 2)
                {

                }
                else
                {
                    // Reset mode parses the raw response itself, and a null parse result is
                    // handled as a failure by the check below.
                    var apiResult = (await Http.PostAsync(ApiUri.VCodePhone, new { type = "passwd_back", phone = this.txtPhone.Text ?? "" }.Json())).Json<ApiResult>();
                    if (!apiResult?.IsSuccess ?? true)
                    {
                        ms = 0;
                        // Status 2101 is not shown as a toast. Instead the caller gets (false,
                        // typed phone) through OnResetpasswd and this window closes.
                        if (apiResult?.status == 2101)
                        {
                            OnResetpasswd?.Invoke(false, txtPhone.Text);
                            Close();
                        }
                        else
                        {
                            VToastBox.Show(owner, apiResult?.msg ?? "", 60, 170, 2000, apiResult != null && apiResult.State("错误", "失败") ? VToastState.Error : VToastState.None);
                        }
                        return;
                    }
                    VToastBox.Show(owner, "验证码已发送", 60, 170, 2000, VToastState.None);
                }
            }
            catch (Exception err)
            {
                // A thrown request ends the countdown and shows a network toast before the
                // exception is rethrown.
                ms = 0;
                VToastBox.Show(owner, "网络异常,请检查你的网络是否正常!", 60, 170, 2000, VToastState.None);
                throw err;
            }
        }

        #endregion
        #region

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            //清空按钮的显示控制
            if (!string.IsNullOrWhiteSpace(this.txtCode.Text))
            {
                this.clear1.Visibility = Visibility.Visible;
            }
            else
            {
                this.clear1.Visibility = Visibility.Hidden;
            }

            //更新注册按钮的状态
            UpdateRegistButton();
        }

        private void UpdateRegistButton()
        {
            // Confirm is enabled only for exactly six digits plus a valid phone. For example,
            // 12345 keeps it disabled and 123456 enables it.
            Regex r = new Regex(@"^\d{6}$");
            if (r.IsMatch(txtCode.Text) && txtPhone.Text.IsPhone())
            {
                this.btnRegist.IsEnabled = true;
            }
            else
            {
                this.btnRegist.IsEnabled = false;
            }
        }

        #endregion

        private void txtPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed characters are limited to letters, digits and @ . _ % + -, while IsPhone still
            // decides both buttons.
            if (!Regex.IsMatch(e.Text, @"^[a-zA-Z0-9@._%+\-]$"))
            {
                e.Handled = true;
            }
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void txtPhone_GotFocus(object sender, RoutedEventArgs e)
        {
            // On focus the clear button appears only if the box has text, and LostFocus hides it
            // again.
            if (this.txtPhone.Text.Length > 0)
            {
                this.clear.Visibility = Visibility.Visible;
            }
            else
            {
                this.clear.Visibility = Visibility.Hidden;
            }
        }

        private void txtPhone_LostFocus(object sender, RoutedEventArgs e)
        {
            this.clear.Visibility = Visibility.Hidden;
        }

        private void txtCode_GotFocus(object sender, RoutedEventArgs e)
        {
            //清空按钮的显示控制
            if (!string.IsNullOrWhiteSpace(this.txtCode.Text))
            {
                this.clear1.Visibility = Visibility.Visible;

            }
            else
            {
                this.clear1.Visibility = Visibility.Hidden;

            }
        }

        private void txtCode_LostFocus(object sender, RoutedEventArgs e)
        {
            this.clear1.Visibility = Visibility.Hidden;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Assigning Text raises txtPhone_TextChanged, which updates the send, clear and
            // confirm state. A non-blank prefill then collapses the clear button and locks the
            // box.
            txtPhone.Text = JumpPhone;
            if (!string.IsNullOrWhiteSpace(JumpPhone))
            {
                clear.Visibility = Visibility.Collapsed;
                txtPhone.IsEnabled = false;
            }
        }
    }
}
