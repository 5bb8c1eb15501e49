/*
 * Shows short-lived topmost toast windows holding text or an image over a given window, and each
 * one closes itself after a set number of milliseconds. The text Show overloads return early
 * unless V.IsLogin is set or the owner is the login view. They also skip a call whose text equals
 * the one held in the static content_. The timer that closes a toast clears content_, so the same
 * text can be shown again once the toast is gone. The Page, UserControl and string-only overloads
 * resolve an owner window and forward to Show(Window, string, ...).
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using ZalveLix.Foundation.Extensions;

namespace ZalveLix.WindowViews
{
    /// <summary>
    /// 提示窗口
    /// </summary>
    public partial class VToastBox : Window
    {
        /// <summary>
        /// Text of the most recent text toast. It is shared by all instances and reset to an empty
        /// string whenever any toast's timer closes its toast.
        /// </summary>
        static string content_ = "";
        /// <summary>以Window为宿主的提示框</summary>
        /// <param name="owner">所有者</param>
        /// <param name="content">需要显示的内容</param>
        /// <param name="w">宽度</param>
        /// <param name="h">高度</param>
        /// <param name="ms">持续时间ms，默认2000ms后消失</param>
        /// <param name="state">类型</param>
        public static void Show2(Window owner, string content, double w = 60, double h = 170, int ms = 2000
            , VToastState state = VToastState.None, Point? offset = null)
        {
            // Show2 skips both the login check and the duplicate check. It still records its text,
            // so a later Show with the same text is dropped until a toast closes.
            content_ = content;

            VToastBox toast = new VToastBox();
            SetState(toast, state);

            toast._Owner = owner;
            toast.lblContent.Content = content;
            // The padded size only ever grows the window. With the default w of 60, w becomes 90,
            // and a window narrower than 90 is set to 120 wide. The default h of 170 becomes 200,
            // and a shorter window is set to 230 high. A larger XAML size is kept.
            w += 30;
            h += 30;
            if (toast.Width < w)
            {
                toast.Width = w + 30;
            }
            if (toast.Height < h)
            {
                toast.Height = h + 30;
            }

            toast.Topmost = true;
            // Centering runs on Loaded, after the size above has been applied. Show2 uses
            // V.CenterOwner2, where Show uses V.CenterOwner.
            toast.Loaded += (object s, RoutedEventArgs e) =>
            {
                V.CenterOwner2(owner, toast);
            };
            toast.Show();

            toast.StartCloseTimer(ms);
        }

        public static void Show(Window owner, string content, double w = 60, double h = 170, int ms = 2000
            , VToastState state = VToastState.None, Point? offset = null)
        {
            // Before login, only toasts owned by the login view appear. Any other call returns
            // without showing anything.
            if (!V.IsLogin && owner is not Views.LoginView)
            {
                return;
            }

            // Text identical to the recorded one is ignored, so repeated calls do not stack copies
            // of the same message while it is shown.
            if (content_ == content) return;

            content_ = content;

            VToastBox toast = new VToastBox();
            SetState(toast, state);

            toast._Owner = owner;
            toast.lblContent.Content = content;
            w += 30;
            h += 30;
            if (toast.Width < w)
            {
                toast.Width = w + 30;
            }
            if (toast.Height < h)
            {
                toast.Height = h + 30;
            }

            toast.Topmost = true;
            toast.Loaded += (object s, RoutedEventArgs e) =>
            {
                V.CenterOwner(owner, toast);
            };
            toast.Show();

            toast.StartCloseTimer(ms);
        }

        public static void Show(Window owner, System.Windows.Media.Imaging.BitmapImage content, double imgw, double imgh, Action onAction = null, int ms = 2000)
        {
            if (!V.IsLogin && owner is not Views.LoginView)
            {
                return;
            }

            // This overload neither reads nor writes content_, so it is not deduplicated and does
            // not block text toasts. The window and grid take the bitmap's Width and Height, while
            // the Image is stretched to imgw by imgh.
            VToastBox toast = new VToastBox();
            toast.Width = content.Width;
            toast.Height = content.Height;
            toast.xGrid.Width = content.Width;
            toast.xGrid.Height = content.Height;

            toast.Topmost = true;
            // Re-centers on every size change, over the owner when it is visible and otherwise
            // over V.MainWindow.
            toast.SizeChanged += (s, e) =>
            {
                var _owner = (owner != null && owner.IsVisible) ? owner : V.MainWindow;
                V.CenterOwner(_owner, toast);
            };

            // Replaces the grid's XAML content with the single image.
            toast.xGrid.Children.Clear();
            toast.xGrid.Children.Add(new Image()
            {
                Source = content,
                Stretch = System.Windows.Media.Stretch.Fill,
                Width = imgw,
                Height = imgh,
            });
            // Invoked by TimerTick after the toast has closed.
            toast.OnAction = onAction;

            toast.Effect = new DropShadowEffect()
            {
                BlurRadius = 10,
                Color = "#000000".Color(),
                ShadowDepth = 0,
                Opacity = 0.15,
                RenderingBias = System.Windows.Media.Effects.RenderingBias.Quality,
            };

            toast.Show();


            toast.StartCloseTimer(ms);
        }

        public static void Show(Page page, string content, double w = 60, double h = 170, int ms = 2000, VToastState state = VToastState.None, Point? offset = null)
        {
            var win = Window.GetWindow(page);
            Show(win, content, w, h, ms, state, offset);
        }

        public static void Show(UserControl page, string content, double w = 60, double h = 170, int ms = 2000, VToastState state = VToastState.None, Point? offset = null)
        {
            var win = Window.GetWindow(page);
            Show(win, content, w, h, ms, state, offset);
        }



        /// <summary>
        /// The string-only helpers all use Application.Current.MainWindow as the owner, the 60 by
        /// 170 defaults and a 2000 ms lifetime. They differ only in the state they pass.
        /// </summary>
        public static void Show(string content, double w = 60, double h = 170, int ms = 2000, VToastState state = VToastState.None, Point? offset = null) => Show(Application.Current.MainWindow, content, w, h, ms, state, offset);
        public static void Show(string content, VToastState state) => Show(Application.Current.MainWindow, content, 60, 170, 2000, state);
        public static void ShowNone(string content) => Show(Application.Current.MainWindow, content, 60, 170, 2000, VToastState.None);
        public static void ShowWarning(string content) => Show(Application.Current.MainWindow, content, 60, 170, 2000, VToastState.Warning);
        public static void ShowSuccess(string content) => Show(Application.Current.MainWindow, content, 60, 170, 2000, VToastState.Success);
        public static void ShowError(string content) => Show(Application.Current.MainWindow, content, 60, 170, 2000, VToastState.Error);
        public static void ShowInvalid(string content) => Show(Application.Current.MainWindow, content, 60, 170, 2000, VToastState.Invalid);

        /// <summary>设置状态样式</summary>
        private static void SetState(VToastBox box, VToastState state = VToastState.None)
        {
            switch (state)
            {
                // None leaves the border, text color and icon as defined in XAML.
                case VToastState.None:
                    break;
                case VToastState.Success:
                    box.border.Background = "#F1FFED".Brush<System.Windows.Media.SolidColorBrush>();
                    box.border.BorderBrush = "#D5F5C4".Brush<System.Windows.Media.SolidColorBrush>();
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = "#41C600".Brush<System.Windows.Media.SolidColorBrush>();
                    box.img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resource/Images/chenggong_toast_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
                case VToastState.Warning:
                    box.border.Background = "#FFF0F0".Brush<System.Windows.Media.SolidColorBrush>();
                    box.border.BorderBrush = "#FDE3E4".Brush<System.Windows.Media.SolidColorBrush>();
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = "#F56C6C".Brush<System.Windows.Media.SolidColorBrush>();
                    box.img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resource/Images/jinggao_toast_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
                // Error uses the same colors and icon as Warning.
                case VToastState.Error:
                    box.border.Background = "#FFF0F0".Brush<System.Windows.Media.SolidColorBrush>();
                    box.border.BorderBrush = "#FDE3E4".Brush<System.Windows.Media.SolidColorBrush>();
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = "#F56C6C".Brush<System.Windows.Media.SolidColorBrush>();

                    box.img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resource/Images/jinggao_toast_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
                // Invalid uses a gray border and text with its own icon.
                case VToastState.Invalid:
                    box.border.Background = "#DCDFE6".Brush<System.Windows.Media.SolidColorBrush>();
                    box.border.BorderBrush = "#DCDCDC".Brush<System.Windows.Media.SolidColorBrush>();
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = "#666666".Brush<System.Windows.Media.SolidColorBrush>();

                    box.img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resource/Images/shibai_hui_toast_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>开始关闭计时器</summary>
        private void StartCloseTimer(int ms)
        {
            // Each toast gets its own timer, and that timer's Tick closes only the toast that
            // started it.
            var timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(ms);
            timer.Tick += TimerTick;
            timer.Start();
        }

        /// <summary>关闭事件...</summary>
        private void TimerTick(object sender, EventArgs e)
        {
            var timer = (System.Windows.Threading.DispatcherTimer)sender;
            // Stopping and unhooking makes the timer fire once and drops its link to this toast.
            timer.Stop();
            timer.Tick -= TimerTick;
            this.Close();
            // Hands activation back to the owner after the toast closes. _Owner is set only by the
            // text overloads, so image toasts skip this.
            _Owner?.Activate();
            // Cleared even when a newer toast holds different text, which lets any text be shown
            // again.
            content_ = "";
            OnAction?.Invoke();
        }


        /// <summary>
        /// Set only by the image overload.
        /// </summary>
        private System.Action OnAction;
        private Window _Owner;

        /// <summary>
        /// Private, so toasts can only be created through the static Show methods.
        /// </summary>
        private VToastBox()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Selects the colors and icon that SetState applies. None keeps the XAML look.
    /// </summary>
    public enum VToastState
    {
        /// <summary>None</summary>
        None,
        /// <summary>成功</summary>
        Success,
        /// <summary>警告</summary>
        Warning,
        /// <summary>错误</summary>
        Error,

        Invalid,
    }
}
