/*
 * Drives the main window. Loaded wires the breadcrumb title, opens the home page, restores file
 * transfers, registers the hotkey and shows coupons, then notices and promotions in turn. Each
 * menu command either navigates the main frame through UINav with a breadcrumb text, or opens a
 * dialog. The purchase commands all open BuyView and pick its page through the static
 * BuyViewModel.ToPage, which must be set before ToBuy. ForceLogout undoes Loaded's setup and
 * returns to the login window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Models;
using ZalveLix.Pages.CloudDisk;
using ZalveLix.Pages.CloudPhone;
using ZalveLix.Pages.CustomerNotice;
using ZalveLix.Pages.Main;
using ZalveLix.Pages.StarCoins;
using ZalveLix.Pages.Vas;
using ZalveLix.Pages.User;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.ViewModels.Main;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;
using ZalveLix.Views.Main;
using ZalveLix.Views.Notify;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels
{
    /// <summary>主窗口：菜单、页面导航、续费角标与退出登录</summary>
    public partial class MainViewModel : ViewModelBase
    {
        [ObservableProperty]
        private string title = "ZalveLix";

        [ObservableProperty]
        private string userName;

        [ObservableProperty]
        private Visibility isRenewalTip = Visibility.Collapsed;

        [ObservableProperty]
        private int renewalCount;

        /// <summary>
        /// Main is null when View is not a MainView. Loaded uses it without a check, so View must
        /// be the main window by then.
        /// </summary>
        Views.MainView Main => View as Views.MainView;

        /// <summary>主框架当前显示的页面</summary>
        public object ContentView => Main?.xMainFrame.Content;

        public async void Loaded()
        {
            // The title host is set before the first Navigate so the breadcrumb has somewhere to
            // render.
            UINav.TitleHost = Main.xNavTitle;
            SetTitleName();
            ToHome();
            // The transfer list is keyed by user name; ForceLogout saves it under the same name.
            HttpFileTransfer.Current.Load(V.User.username);
            // The hotkey is Ctrl plus the stored key name. Enum.Parse throws if the stored name is
            // not a Key value.
            if (V.UserSettings.IsShortcutKey)
                VWindowsApi.RegisterHotKey(global::Windows.Win32.UI.Input.KeyboardAndMouse.HOT_KEY_MODIFIERS.MOD_CONTROL, Enum.Parse<System.Windows.Input.Key>(V.UserSettings.ShortcutKey));
            // Shown with Show, not ShowDialog, so Loaded goes on to notices at once.
            if (V.User.couponList?.Count > 0)
                new winDiscountCoupon { Owner = V.MainWindow }.Show();
            // Notices are awaited before promotions, so the ad requests start only after the
            // notice request has finished.
            await ShowNotices();
            await ShowPromotions();
        }

        [RelayCommand]
        public void ToHome() => UINav.Navigate(new MultiWinMonitorView(), "云手机");

        /// <summary>购买页（BuyViewModel.ToPage 选页：0 购买，1 续费，6 批量，其他为订单）</summary>
        [RelayCommand]
        public void ToBuy() => UINav.Navigate(new BuyView(new BuyViewModel()), "购买");

        [RelayCommand]
        public void ToRenewal()
        {
            // ToPage is static and is read by the new BuyViewModel that ToBuy creates, so it must
            // be set first. For example, ToRenewal sets 1 for the renewal page.
            BuyViewModel.ToPage = 1;
            ToBuy();
        }

        [RelayCommand]
        public void ToBuyBatch()
        {
            BuyViewModel.ToPage = 6;
            ToBuy();
        }

        [RelayCommand]
        public void ToOrder()
        {
            // A value of 2 is none of 0, 1 or 6, so BuyView shows orders.
            BuyViewModel.ToPage = 2;
            ToBuy();
        }

        [RelayCommand]
        public void ToDeviceAuth() => UINav.Navigate(new AuthView(new AuthViewModel()), "云手机授权");

        /// <summary>
        /// The breadcrumb's first item links back to the authorization list through ToDeviceAuth.
        /// </summary>
        public void ToAuthDetails(long id, int authType) => UINav.Navigate(new AuthDetails { AuthDetailID = id, AuthType = authType, CodeOrAccount = 1 },
            new List<Run> { UINav.RunText("云手机授权", () => ToDeviceAuth()), UINav.RunText("授权详情") });

        [RelayCommand]
        public void ToCoupon() => UINav.Navigate(new Pages.Coupon.Index(), "优惠券");

        [RelayCommand]
        public void ToActivationCode() => UINav.Navigate(new ActiveCode(), "激活码");

        [RelayCommand]
        public void ToActivationCodeBatch() => UINav.Navigate(new ActivationCodeView(new ActivationCodeViewModel()), "批量激活");

        [RelayCommand]
        public void ToStarCoins() => UINav.Navigate(new SSrecord(), "星币");

        [RelayCommand]
        public void ToVas() => UINav.Navigate(new VasIndex(), "增值服务");

        [RelayCommand]
        public void ToOfflineRecords() => UINav.Navigate(new CloudPhoneTimeRecordView(new CloudPhoneTimeRecordViewModel()), "下机记录");

        [RelayCommand]
        public void ToMessage() => UINav.Navigate(new AnnounceAndMessageView(), "消息中心");

        [RelayCommand]
        public void ToDisk() => UINav.Navigate(new DiskMain(), "云盘");

        [RelayCommand]
        public void ToUpload() => UINav.Navigate(new FileView(), "文件上传");

        [RelayCommand]
        public void ToWifi() => VDialogPage.ShowDialog(new Wifi_tongbu(), "WIFI同步", V.MainWindow);

        [RelayCommand]
        public void ToCustomerService() => VDialogPageView.ShowDialog(new CustomerDefault());

        [RelayCommand]
        public void ToOptions() => VDialogPageView.ShowDialog(new OptionsView(new OptionsViewModel()));

        [RelayCommand]
        public void MyInformation() => UINav.Navigate(new PersonalInfo(), "个人信息");

        /// <summary>
        /// The phone number is preferred, and the user name is the fallback.
        /// </summary>
        public void SetTitleName() => UserName = V.User?.phoneNumber ?? V.User?.username;

        [RelayCommand]
        public void ToChangePassword() => VDialogPage.ShowDialog(new ResetPasswordPage(), "修改密码");

        [RelayCommand]
        public void ToResetPassword() => VDialogPage.ShowDialog(new UpdatePhone3(), "重置密码");

        [RelayCommand]
        public void ToBindPhone() => VDialogPage.ShowDialog(new MessagePage(V.User?.phoneNumber, "更换", 0));

        /// <summary>
        /// This opens the same page as ToBindPhone, but with 1 instead of 0 as the last argument.
        /// </summary>
        [RelayCommand]
        public void ToBindEmail() => VDialogPage.ShowDialog(new MessagePage(V.User?.phoneNumber, "更换", 1));

        [RelayCommand]
        public void ToRealName() => VDialogPageView.ShowDialog(new RealNameView(new RealNameViewModel()));

        [RelayCommand]
        public void ToCancelAccount() => VDialogPage.ShowDialog(new UnUser(), "注销账号");

        [RelayCommand]
        public void Logout()
        {
            // Only an explicit true logs out. False or null (a closed dialog) keeps the session.
            if (VMessageDialogViewModel.ShowDialog(V.MainWindow, "提示", "确定退出登录吗？", "退出") == true)
                ForceLogout();
        }

        /// <summary>退出登录：关闭云机窗口和主窗口，回到登录窗口</summary>
        public void ForceLogout()
        {
            // IsLogin guards the sequence, so a second call after logout does nothing.
            if (!V.IsLogin) return;
            V.IsLogin = false;
            // Transfers are saved while V.User is still set, because it is cleared below.
            HttpFileTransfer.Current.Save(V.User?.username);
            VWindowsApi.UnregisterHotKey();
            // Cloud phone windows are closed before the main window, so none stay open after
            // logout.
            VWindow.CloseWindows<Views.VMediaChannelView>();
            Main?.Close();
            V.User = null;
            // Login is queued on the dispatcher so it runs after the current close has finished.
            Application.Current.Dispatcher.BeginInvoke(App.ShowLogin);
        }

        /// <summary>登录后弹出公告（设置了不再提示则不弹）</summary>
        async Task ShowNotices()
        {
            // A user setting can turn off the notice popup entirely.
            if (VSettings.Get().NoticePopupNotTips) return;
            var notices = (await Http.GetAsync<ApiResult>(ApiUri.GetNoticePopUpPush, V.AuthorizationHeader))?.As<List<NoticePopupModel>>("data");
            if (notices?.Count > 0)
                VDialogPageView.ShowDialog(new NoticePopupView(new NoticePopupViewModel(notices)));
        }

        /// <summary>会员抽奖、主窗口悬浮广告和弹窗广告</summary>
        async Task ShowPromotions()
        {
            // The float ad is fetched first because the lottery view is also given it, through
            // luckDraw.Api.
            var floatAd = await VADService.GetAdInfoByAdPlace(AdPlacement._23, 1080, 960);
            var luckDraw = (await Http.GetAsync<ApiResult>(ApiUri.MemberLuckDrawInfo, V.AuthorizationHeader))?.As<MemberLuckDrawInfo>("data");
            // The lottery panel appears only when activityStatus is 1.
            if (luckDraw?.activityStatus == 1)
            {
                luckDraw.Api = floatAd;
                VAdornerLayer.AddMainWindowLayer(nameof(MemberLuckDrawInfoView), new MemberLuckDrawInfoView(new MemberLuckDrawInfoViewModel(luckDraw)));
            }
            if (HasAd(floatAd))
                VAdornerLayer.AddMainWindowLayer(nameof(FloatPopupView), new FloatPopupView(new FloatPopupViewModel(floatAd)));
            var popupAd = await VADService.GetAdInfoByAdPlace(AdPlacement._2, 1080, 960);
            if (HasAd(popupAd))
                VAdornerLayer.AddMainContentBlankAdorner(nameof(PromotionPopup), new PromotionPopup(popupAd) { adPlacement = AdPlacement._2 }, 0.3);

            // An ad counts as present only if the call succeeded and data is a non-empty JSON
            // array.
            static bool HasAd(ApiResult api) => api?.IsSuccess == true && api.data.ValueKind == System.Text.Json.JsonValueKind.Array && api.data.GetArrayLength() > 0;
        }
    }
}
