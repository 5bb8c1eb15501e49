/*
 * Plays an ad video inside a page shown in a mask layer, with a seek slider, a volume toggle and a
 * control overlay that hides once the mouse rests. The constructor reports an impression and
 * stores the ApiResult both in api and in root.Tag; the click handler reads it back from root.Tag.
 * Loaded sets the video source and starts videoTimer, which moves the slider each second unless
 * the user is dragging it. Mouse enter starts mouseMoveTimer, which counts waitMouseTime down and
 * hides xvideoop when it reaches zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ZalveLix.Business;
using ZalveLix.Common;

namespace ZalveLix.Pages.CloudPhone
{
    /// <summary>
    /// AdMTKWaiting.xaml 的交互逻辑
    /// </summary>
    public partial class ADMTKWaiting : Page
    {
        public ADMTKWaiting(ApiResult api)
        {
            InitializeComponent(); 
            VADService.ADDataReporting(api, AdTrackType._1001);
            root.Tag = api;
            this.api = api;
            xgContent.MouseEnter += XgContent_MouseEnter;
            xgContent.MouseLeave += XgContent_MouseLeave;
            xgContent.MouseMove += XgContent_MouseMove;
            xvideo.MouseMove += XgContent_MouseMove;
            Loaded += ADMTKWaiting_Loaded;
            Unloaded += ADMTKWaiting_Unloaded;
        }

        /// <summary>
        /// Seconds left before the overlay hides. Any mouse move sets it back to 3.
        /// </summary>
        int waitMouseTime = 3;

        private void XgContent_MouseMove(object sender, MouseEventArgs e)
        {
            // The else branch also yields 3, because (3 - w) + w is 3 for any w. Both branches
            // therefore reset the countdown.
            if (waitMouseTime <= 0)
                waitMouseTime = 3;
            else
                waitMouseTime = (3 - waitMouseTime) + waitMouseTime;
        }

        private void XgContent_MouseLeave(object sender, MouseEventArgs e)
        {
            xvideoop.Visibility = Visibility.Collapsed;
            waitMouseTime = 3;
            mouseMoveTimer?.Stop();
        }

        private void XgContent_MouseEnter(object sender, MouseEventArgs e)
        {
            xvideoop.Visibility = Visibility.Visible;
            // Each one-second tick takes one off waitMouseTime and keeps the overlay visible. Once
            // the count reaches 0 the overlay is hidden until a mouse move resets it.
            mouseMoveTimer = VTimer.Timer(1000, x =>
            {
                if (waitMouseTime <= 0)
                {
                    xvideoop.Visibility = Visibility.Collapsed;
                    return;
                }
                waitMouseTime--;
                xvideoop.Visibility = Visibility.Visible;
            });
        }

        private void ADMTKWaiting_Unloaded(object sender, RoutedEventArgs e)
        {
            xvideo.Stop();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        DispatcherTimer? mouseMoveTimer;
        DispatcherTimer? videoTimer;
        private void ADMTKWaiting_Loaded(object sender, RoutedEventArgs e)
        {
            string videoUrl = api.As<string>("[0].adVideoBase.videoUrl") ?? "";
            // An empty or missing videoUrl leaves the element with no source.
            xvideo.Source = string.IsNullOrEmpty(videoUrl) ? null : new Uri(videoUrl);
            xvideo.MediaOpened += (s, b) => { 
                xvideoop.Visibility = Visibility.Visible; 
                // The slider range is the video length in seconds, the same unit videoTimer writes
                // from Position.TotalSeconds.
                xSlider.Maximum = xvideo.NaturalDuration.TimeSpan.TotalSeconds; 
                xvideoop.Width = xvideo.NaturalVideoWidth;
            };
            videoTimer = VTimer.Timer(1000, x =>
            {
                // While isSliderDown is true the timer leaves the slider alone, so it does not
                // jump back under the dragging mouse.
                if(!isSliderDown)
                    xSlider.Value = xvideo.Position.TotalSeconds;
            });
           
            xvideo.Play();
        }
        bool isSliderDown;

        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            xvideo.Stop();
            xvideo.Play();
        }

        private ApiResult api;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            videoTimer?.Stop();
            xvideo.Stop();
            xvideo.Source = null;
            // After stopping the timer and releasing the video source, closes the mask layer
            // registered under the name "ADMTKWaiting".
            VMaskLayer.Close("ADMTKWaiting");
        }

        private void btn_Volume_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between mute and half volume. btnVolume.Tag records the state as "1" when
            // sound is on and "0" when muted.
            if (xvideo.Volume == 0)
            {
                btnVolume.Tag = "1";
                xvideo.Volume = 0.5;
            }
            else
            {
                btnVolume.Tag = "0";
                xvideo.Volume = 0;
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ApiResult api = (ApiResult)root.Tag;
            VADService.ADDataReporting(api, AdTrackType._1002);
            VADService.ADOperating(api, 0, null);
        }

        private void xSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void xSlider_MouseMove(object sender, MouseEventArgs e)
        {
            if(e.LeftButton == MouseButtonState.Pressed)
            {
                isSliderDown = true;
                var slider = (Slider)sender;
                var point = e.GetPosition(slider);
                // The slider value follows the mouse's share of the slider width. With ActualWidth
                // 200, X 50 and Maximum 120, the value becomes 30 seconds.
                var ratio = 1.0 / slider.ActualWidth * point.X;
                slider.Value = slider.Maximum * ratio;
            }
            else if(e.LeftButton == MouseButtonState.Released && isSliderDown)
            {
                // Reached on the first mouse move after the button is released following a drag,
                // so the seek happens then, not at the moment of release.
                xvideo.Position = TimeSpan.FromSeconds(xSlider.Value);
                isSliderDown = false;
            }
                
        }

        public ImageSource? GifSource
        {
            get { return (ImageSource)GetValue(GifSourceProperty); }
            set { SetValue(GifSourceProperty, value); }
        }
        public static readonly DependencyProperty GifSourceProperty =
            DependencyProperty.Register("GifSource", typeof(ImageSource), typeof(ADMTKWaiting));
    }
}
