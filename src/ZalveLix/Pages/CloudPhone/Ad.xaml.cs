/*
 * Shows an ad in its own window and closes it after a countdown. The constructor sets a preview
 * image and tip text, reports an impression and keeps the ApiResult in api. Loaded reads the media
 * list, type and wait time from api, shows an image, GIF or video, and starts popTimer, which
 * closes the window on its first tick. A click reports the click and passes the ad to VADService,
 * whose callback may supply a video address to play. Unloading stops the timer.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ZalveLix.Business;
using ZalveLix.Common;

namespace ZalveLix.Pages.CloudPhone
{
    /// <summary>
    /// Ad.xaml 的交互逻辑
    /// </summary>
    public partial class ADLoading : Window
    {
        DispatcherTimer popTimer = new DispatcherTimer();
        /// <summary>
        /// 等待时间
        /// </summary>
        int waitTime;
        public ADLoading(string? tips, ApiResult _api, BitmapSource img)
        {
            InitializeComponent();
            Loaded += ADLoading_Loaded;
            Unloaded += ADLoading_Unloaded;
            ximg.Source = img;
            api = _api;
            (lbl.Text) = tips;
            // Reports code _1001 as soon as the window is constructed, before it is shown or any
            // media is loaded.
            VADService.ADDataReporting(api, AdTrackType._1001);
        }

        private void ADLoading_Unloaded(object sender, RoutedEventArgs e)
        {
            popTimer?.Stop();
        }

        private void ADLoading_Loaded(object sender, RoutedEventArgs e)
        {
            waitTime = api.As<int>("[0].waitTime");
            List<string> imgUrls = api.As<List<string>>("[0].imgUrls") ?? new();
            int mediaType = api.As<int>("[0].mediaType");
            // With no media URL the method returns before the timer starts, so the window stays
            // open until the close button is used.
            if (imgUrls.Count == 0)
                return;
            switch (mediaType)
            {
                case 0://图片
                case 1://GIF
                    GifSource = new BitmapImage(new Uri(imgUrls[0]));
                    break;
                case 2://静态图片
                    ximg.Source = new BitmapImage(new Uri(imgUrls[0]));
                    break;
                // Any media type other than 0, 1 or 2 is treated as video. Only the id query
                // parameter of the first URL is kept and appended to the file server download
                // address: a URL ending in ?id=abc becomes FileServerDownload + "?id=abc".
                default://视频
                    NameValueCollection oNameValueCollection = HttpUtility.ParseQueryString(new Uri(imgUrls[0]).Query);
                    xvideo.Source = new Uri(ApiUri.FileServerDownload + "?id=" + oNameValueCollection["id"]);
                    xvideo.Play();
                    break;
            }
            // A wait time of zero becomes 3 seconds.
            if (waitTime == 0)
                waitTime = 3;
            popTimerStart();
        }
        /// <summary>
        /// 倒计时
        /// </summary>
        private void popTimerStart()
        {
            popTimer.Tick += popTimer_Tick;
            // The interval is the whole wait, so the first tick ends the ad: waitTime 5 closes the
            // window 5 seconds after loading.
            popTimer.Interval = new TimeSpan(0, 0, waitTime);
            popTimer.Start();
        }
        /// <summary>
        /// 倒计时结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void popTimer_Tick(object? sender, EventArgs e)
        {
            xvideo.Stop();
            Close();
        }

        private ApiResult api;

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public ImageSource? GifSource
        {
            get { return (ImageSource)GetValue(GifSourceProperty); }
            set { SetValue(GifSourceProperty, value); }
        }
        public static readonly DependencyProperty GifSourceProperty =
            DependencyProperty.Register("GifSource", typeof(ImageSource), typeof(ADLoading));

        /// <summary>
        /// 广告点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // For action type 6 the images are cleared and the countdown stopped, so the window no
            // longer closes on its own.
            if (api.As<int>("[0].actionType") == 6)
            {
                GifSource = null;
                ximg.Source = null;
                popTimer.Stop();
            }
            VADService.ADDataReporting(api, AdTrackType._1002);
            // The callback receives a string address and replaces the current video with it.
            VADService.ADOperating(api, 0, x=> { 
                xvideo.Stop();
                xvideo.Source = new Uri(x);
                xvideo.Play();
                });
        }

        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            xvideo.Stop();
            xvideo.Play();
        }
    }
}
