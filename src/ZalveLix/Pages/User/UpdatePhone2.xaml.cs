/*
 * Page hosted in a dialog window for binding a new phone number. Filters set up in the constructor
 * restrict what can be typed or pasted. Text-change handlers validate the number and code and
 * drive the error labels, clear icons and button states. CheckPhone1 checks the format,
 * CheckPhone2 checks that the number differs from the user's current one, and CheckCode requires
 * six digits; UpdateLoginButton combines all three to enable binding. The code button runs a
 * 60-second countdown keyed on its idle label text. On success the page updates the cached user,
 * refreshes the main window's data and closes the host window with a true dialog result.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.Extensions;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.User
{
    /// <summary>
    /// UpdatePhone2.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePhone2 : Page
    {
        /// <summary>
        /// Hosting window, read from the page's tag on Loaded; the cancel and bind handlers set its
        /// dialog result and close it.
        /// </summary>
        Window PWindow;
        public UpdatePhone2()
        {
            InitializeComponent();
            Loaded += UpdatePhone2_Loaded;
            // Cancels a paste unless the whole pasted string passes IsPhone.
            DataObject.AddPastingHandler(txtPhone, (s, e) =>
            {
                if (!(e.DataObject.GetData(typeof(string))).ToString().IsPhone())
                {
                    e.CancelCommand();
                }
            });
            // A pasted code must be one to six digits.
            DataObject.AddPastingHandler(txtCode, (s, e) =>
            {
                if (!Regex.IsMatch(e.DataObject.GetData(typeof(string)).ToString(), "^[0-9]{1,6}$"))
                {
                    e.CancelCommand();
                }
            });
            // Typed characters are checked one at a time and limited to letters, digits and
            // @._%+-.
            txtPhone.AddHandler(TextBox.PreviewTextInputEvent, new TextCompositionEventHandler((s, e) =>
            {
                if (!Regex.IsMatch(e.Text, @"^[a-zA-Z0-9@._%+\-]$"))
                {
                    e.Handled = true;
                }
            }));
            // Space is also blocked at the key level, here and for the code box.
            txtPhone.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
            };
            txtCode.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
            };
            txtCode.PreviewTextInput += (sender, e) =>
            {
                if (!Regex.IsMatch(e.Text, "^[0-9]$"))
                {
                    e.Handled = true;
                }
            };
        }
        private void UpdatePhone2_Loaded(object sender, RoutedEventArgs e)
        {
            PWindow = this.GetTag() as Window;
        }
        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private async void btnVCode_Click(object sender, MouseButtonEventArgs e)
        {
            txtPhone.BorderBrush = "#DCDCDC".Brush();
            //点击获取验证码
            txtCode.BorderBrush = "#DCDCDC".Brush();
            // An invalid number disables the button and sends nothing; typing a valid number
            // re-enables it through txtEmail_TextChanged.
            if (!CheckPhone1())
            {
                //手机号格式不对
                btnVCode.IsEnabled = false;
                return;
            }
            int ms = 60;
            // Same countdown as before: ms falls from 60, and a failure sets it to 0 so the next
            // tick restores the idle label that txtEmail_TextChanged compares against.
            VTimer.Timer(1000, x =>
            {
                if (ms <= 0)
                {
                    x.Stop();
                    btnVCode.Text = $"获取验证码";
                    btnVCode.IsEnabled = true;
                    btnVCode.Foreground = "#3666F2".Brush();
                    return;
                }
                btnVCode.Text = $"{ms--}s后重试";
            });
            btnVCode.Foreground = "#999999".Brush();
            //网络请求获取验证码
            string json = await Http.PostAsync(ApiUri.VCodePhone, new { type = "modify_phone", phone = txtPhone.Text }.ToJson(), V.AuthorizationHeader);
            ApiResult result = json.Json<ApiResult>();
            if (result?.IsSuccess != true)
            {
                ms = 0;
                // Failure messages containing either substring are shown under the phone field.
                // Any other failure, including a null result, goes under the code field.
                if (result?.msg?.Contains("隔") == true || result?.msg?.Contains("绑定") == true)
                {
                    xError1.Visibility = Visibility.Visible;
                    xError1.Content = result.msg;
                    txtPhone.BorderBrush = "#F04646".Brush();
                }
                else
                {
                    xError2.Visibility = Visibility.Visible;
                    xError2.Content = result?.msg;
                    txtCode.BorderBrush = "#F04646".Brush();
                }
                return;
            }

            VToastBox.Show(this, "验证码已发送", 60, 170, 2000, VToastState.Success);
            btnVCode.IsEnabled = false;
        }
        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(txtPhone, true);
            // Both checks run before the error label is reset. When both fail, the second message
            // overwrites the first.
            bool Result = CheckPhone1() && CheckPhone2();
            xError1.Visibility = Visibility.Collapsed;
            txtPhone.BorderBrush = "#DCDCDC".Brush();
            if (!CheckPhone1())
            {
                xError1.Visibility = Visibility.Visible;
                xError1.Content = "手机号输入不完整";
                btnVCode.IsEnabled = false;
                txtPhone.BorderBrush = "#F04646".Brush();
            }
            if (!CheckPhone2())
            {
                xError1.Visibility = Visibility.Visible;
                xError1.Content = "新邮箱和当前绑定邮箱一致";
                txtPhone.BorderBrush = "#F04646".Brush();
            }
            // During a countdown the label differs from the idle text, so a valid number still
            // leaves the button disabled.
            if (Result && btnVCode.Text.ToString() == "获取验证码")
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
            ClearVisibility(txtCode, true);
            UpdateLoginButton();
        }
        private bool CheckPhone2()
        {
            // Exact string comparison against the cached user's number.
            return txtPhone.Text != V.User.phoneNumber;
        }
        private bool CheckPhone1()
        {
            return txtPhone.Text.IsPhone();
        }
        private bool CheckCode()
        {
            Regex reg = new Regex(@"^\d{6}$");
            return reg.IsMatch(txtCode.Text);
        }
        /// <summary>
        /// Only when all three checks pass are both error labels and borders cleared; otherwise any
        /// errors shown earlier stay visible.
        /// </summary>
        private void UpdateLoginButton()
        {
            if (CheckPhone1() && CheckPhone2() && CheckCode())
            {
                xError1.Visibility = Visibility.Collapsed;
                xError2.Visibility = Visibility.Collapsed;
                txtPhone.BorderBrush = "#DCDCDC".Brush();
                txtCode.BorderBrush = "#DCDCDC".Brush();
                btnBind.IsEnabled = true;
                return;
            }
            btnBind.IsEnabled = false;
        }
        private async void btnBind_Click(object sender, RoutedEventArgs e)
        {
            txtCode.BorderBrush = "#DCDCDC".Brush();

            // Visitor logins send the new number and code to the update endpoint in one call;
            // other logins only have the code checked here. In both cases the notify call follows
            // on success.
            ApiResult data = V.LoginMethod == LoginMethod.Visitor ? await Http.PostAsync<ApiResult>(ApiUri.UpdateUserPhone, new { type = "modify_phone", newPhone = txtPhone.Text, code = txtCode.Text }.ToJson(), V.AuthorizationHeader) : await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheck, new { type = "modify_phone", phone = txtPhone.Text, code = txtCode.Text }.ToJson(), V.AuthorizationHeader);//验证验证码是否正确
            if (!data.IsSuccess)
            {
                xError2.Visibility = Visibility.Visible;
                xError2.Content = data.msg;
                txtCode.BorderBrush = "#F04646".Brush();
            }
            else
            {
                string json = await Http.PostAsync(ApiUri.UserNotify, new { account = txtPhone.Text, type = "phone" }.ToJson(), V.AuthorizationHeader);//成功进行通知
                ApiResult result = json.Json<ApiResult>();
                if (result?.IsSuccess != true)
                {
                    xError2.Visibility = Visibility.Visible;
                    xError2.Content = result?.msg;
                    txtCode.BorderBrush = "#F04646".Brush();
                    return;
                }
                // Local state changes only after both server calls succeed.
                V.User.phoneNumber = txtPhone.Text;
                V.MainWindow.VM.MyInformation();
                // WPF accepts DialogResult only on a window opened with ShowDialog, so the host
                // must be shown that way.
                PWindow.DialogResult = true;
                PWindow?.Close();

                if (V.LoginMethod == LoginMethod.Visitor)
                {
                    // The toast targets the main window because the host window has just been
                    // closed.
                    VToastBox.Show(V.MainWindow, new BitmapImage(new Uri("pack://application:,,,/Resource/Images/PhoneToastSuccess.png")), 244, 60);
                }
            }
        }
        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            // Each clear icon's Tag holds the TextBox it empties; clearing the text raises
            // TextChanged, which revalidates.
            Image img = (Image)sender;
            if (img.Tag is TextBox)
            {
                ((TextBox)img.Tag).Text = "";
            }
        }
        private void ClearVisibility(Control sender, bool Vis)
        {
            int len = 0;
            if (sender is TextBox)
            {
                len = ((TextBox)sender).Text.Length;
            }
            // The control's Tag must hold its clear Image, otherwise this cast throws.
            var img = (Image)sender.Tag;
            if (len > 0 && Vis)
            {
                img.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden rather than Collapsed keeps the icon's layout space, so the field does
                // not shift.
                img.Visibility = Visibility.Hidden;
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            PWindow.DialogResult = false;
            PWindow?.Close();
        }

        private void txtPhone_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtPhone, true);
        }

        /// <summary>
        /// Losing focus hides the clear icon whatever the text.
        /// </summary>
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
    }
}
