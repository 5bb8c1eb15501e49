/*
 * Shows the details of one authorization record and lets the user copy its code or account, or
 * revoke it. The owner sets AuthDetailID, CodeOrAccount and AuthType before the control loads,
 * because the Loaded handler reads them when it fetches the record through VLogic and fills the
 * labels. The fetch also stores PhoneName, which the revoke handler later shows in its
 * confirmation prompt. Revoking asks for confirmation, calls VLogic.RevokeAuth with the same ID,
 * and on success navigates back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.CloudPhone
{
    /// <summary>
    /// AuthDetails.xaml 的交互逻辑
    /// </summary>
    public partial class AuthDetails : UserControl
    {
        /// <summary>
        /// Identifies the record both when fetching details and when revoking, so it must be set
        /// before Loaded fires.
        /// </summary>
        public long AuthDetailID
        {
            get;
            set;
        }
        // 授权码 或者 子账户的类型，0 授权码，1 子账号
        public int CodeOrAccount
        {
            get;
            set;
        }

        // 授权看管或者 分享 1授权看管，也就是自己在授权云机上的授权纪录 2 分享
        public int AuthType
        {
            get;
            set;
        }
        public string PhoneName
        {
            get;
            set;
        }

        public AuthDetails()
        {
            InitializeComponent();
        }

        private async void ShowAuthInfo()
        {
            var record = await VLogic.GetAuthRecordDetails(AuthDetailID);
            if(record!=null)
            {
                // Shared records (type 2) cannot be cancelled from here, so the button is hidden.
                // Other types keep whatever visibility the XAML gives it.
                if (AuthType == 2)
                {
                    btnCancel.Visibility = Visibility.Collapsed;

                }
                // Kept so the cancel confirmation can name the phone.
                PhoneName = record.phoneName;
                // A value of 0 shows the authorization code with its status panel. Any other value
                // shows the sub-account, and the status panel is hidden.
                if (CodeOrAccount == 0)
                {
                    // 授权码
                    lbAuthType.Content = "授权码:";
                    lbAuthNum.Content = record.authCode;
                    spCodeStatus.Visibility = Visibility.Visible;
                }
                else
                {
                    // 子账户
                    lbAuthType.Content = "授权账号:";
                    lbAuthNum.Content = record.subUser;
                    spCodeStatus.Visibility = Visibility.Collapsed;
                }
                lbAuthority.Content = record.authority == 0 ? "不可控制" : "可控制";
                lbAuthStatus.Content = record.authStatus == 0 ? "未使用" : "使用中";
                lbExceptTime.Content = record.exceptTime;
                lbPhoneName.Content = record.phoneName;
                //授权剩余有效时间（分钟）
                int validMinutes = record.validTime ?? 0;
                int hours = 0;
                int min = 0;
                string timeStr = string.Empty;
                // The branch order matters: expired first, then 60–1440 minutes as hours and
                // minutes (125 gives "2小时5分钟", and exactly 1440 gives "24小时0分钟"), then under an
                // hour as minutes, and otherwise days.
                if (validMinutes <= 0)
                {
                    timeStr = "已过期";
                    lbAuthDays.Content=timeStr;
                }
                else if (validMinutes >=60&& validMinutes<= 1440)
                {
                    hours = validMinutes / 60;
                    timeStr = hours + "小时";
                    min = validMinutes % 60;
                    timeStr += min + "分钟";
                    lbAuthDays.Content=timeStr;
                }
                else if (validMinutes < 60)
                {
                    lbAuthDays.Content=validMinutes+"分";
                }
                else
                {
                    // Partial days round up. 1441 minutes gives 2 days, while 2880 gives exactly
                    // 2.
                    int day = validMinutes % 1440 == 0 ? validMinutes / 1440 : validMinutes / 1440 + 1;
                    timeStr = day + "天";
                    lbAuthDays.Content=timeStr;
                }
            }else
            {
                // With no record, the labels keep their XAML defaults and cancelling is disabled.
                btnCancel.Visibility = Visibility.Collapsed;
            }
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // Copies whichever value the number label shows: the code or the sub-account,
            // depending on CodeOrAccount.
            Clipboard.SetDataObject(lbAuthNum.Content.ToString());
            VToastBox.Show(this, "已复制到剪贴板", 60, 170, 2000, VToastState.Success);
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // The phone name is highlighted inside the prompt, and revocation runs only when the
            // user confirms with OK.
            if(VDialogBox.Show(new Run[] {
                new Run { Text = "确定取消 " },
                new Run { Text = PhoneName }.Also(it => it.Foreground = "#3666F2".Brush()),
                new Run { Text = " 云手机的授权？" } },
                "系统消息", MessageBoxButton.OKCancel, null))
            {
                var tRet = await VLogic.RevokeAuth(AuthDetailID);
                if (!tRet.IsSuccess)
                {
                    // On failure the server message is shown and the page stays open.
                    VToastBox.Show(this, tRet.msg, 60, 170, 2000, VToastState.Warning);
                }
                else
                {
                    VToastBox.Show(this, "取消授权成功", 60, 170, 2000, VToastState.Success);
                    UINav.GoBack();
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Not awaited, because ShowAuthInfo is async void. The labels fill in once the request
            // completes.
            ShowAuthInfo();
        }

        private void imgCopy_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same copy behaviour as the copy button, triggered from the image instead.
            Clipboard.SetDataObject(lbAuthNum.Content.ToString());
            VToastBox.Show(this, "已复制到剪贴板", 60, 170, 2000, VToastState.Success);
        }
    }
}
