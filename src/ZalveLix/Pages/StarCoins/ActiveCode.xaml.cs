/*
 * Lets the user enter an activation code and redeem it. Typed and pasted input is limited to
 * letters, digits and hyphens, and is regrouped into blocks of four separated by spaces. Those
 * spaces are stripped again before the code is sent. The button sends the code to
 * VLogic.ActivationCodeUse and, depending on the returned status and codeType, opens the cloud
 * phone redemption page, opens a result page or shows a toast. A clear icon and focus-dependent
 * border colours complete the text box behaviour.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.StarCoins
{
    /// <summary>
    /// 输入激活码
    /// </summary>
    public partial class ActiveCode : UserControl
    {
        public ActiveCode()
        {
            InitializeComponent();
            // Paste is intercepted here instead of in PreviewTextInput, because pasted text does
            // not pass through that event and must be validated and regrouped as a whole.
            DataObject.AddPastingHandler(this.txtCode, TextBoxPastingEvent);
            txtCode.TextInput += TxtCode_TextInput;
        }

        private void TxtCode_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void TextBoxPastingEvent(object sender, DataObjectPastingEventArgs e)
        {
            // Spaces are removed first, so a code copied in already grouped form still passes the
            // character check.
            string str = e.DataObject.GetData(typeof(string)).ToString();
            str = str.Replace(" ", "");
            if (!Regex.IsMatch(str, @"^[0-9a-zA-Z-]+$"))
            {
                e.CancelCommand();
            }
            else
            {
                // Inserts a space after every full block of four, e.g. "ABCDEFGHIJ" becomes "ABCD
                // EFGH IJ" and "ABCDEFGH" becomes "ABCD EFGH " with a trailing space.
                string newStr = System.Text.RegularExpressions.Regex.Replace(str, ".{4}", "$0 ");//字符串分割
                txtCode.Text = newStr;
                txtCode.SelectionStart = newStr.Length;
                // The paste is cancelled even on success because the formatted text was already
                // written to the box; letting it proceed would insert the raw text again.
                e.CancelCommand();
            }
        }
        /// <summary>
        /// Set by PreviewTextInput for accepted keystrokes so that txtCode_TextChanged regroups
        /// only after typing, not after its own edits or after a paste.
        /// </summary>
        private bool isTyped;
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejected input is marked handled so that it never reaches the text box, and isTyped
            // stays false.
            if (e != null && !Regex.IsMatch(e.Text, @"^[0-9a-zA-Z-]+$"))
            {
                e.Handled = true;
                return;
            }
            isTyped = true;
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtCode.Text)) return;
            // Removes the grouping spaces, so the service receives the bare code.
            var code = txtCode.Text.Replace(" ","");
            VLoding2.Loading(V.MainWindow, true, "正在兑换...");
            var result = await VLogic.ActivationCodeUse(code);
            var activationCode = result.As();
            VLoding2.Loading(false,"正在兑换...");
            if (activationCode != null)
            {
                // Only status 1 and status 0 are acted on. Any other status, or a codeType not
                // listed under these cases, ends the click with the loading overlay already hidden
                // and no message.
                switch (activationCode.status)
                {
                    case 1:
                        switch (activationCode.codeType)
                        {
                            case 1:
                                // When the result status is 2009, the card id list for this code
                                // is fetched first and stored on activationCode.phoneList. An
                                // empty array is used if nothing comes back, so the next page
                                // never receives a null list.
                                if (result?.status == 2009)
                                {
                                    var result2 = await VLogic.GetActivationCodeUserCardIdList(code);
                                    activationCode.phoneList = result2?.As()?.ToArray() ?? System.Array.Empty<CloudPhoneModel>();

                                    if (result2?.IsSuccess == false || activationCode is null)
                                    {
                                        VToastBox.ShowWarning(result2?.msg ?? "操作失败");
                                        return;
                                    }
                                    UINav.Navigate(new ActivationCodeUse(code, activationCode), new List<Run>()
                                        {
                                            UINav.RunText("激活码",this),
                                            UINav.RunText("云手机兑换"),
                                        });
                                }
                                else
                                {
                                    UINav.Navigate(new ActivationCodeUse(code, activationCode), new List<Run>()
                                        {
                                            UINav.RunText("激活码",this),
                                            UINav.RunText("云手机兑换"),
                                        });
                                }
                                break;
                        }
                        break;
                    case 0:
                        switch (activationCode.codeType)
                        {
                            case 1:
                                // An unrecognised timeUnit leaves unit empty, so the number is
                                // shown without a unit.
                                var unit = "";
                                switch (activationCode.timeUnit)
                                {
                                    case "day":
                                        unit = "天";
                                        break;
                                    case "hour":
                                        unit = "小时";
                                        break;
                                    case "minute":
                                        unit = "分钟";
                                        break;
                                    case "second":
                                        unit = "秒";
                                        break;
                                }
                                // For example, codeValue 30 with timeUnit "day" produces "30天"
                                // followed by mealTypeName and the fixed package suffix.
                                var text = $"{activationCode.codeValue}{unit}{activationCode.mealTypeName}云手机套餐";
                                UINav.Navigate(new SSuccess(activationCode.codeType, text), new List<Run>()
                                    {
                                        UINav.RunText("激活码",this),
                                        UINav.RunText("兑换结果"),
                                    });
                                break;

                            case 2:
                                UINav.Navigate(new SSuccess(activationCode.codeValue.Value), new List<Run>()
                                    {
                                        UINav.RunText("激活码",this),
                                        UINav.RunText("兑换结果"),
                                    });
                                break;

                            case 3:
                                // For codeType 3 the server message is shown as a success toast
                                // and the user stays on this page.
                                VToastBox.ShowSuccess(result?.msg ?? "操作失败");
                                break;
                        }
                        break;
                }

            }
            else
            {
                // A null parsed payload is treated as a failure and shows the server message, or a
                // generic fallback when there is none.
                VToastBox.ShowWarning(result?.msg ?? "操作失败");
                return;
            }
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCode.Text.Length > 0)
            {
                btnOk.IsEnabled = true;
                qcImg.Visibility = Visibility.Visible;
            }
            else
            {
                btnOk.IsEnabled = false;
                qcImg.Visibility = Visibility.Hidden;
            }
            // isTyped is cleared before tb.Text is assigned because that assignment raises
            // TextChanged again. Clearing it first stops the nested call from reformatting a
            // second time.
            if (isTyped)
            {
                isTyped = false;
                TextBox tb = (TextBox)sender;
                tb.Text = tb.Text.Replace(" ", "");
                tb.Text = System.Text.RegularExpressions.Regex.Replace(tb.Text, ".{4}", "$0 ");
                // The caret is moved to the end, because replacing Text would otherwise leave it
                // at the start.
                tb.SelectionStart = tb.Text.Length;
            }
        }

        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            txtCode.Text = "";
        }

        private void txtCode_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCode.BorderBrush = "#3666F2".Brush();
            // The clear icon is shown only while the box has focus and contains text; LostFocus
            // hides it again.
            if (txtCode.Text.Length > 0)
            {
                qcImg.Visibility = Visibility.Visible;
            }else
                qcImg.Visibility = Visibility.Hidden;
        }

        private void txtCode_LostFocus(object sender, RoutedEventArgs e)
        {
            txtCode.BorderBrush = "#DCDCDC".Brush();
            qcImg.Visibility = Visibility.Hidden;
        }

      
    }
}
