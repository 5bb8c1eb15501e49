/*
 * Backs a floating image that the user can drag over the main window, placed through the bound X
 * and Y properties. Loaded captures the control, swaps in an image from the API result and parks
 * the popup at the bottom left. A press records the grab offset, MouseMove moves the popup inside
 * the window with a 20-unit margin, and MouseLeftButtonUp ends the drag. A double click opens the
 * promotion popup instead of dragging. Window resizes pull the popup back inside.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Pages.Main;

namespace ZalveLix.ViewModels.Main
{
    /// <summary>
    /// 聊天界面-浮窗
    /// </summary>
    public class FloatPopupViewModel : ViewModelBase
    {
        private System.Uri _imageUri = new("/Resource/Images/双十一浮窗@2x.png", UriKind.RelativeOrAbsolute);
        public static bool isFirstShow = true;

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


        private ApiResult api;
        public FloatPopupViewModel(ApiResult api)
        {
            this.api = api;
            _timer = new System.Windows.Threading.DispatcherTimer();
            // After a resize, X and Y are lowered to the largest values that keep the control 20
            // units inside the window. For example, a window width of 800 and a control width of
            // 100 limit X to 680. The handler never moves the popup outward.
            V.MainWindow.SizeChanged += (s, e) =>
            {
                // Until Loaded has captured the control, there is no size to clamp against.
                if (_userControl is null) return;
                // 获取调整后的浮窗宽度和高度
                var width = V.MainWindow.ActualWidth - 20 - _userControl.Width;
                var height = V.MainWindow.ActualHeight - 20 - _userControl.Height;
                if (X > width)
                {
                    X = width;
                }
                if (Y > height)
                {
                    Y = height;
                }
            };
        }

        public void Loaded(RoutedEventArgs e)
        {
            _userControl = e.Source as UserControl;
            // A non-blank floatImg from the first API item replaces the packaged image; otherwise
            // the default stays.
            var url = api.As<string>("[0].floatImg");
            if (!string.IsNullOrWhiteSpace(url))
            {
                ImageUri = new System.Uri(url);
            }
            X = 0;
            // If the member lottery popup is already shown, this popup sits one extra control
            // height higher, above the spot where the lottery popup parks itself.
            if (!VAdornerLayer.MainWindowContainsLayer(nameof(MemberLuckDrawInfoView)))
            {
                Y = V.MainWindow.ActualHeight - 20 - _userControl.Height;
            }
            else
            {
                Y = V.MainWindow.ActualHeight - 20 - _userControl.Height - _userControl.Height;
            }
        }

        public void Unloaded()
        {
            _timer?.Stop();
        }

        public void MouseLeftButtonDown(MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (mouseButtonEventArgs is null) return;
            // A double click opens at most one promotion popup at a time and does not start a
            // drag.
            if (mouseButtonEventArgs.ClickCount >= 2)
            {
                if (VAdornerLayer.MainContentContainsLayer(nameof(PromotionPopup))) return;
                //获取广告信息
                VAdornerLayer.AddMainContentBlankAdorner(nameof(PromotionPopup), new Pages.Main.PromotionPopup(api) { adPlacement = AdPlacement._23 }, 0.3);
                return;
            }
            if (mouseButtonEventArgs.ButtonState == MouseButtonState.Pressed)
            {
                _isMove = true;
                // The pointer position is taken relative to the main window content, the same
                // reference MouseMove uses. The stored offset is the grab point inside the popup.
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
            // Ends the drag. MouseMove also ignores movement once the left button is no longer
            // pressed.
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
                // Subtracting the offset keeps the grab point under the pointer: a pointer at
                // (500,300) with offset (40,10) gives (460,290). The popup is clamped to 0 first,
                // then to window size minus 20 minus control size. If the window is smaller than
                // the control, the later limit wins.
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
        private string _text;
        private double _X;
        private double _Y;
    }
}
