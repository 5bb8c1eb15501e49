/*
 * Shows an ad popup in the main content adorner layer and closes it after a countdown or when it
 * is clicked. The constructor sends a tracking report and stores the ad result both in a field and
 * on root.Tag. On load, the first entry's media type, URLs and wait time fill the GIF, image or
 * video element, and then the close timer starts. A click reports and dispatches the ad action,
 * then either expands the popup in place or closes it through Button_Click, which the timer also
 * calls. Closing a popup of placement _2 can open one follow-up popup for placement _23, gated by
 * a static first-show flag.
 */
using ZalveLix.Business;
using ZalveLix.Common;
using Serilog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using XamlAnimatedGif;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Pages.Main
{
    /// <summary>
    /// 推广弹窗
    /// </summary>
    public partial class PromotionPopup : Page
    {
        /// <summary>
        /// Closes the popup when it ticks. It is stopped on unload, on close, and when action type
        /// 6 expands the popup.
        /// </summary>
        private readonly DispatcherTimer popTimer = new();
        private ApiResult api;
        /// <summary>
        /// Seconds before the popup closes itself, read from the ad's first entry; 0 becomes 3.
        /// </summary>
        private int waitTime;

        /// <summary>
        /// Set by whoever creates the popup. Only _2 lets closing fetch a follow-up ad, and the
        /// follow-up is given _23, so the chain stops after one.
        /// </summary>
        public AdPlacement adPlacement;

        public PromotionPopup(ApiResult api)
        {
            InitializeComponent();
            // 推送埋点上报
            VADService.ADDataReporting(api, AdTrackType._1001, AdActivityStatus.state０);

            // The click handler acts only when root.Tag is an ApiResult, so the result is kept
            // there as well as in api.
            root.Tag = api;
            this.api = api;

            this.Loaded += PromotionPopup_Loaded;
            this.Unloaded += PromotionPopup_Unloaded;
        }
        /// <summary>
        /// 在页面离开的时候，要停止popTimer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PromotionPopup_Unloaded(object sender, RoutedEventArgs e)
        {
            popTimer?.Stop();
        }

        /// <summary>
        /// 页面加载时，对需要的组件赋值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void PromotionPopup_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                waitTime = api.As<int>("[0].waitTime");
                var imgUrls = api.As<List<string>>("[0].imgUrls");
                var mediaType = api.As<int>("[0].mediaType");

                // With no image URLs the handler returns before the timer starts, so the popup
                // stays open until clicked.
                if (imgUrls is { Count: > 0 })
                {
                    BitmapImage bitmapImage = null;

                    if (mediaType is 0 or 1 or 2)
                    {
                        // Requests a range starting at byte 0 to check that the URL answers before
                        // downloading it whole; an empty range leaves bitmapImage null.
                        var range = await Http.GetRangeAsync(imgUrls[0], 0, 1);

                        if (range is { Length: > 0 })
                        {
                            using var stream = await Http.DownloadAsStreamAsync(imgUrls[0]);
                            if (stream != null)
                            {
                                // The download is copied into a seekable memory stream and rewound
                                // to position 0 so the image is read from its start.
                                using var ms = new System.IO.MemoryStream();
                                await stream.CopyToAsync(ms);
                                ms.Seek(0, System.IO.SeekOrigin.Begin);
                                bitmapImage = V.ImageFormStream(ms);
                            }
                        }
                    }

                    // 判断是图片还是GIF
                    if (mediaType == 0 || mediaType == 1)
                        AnimationBehavior.SetSourceUri(xgif, new Uri(imgUrls[0]));
                    else if (mediaType == 2)
                        ximg.Source = bitmapImage;
                    else
                    {
                        // Any mediaType other than 0, 1 or 2 is treated as a video URL;
                        // MediaElement_MediaEnded restarts it so it loops.
                        xvideo.Source = new Uri(imgUrls[0]);
                        xvideo.Play();
                    }
                }
                else
                {
                    return;
                }

                // A waitTime of 0 becomes 3, so the popup closes after three seconds.
                if (waitTime == 0)
                {
                    waitTime = 3;
                }

                var clickUrl = api.As<string>("[0].clickUrl");
                // Ads whose click URL points at these activity pages return here without starting
                // the timer, so they stay open until clicked.
                if (clickUrl != null &&
                    (clickUrl.Contains(@"/h5/activity/lottery") || clickUrl.Contains(@"/h5/activity/doubleEleven") ||
                     clickUrl.Contains("doubleTwelve")))
                {
                    return;
                }
            }
            catch (Exception exception)
            {
                // After logging, the timer still starts with whatever waitTime was set before the
                // error.
                Log.Error(exception, nameof(PromotionPopup_Loaded));
            }

            popTimerStart();
        }

        /// <summary>
        /// MediaElement播放时的MediaEnded方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // 重复播放:Stop表示停止播放，需要调用Play()重新播放。
            xvideo.Stop();
            xvideo.Play();
        }

        /// <summary>
        /// 消失时钟监听方法
        /// </summary>
        private void popTimerStart()
        {
            // 定时器
            popTimer.Tick += popTimer_Tick;
            // Only whole seconds are used; for example, a waitTime of 3 gives a three-second
            // interval, and the first tick closes the popup.
            popTimer.Interval = new TimeSpan(0, 0, waitTime);
            popTimer.Start();
        }

        /// <summary>
        /// 消失时钟方法
        /// </summary>
        private void popTimer_Tick(object sender, EventArgs e)
        {
            // A timed close goes through the same path as the close button, including the
            // follow-up ad check.
            Button_Click(sender, null);
        }

        /// <summary>
        /// 点击广告
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown1(object sender, MouseButtonEventArgs e)
        {
            if (root.Tag is ApiResult)
            {
                var actionType = api.As<string>("[0].actionType");

                // Action type 6 keeps the popup open and stretches it to the main frame's size. It
                // clears the image and stops the timer so the popup is not closed while the action
                // plays.
                if (actionType == "6")
                {
                    Width = V.MainFrame.ActualWidth;
                    Height = V.MainFrame.ActualHeight;
                    xrowheight.Height = new GridLength(100, GridUnitType.Star);
                    xrow1.Width = double.NaN;
                    xrow1.Height = double.NaN;
                    ximg.Source = null;
                    popTimer.Stop();
                }

                VADService.ADDataReporting(root.Tag as ApiResult, AdTrackType._1002, AdActivityStatus.state０);
                // The callback receives a URL string and plays it in the video element.
                VADService.ADOperating(root.Tag as ApiResult, AdActivityStatus.state０, x =>
                {
                    xvideo.Stop();
                    xvideo.Source = new Uri(x);
                    xvideo.Play();
                });

                // Any other action type closes the popup after the action is dispatched.
                if (actionType != "6")
                    Button_Click(null, null);
            }
        }

        /// <summary>
        /// 广告点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // 消失时钟
            popTimer.Stop();

            // The popup is removed before the follow-up check, so it closes whether or not another
            // one is shown.
            VAdornerLayer.RemoveMainContentLayer(@"PromotionPopup");

            if (adPlacement != AdPlacement._2) return;
            if (!FloatPopupViewModel.isFirstShow) return;

            // The flag is cleared before the await, so a later close on the UI thread cannot open
            // a second follow-up.
            FloatPopupViewModel.isFirstShow = false;
            adPlacement = AdPlacement._23;
            api = await VADService.GetAdInfoByAdPlace(adPlacement, 1080, 960);

            var imgUrls = api.As<List<string>>("[0].imgUrls");
            if (imgUrls is { Count: > 0 })
            {
                // The follow-up is shown only when the new result has image URLs. It carries
                // placement _23, so closing it ends the chain.
                VAdornerLayer.AddMainContentBlankAdorner(@"PromotionPopup", new PromotionPopup(api) { adPlacement = this.adPlacement }, 0.3);
            }

        }
    }
}
