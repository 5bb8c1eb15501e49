/*
 * Drives a WPF change-password page hosted in a window. The user types a current and a new
 * password, each in a PasswordBox paired with a plain TextBox inside a Border that is shown for
 * the reveal mode, and each box keeps its clear icon in its Tag. Typing events keep the paired
 * boxes in sync, restyle borders, toggle the clear icon through ClearVisibility and re-evaluate
 * the OK button through UpdateButton. On OK the current password is RSA-encrypted and checked with
 * the server, then both passwords are sent in a PUT. Success saves the new password in the
 * per-phone native config, closes the host window and forces a logout after a toast.
 */
using System;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using System.Net.Http;
using System.Text.RegularExpressions;
using ZalveLix.WindowViews;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZalveLix.Pages.User;

/// <summary>
/// ResetPasswordPage.xaml 的交互逻辑
/// </summary>
public partial class ResetPasswordPage
{
    public ResetPasswordPage()
    {
        InitializeComponent();
        // pwindow stays null until Loaded fires, and every Close call uses ?., so closing before
        // then does nothing.
        Loaded += ResetPasswordPage_Loaded;
    }

    /// <summary>
    /// Host window read from UI.GetTag at load; it is null if the tag is not a Window.
    /// </summary>
    Window pwindow;
    private void ResetPasswordPage_Loaded(object sender, RoutedEventArgs e)
    {
        pwindow = UI.GetTag(this) as Window;
        lblPhoneTitle.Text = V.User.phoneNumber;
    }

    private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
    }

    /// <summary>
    /// 设置为密码格式
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PasswordShowCollapsed(object sender ,PasswordBox pwd ,Border border )
    {
        (sender as Image).Source = new BitmapImage(new Uri("../../Resource/Images/yincang_icon.png", UriKind.Relative));
        // Returns to masked mode by showing and focusing the PasswordBox and collapsing the reveal
        // Border; the text is already mirrored by the TextChanged handlers.
        pwd.Visibility = Visibility.Visible;
        pwd.Focus();
        border.Visibility = Visibility.Collapsed;
    }
    /// <summary>
    /// 设置明文格式
    /// </summary>
    void PasswordShowVisible(object sender, PasswordBox pwd, Border border,TextBox pwd2)
    {
        // Acts as a toggle: a visible reveal Border means go back to masked mode, otherwise
        // reveal, but only when the password has non-whitespace content, so an empty field keeps
        // its icon unchanged.
        if (border.Visibility == Visibility.Visible)
        {
            PasswordShowCollapsed(sender, pwd, border);
        }
        else
        {
            if (!string.IsNullOrWhiteSpace(pwd.Password))
            {
                (sender as Image).Source = new BitmapImage(new Uri("../../Resource/Images/xianshi_icon.png", UriKind.Relative));
                pwd.Visibility = Visibility.Collapsed;
                border.Visibility = Visibility.Visible;
                // Setting the TextBox text fires its TextChanged handler, which writes the same
                // text back into the PasswordBox; ClearVisibility then hides the collapsed
                // PasswordBox's clear icon.
                pwd2.Text = pwd.Password;
                ClearVisibility(pwd, false); 
                pwd2.Focus();
            }
        }
    }

    private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
    {
        Image img = sender as Image;
        // The image names i1 and i2 choose which pair to toggle; any other name does nothing.
        if (img.Name == "i1")
        {
            PasswordShowVisible(sender, txtPassword1, PasswordShow1,txtPasswordShow1);
        }
        else if (img.Name == "i2")
        {
            PasswordShowVisible(sender, txtPassword2, PasswordShow2, txtPasswordShow2);
        }
    }

    /// <summary>
    /// 更新保存按钮状态
    /// </summary>
    private void UpdateButton()
    {
        // CheckPwd1 returns true for any input, so in practice the new password's format alone
        // decides whether OK is enabled.
        if (CheckPwd1() && CheckPwd2())
        {
            btnOk.IsEnabled = true;
            return;
        }
        btnOk.IsEnabled = false;
    }

    /// <summary>
    /// 原密码输入
    /// </summary>
    /// <returns></returns>
    private bool CheckPwd1()
    {
        return true;
    }

    /// <summary>
    /// 新密码输入
    /// </summary>
    /// <returns></returns>
    private bool CheckPwd2()
    {
        // Anchored pattern of 8 to 16 ASCII letters or digits only, e.g. "abc12345" (8 chars)
        // passes, while "abc1234" (7) and "abc_12345" fail.
        Regex regex = new Regex(@"^[a-zA-Z0-9]{8,16}$");
        return regex.IsMatch(txtPassword2.Password);
    }

    /// <summary>
    /// The current password is encrypted once and reused both for the server check and as
    /// oldPassword in the update request.
    /// </summary>
    private async void btnOk_Click(object sender, RoutedEventArgs e)
    {
        // 使用公钥加密密码
        var psd1 = await V.GetRsaPassword(txtPassword1.Password);

        // 验证原密码
        var checkresult = await Http.PostAsync<ApiResult>(ApiUri.CheckUpdatePsw, new { password = psd1 }.ToJson(), V.AuthorizationHeader);
        // A failed check shows the error label, sets the same brush on both boxes of the
        // current-password pair and returns before any update request.
        if (!checkresult.IsSuccess)
        {
            xError1.Visibility = Visibility.Visible;
            xError1.Content = "原密码错误";
            txtPassword1.BorderBrush = "#F04646".Brush();
            txtPasswordShow1.BorderBrush = "#F04646".Brush();
            txtPassword1.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            txtPassword2.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            return;
        }
        else
        {
            xError1.Visibility = Visibility.Collapsed;
            txtPassword1.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            txtPassword2.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
        }

        // The page stays disabled while the update runs; only the failure branch re-enables it,
        // since success closes the host window.
        this.IsEnabled = false;

        // 使用公钥加密密码
        var psd2 = await V.GetRsaPassword(txtPassword2.Password);

        // Null encrypted values are sent as empty strings; a null parsed result compares unequal
        // to true and so takes the failure branch.
        var msgResult = (await Http.PutAsync(ApiUri.UserPasswordNew, new { oldPassword = psd1 ?? "", newPassword = psd2 ?? "" }.ToJson(), V.AuthorizationHeader)).Json<ApiResult>();

        if (msgResult?.IsSuccess == true)
        {
            // The stored password for this phone number is replaced only if a config entry already
            // exists; no new entry is created.
            var userconfig = NativeConfig.Get(V.User.phoneNumber);
            if (userconfig != null)
            {
                userconfig.password2 = txtPassword2.Password;
                NativeConfig.Save();
            }
            gContent.Visibility = Visibility.Hidden;
            gOk.Visibility = Visibility.Visible;
            pwindow?.Close();

            // The main window stays disabled until the toast's callback runs ForceLogout after
            // 2000 ms.
            V.MainWindow.IsEnabled = false;

            var accessJwtToken = V.CloundAuthorizationHeader;

            VToastBox.Show(V.MainWindow, new BitmapImage(new Uri("pack://application:,,,/Resource/Images/PasswodToastSuccess.png")), 364, 60, () =>
            {
                // 强制下线
                V.MainWindow.VM.ForceLogout();
            }, ms: 2000);
        }
        else
        {
            this.IsEnabled = true;
            // Shows the server's message, or a fallback text when the result or its msg is null.
            VToastBox.Show(this, msgResult?.msg ?? "修改失败", 60, 170, ms: 2000);
        }
    }

    private void txtPasswordShow1_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Mirrors the revealed text into the PasswordBox so Password stays the value that is
        // validated and sent; this also fires PasswordChanged, which re-runs validation.
        txtPassword1.Password = txtPasswordShow1.Text;
        ClearVisibility(sender, true);
        ClearVisibility(txtPassword1, false);
    }

    private void txtPasswordShow2_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Same mirroring for the new password; the resulting PasswordChanged event updates the OK
        // button.
        txtPassword2.Password = txtPasswordShow2.Text;
        ClearVisibility(sender, true);
    }

    private void txtPassword1_PasswordChanged(object sender, RoutedEventArgs e)
    {
        // Resets borders and hides the error label on every edit, so an error from the server
        // disappears as soon as the user types.
        txtPassword1.BorderBrush = "#DCDCDC".Brush();
        txtPasswordShow1.BorderBrush = "#DCDCDC".Brush();
        xError1.Visibility = Visibility.Collapsed;

        if (txtPassword1.Password.Length > 0)
        {
            if (!CheckPwd1())
            {
                xError1.Visibility = Visibility.Visible;
                xError1.Content = "原密码错误"; 
                txtPassword1.BorderBrush = "#F04646".Brush();
                txtPasswordShow1.BorderBrush = "#F04646".Brush();
                txtPassword1.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                txtPassword2.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            }
            else
            {
                txtPassword1.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                txtPassword2.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            }
        }

        UpdateButton();
        ClearVisibility(sender, true);
    }

    private void txtPassword2_PasswordChanged(object sender, RoutedEventArgs e)
    {
        // Border brushes depend on whether the new-password box has content; when it is empty,
        // both boxes get the same neutral brush.
        if (txtPassword2.Password.Length > 0)
        {
            txtPassword2.BorderBrush = "#3666F2".Brush();
            txtPasswordShow2.BorderBrush = "#F04646".Brush();
        }
        else
        {
             txtPassword2.BorderBrush = "#E9E9E9".Brush();
            txtPasswordShow2.BorderBrush = "#E9E9E9".Brush();
        }
        UpdateButton();
        ClearVisibility(sender, true);
    }

    private void txtPassword3_PasswordChanged(object sender, RoutedEventArgs e)
    {
        ClearVisibility(sender, true);
    }

    /// <summary>
    /// 清除密码
    /// </summary>
    private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
    {
        // The clear icon's Tag names its box; clearing it fires that box's change handler, which
        // hides the icon through ClearVisibility.
        Image img = sender as Image;
        if (img.Tag is TextBox box)
            box.Text = "";
        else if (img.Tag is PasswordBox box2)
            box2.Password = "";
    }

    /// <summary>
    /// 显示
    /// </summary>
    /// <param name="sender"></param>
    private void ClearVisibility(object sender, bool Vis)
    {
        // Expects every box passed here to hold its clear Image in Tag, the reverse of the
        // icon-to-box link used by Image_MouseLeftButtonDown_2.
        var _sender = sender as Control;
        int Length = 0;
        if (_sender is TextBox box)
            Length = box.Text.Length;
        else if (_sender is PasswordBox box2)
            Length = box2.Password.Length;

        var qcImgPwd = (Image)_sender.Tag;

        // The icon shows only when the box has text and the caller asks for it, e.g. focusing a
        // box holding "abc" shows it and losing focus hides it; Hidden keeps its layout space.
        if (Length > 0 && Vis)
        {
            qcImgPwd.Visibility = Visibility.Visible;
        }
        else
        {
            qcImgPwd.Visibility = Visibility.Hidden;
        }
    }

    private void Password_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // WPF text boxes deliver space through key events rather than PreviewTextInput, so it is
        // blocked here separately.
        if(e.Key == Key.Space)
        {
            e.Handled = true;
        }
    }

    private void Password_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Each text-input chunk must be exactly one letter or digit, so a multi-character
        // composition is rejected as a whole.
        var regex = new Regex("^[a-zA-Z0-9]$");
        if (!regex.IsMatch(e.Text))
        {
            e.Handled = true;
        }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        pwindow?.Close();
    }

    private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Closes the host window first, then opens the phone-based reset dialog modally over the
        // main window; the toast appears only if that reset succeeds.
        pwindow?.Close();
        var rp = new ResetPasswordPhone() { JumpPhone = V.User.phoneNumber};
        rp.OnResetpasswd += (bool isSuccess, string phone) =>
        {
            if (isSuccess)
            {
                VToastBox2.Show(2000, V.MainWindow);
            }
        };
        rp.Owner = V.MainWindow;
        rp.ShowDialog();
    }

    private void txtPassword1_GotFocus(object sender, RoutedEventArgs e)
    {
        // The focus handlers below all follow this pattern: show the box's clear icon on focus
        // when it has text, and hide it on blur.
        ClearVisibility(sender, true);
    }

    private void txtPassword1_LostFocus(object sender, RoutedEventArgs e)
    {
        ClearVisibility(sender, false);
    }

    private void txtPasswordShow2_GotFocus(object sender, RoutedEventArgs e)
    {
        ClearVisibility(sender, true);
    }


    private void txtPasswordShow2_LostFocus(object sender, RoutedEventArgs e)
    {
        ClearVisibility(sender, false);
    }

    private void txtPassword2_GotFocus(object sender, RoutedEventArgs e)
    {
        ClearVisibility(sender, true);
    }

    private void txtPassword2_LostFocus(object sender, RoutedEventArgs e)
    {
        ClearVisibility(sender, false);
    }

    private void txtPasswordShow1_GotFocus(object sender, RoutedEventArgs e)
    {
        ClearVisibility(sender, true);
    }

    private void txtPasswordShow1_LostFocus(object sender, RoutedEventArgs e)
    {
        ClearVisibility(sender, false);
    }
}
