/*
 * Backs a draggable floating lottery entry over the main window; its drag handling matches the
 * floating popup. Loaded places the entry at the bottom left, sets its image and starts either a
 * countdown or the purchase label. A double click acts on intoType from the API result: it shows
 * an ad as a promotion popup or opens an activity page. MemberLuckDrawInfo carries the inputs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Pages.Main;

namespace ZalveLix.ViewModels.Main
{
    /// <summary>
    /// 会员抽奖消息
    /// </summary>
    public class MemberLuckDrawInfoViewModel : ViewModelBase
    {
        private System.Uri _imageUri = new("/Resource/Images/choujiang.png", UriKind.RelativeOrAbsolute);

        /// <summary>
        /// 文字说明
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        /// <summary>
        /// X坐标
        /// </summary>
        public double X
        {
            get { return _X; }
            set { SetProperty(ref _X, value); }
        }

        /// <summary>
        /// Y坐标
        /// </summary>
        public double Y
        {
            get { return _Y; }
            set { SetProperty(ref _Y, value); }
        }

        /// <summary>
        /// 图片路径
        /// </summary>
        public System.Uri ImageUri
        {
            get { return _imageUri; }
            set { SetProperty(ref _imageUri, value); }
        }

        MemberLuckDrawInfo info;
        public MemberLuckDrawInfoViewModel(MemberLuckDrawInfo info)
        {
            this.info = info;
            // This timer is replaced in Loaded when a countdown starts. Unloaded stops whichever
            // timer is current.
            _timer = new System.Windows.Threading.DispatcherTimer();
        }

        public void Loaded(RoutedEventArgs e)
        {
            _userControl = e.Source as UserControl;
            X = 0;
            Y = V.MainWindow.ActualHeight - 20 - _userControl.Height;
            // A null Api leaves floatImg null, so the packaged image stays.
            var floatImg = info.Api?.As<string>("[0].floatImg");
            if (!string.IsNullOrWhiteSpace(floatImg))
            {
                ImageUri = new System.Uri(floatImg);
            }
            var status = info.status;
            // Status 1 counts down from expireSecond once per second. For example, 90 shows
            // 00:01:30, then 00:01:29, and at zero the purchase label replaces the time and the
            // timer stops. Any other status shows the label at once.
            if (status == 1)
            {
                _expireSecondTime = TimeSpan.FromSeconds(info.expireSecond);
                Text = _expireSecondTime.ToString();
                // The tick work runs through the application dispatcher, so the countdown field
                // and the bound Text change on the UI thread.
                _timer = VTimer.Timer(1000, x =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _expireSecondTime -= TimeSpan.FromSeconds(1);
                        if (_expireSecondTime.TotalSeconds <= 0)
                        {
                            Text = "立即抢购";
                            _timer.Stop();
                            return;
                        }
                        Text = _expireSecondTime.ToString();
                    });
                });
            }
            else
            {
                Text = "立即抢购";
            }
        }

        public void Unloaded()
        {
            _timer?.Stop();
        }

        public async void MouseLeftButtonDown(MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (mouseButtonEventArgs is null) return;

            // A double click acts on intoType from the first API item and never starts a drag.
            // Types other than 1 and 2 do nothing.
            if (mouseButtonEventArgs.ClickCount >= 2)
            {
                //获取广告信息
                if (info.Api?.As<int>("[0].intoType") == 1)
                {
                    // This check runs before the ad request, so an open promotion popup blocks a
                    // second request and popup.
                    if (VAdornerLayer.MainContentContainsLayer(nameof(PromotionPopup))) return;
                    var adPlacement = AdPlacement._2;
                    // The ad is requested with the fixed arguments 1080 and 960. The popup is
                    // added only if the call succeeds and returns at least one image URL.
                    var api = await VADService.GetAdInfoByAdPlace(adPlacement, 1080, 960);
                    var imgs = api.As<List<string>>("[0].imgUrls");
                    if (api.IsSuccess && imgs != null && imgs.Count > 0)
                        VAdornerLayer.AddMainContentBlankAdorner(nameof(PromotionPopup), new Pages.Main.PromotionPopup(api) { adPlacement = adPlacement }, 0.3);
                }
                else if (info.Api?.As<int>("[0].intoType") == 2)
                {
                    var activityUrl = info.Api?.As<string>($"[{0}].clickUrl") ?? "";
                    if (string.IsNullOrWhiteSpace(activityUrl)) return;
                    // needToken is replaced by the user's token and &type=pc is appended. For
                    // example, /h5/activity/lottery?t=needToken becomes
                    // /h5/activity/lottery?t=TOKEN&type=pc.
                    var newActivityUrl = activityUrl.Replace("needToken", V.User.token) + "&type=pc";
                    if (newActivityUrl.Contains("/h5/activity/lottery"))
                    {//不打开浏览器窗口
                        // The address is handed over through a static property on
                        // WebBrowserViewModel, set before the page is created and navigated to.
                        WebBrowserViewModel.Address = newActivityUrl;
                        ZalveLix.Common.UINav.Navigate(new Views.Main.WebBrowserView(new WebBrowserViewModel()), "活动");
                    }
                    else
                    {//其他活动地址仍然打开浏览器窗口
                        ZalveLix.Foundation.WindowsShell.Start(newActivityUrl);
                    }
                }
                return;
            }
            // A single press starts a drag by recording the pointer's offset from the entry's
            // top-left corner, relative to the main window content.
            if (mouseButtonEventArgs.ButtonState == MouseButtonState.Pressed)
            {
                _isMove = true;
                var p = mouseButtonEventArgs.GetPosition(V.MainWindow.Content as UIElement);
                _pos_move.X = p.X - X;
                _pos_move.Y = p.Y - Y;
            }
        }

        /// <summary>
        /// 鼠标左键弹起
        /// </summary>
        public void MouseLeftButtonUp()
        {
            _isMove = false;
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="mouseEventArgs"></param>
        public void MouseMove(MouseEventArgs mouseEventArgs)
        {
            if (mouseEventArgs is null) return;
            if (_isMove && mouseEventArgs.LeftButton == MouseButtonState.Pressed)
            {
                // The entry is clamped to 0 first, then to the window size minus 20 minus the
                // control size, as in the floating popup.
                var pos = mouseEventArgs.GetPosition(V.MainWindow.Content as UIElement) - _pos_move;
                if (pos.X < 0)
                {
                    pos.X = 0;
                }
                if (pos.Y < 0)
                {
                    pos.Y = 0;
                }
                if (pos.X + _userControl.Width > V.MainWindow.ActualWidth - 20)
                {
                    pos.X = V.MainWindow.ActualWidth - 20 - _userControl.Width;
                }
                if (pos.Y + _userControl.Height > V.MainWindow.ActualHeight - 20)
                {
                    pos.Y = V.MainWindow.ActualHeight - 20 - _userControl.Height;
                };

                X = pos.X;
                Y = pos.Y;
            }
        }

        private UserControl _userControl;
        private System.Windows.Point _pos_move;
        private System.Windows.Threading.DispatcherTimer _timer;
        private bool _isMove;
        private TimeSpan _expireSecondTime;
        private string _text;
        private double _X;
        private double _Y;
    }

    /// <summary>
    /// Input for the lottery entry. status 1 selects the countdown, and expireSecond is its length
    /// in seconds. Api supplies floatImg, intoType and clickUrl from its first item.
    /// </summary>
    public class MemberLuckDrawInfo
    {
        public int activityStatus { get; set; }
        public int expireSecond { get; set; }
        public int status { get; set; }
        public string? activityStateImage { get; set; }
        public ApiResult Api { get; set; }
    }

}
