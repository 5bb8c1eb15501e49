/*
 * Shows a short-lived, topmost toast window that is styled by a VToastState value, follows its
 * owner window and closes itself on a timer. The instance Show sizes the given toast and sets its
 * owner, falling back to V.MainWindow if that assignment throws. It records the owner's position,
 * hooks LocationChanged so the toast moves with the owner, paints the theme, shows the toast and
 * arms a one-shot DispatcherTimer. On the timer's tick the owner handler is unhooked, the toast is
 * closed and the static content_ is reset. The static Show overloads and Show* shortcuts forward
 * to VToastBox.Show rather than this class.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZalveLix.Foundation.Extensions;
using Thickness = System.Windows.Thickness;

namespace ZalveLix.WindowViews
{
	/// <summary>
	/// VToastBoxNew.xaml 的交互逻辑
	/// </summary>
	public partial class VToastBoxNew : Window
	{
		/// <summary>
		/// Static, so every toast shares it: each Show overwrites it and any toast's timer resets
		/// it to "", even while another toast is still showing.
		/// </summary>
		static string content_ = "";
		/// <summary>
		/// The owner's last known top-left corner; it stays null until Show sets it, and
		/// Owner_LocationChanged ignores moves while it is null.
		/// </summary>
		private Point? OwnerLocationOld;
		public VToastBoxNew()
		{
			this.InitializeComponent();
		}
        /// <summary>
        /// Sets up the toast argument rather than this, except that SetState is called through
        /// this, so any instance can be used to show another; the call returns at once because the
        /// window is shown non-modally.
        /// </summary>
        public void Show(VToastBoxNew toast,Window owner,
			string content,// 文本内容
			double w = 60,// 宽度
			double h = 170,// 高度
			int ms = 2000,// 延时
			VToastState state = VToastState.None,// 主题
			Point? offset = null// 窗口位置偏移量
			)
        {
            content_ = content;

            // Adds 30 of padding to each dimension: the defaults 60 and 170 give a 90 by 200
            // window.
            toast.Width = w + 30;
			toast.Height = h + 30;
			toast.Topmost = true;
			// WPF throws InvalidOperationException when Owner is set to a window that has not been
			// shown yet, so that case falls back to V.MainWindow.
			try
			{
                toast.Owner = owner;
			}
			catch (Exception)
			{

				toast.Owner =V.MainWindow;
			}
			
            // The baseline must be taken before the handler is attached, so that the first move is
            // measured from the owner's position at show time.
            toast.OwnerLocationOld = new Point(toast.Owner.Left, toast.Owner.Top);

			toast.Owner.LocationChanged += toast.Owner_LocationChanged;
            toast.Owner.MouseMove += Owner_MouseMove;
			// The theme is applied before Show, so the toast never appears with its XAML defaults
			// first.
			this.SetState(toast,state);// 主题颜色
            toast.lblContent.Content = content;// 内容
                                              // 显示


            toast.Show();
            toast.StartCloseTimer(ms);
            
        }

        private static void Owner_MouseMove(object sender, MouseEventArgs e)
        {
			
        }

        /// <summary>
        /// Moves the toast by the same distance the owner moved; for example, an owner going from
        /// Left 100 to 130 gives an offset of -30, so the toast's Left rises by 30.
        /// </summary>
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            Window owner = sender as Window;
			if (OwnerLocationOld != null)
			{
				double? owner_offset_x = OwnerLocationOld?.X- owner.Left;
				double? owner_offset_y = OwnerLocationOld?.Y - owner.Top;
				if (owner_offset_x > 0) {

					this.Left -= (double)owner_offset_x ;
				}
				if (owner_offset_y > 0)
				{

					this.Top -= (double)owner_offset_y ;
				}
                if (owner_offset_x < 0)
                {

                    this.Left += Math.Abs((double)owner_offset_x) ;
                }
                if (owner_offset_y < 0)
                {

                    this.Top += Math.Abs((double)owner_offset_y) ;
                }

                // Resets the baseline so that the next event applies only the further movement.
                OwnerLocationOld = new Point(owner.Left, owner.Top);
            }
        }

		public static void Show(Page page,
			string content,// 文本内容
			double w = 60,// 宽度
			double h = 170,// 高度
			int ms = 2000,// 延时
			VToastState state = VToastState.None,// 主题
			Point? offset = null// 窗口位置偏移量
			)
		{
			// Uses the window that hosts the page as the owner.
			VToastBox.Show(Window.GetWindow(page), content, w, h, ms, state, offset);
		}
		public static void Show(
			string content,// 文本内容
			double w = 60,// 宽度
			double h = 170,// 高度
			int ms = 2000,// 延时
			VToastState state = VToastState.None,// 主题
			Point? offset = null// 窗口位置偏移量
			)
		{

			VToastBox.Show(Application.Current.MainWindow, content,w,h,ms,state,offset);
		}
		/// <summary>
		/// This overload and the Show* shortcuts below fix the size at 60 by 170 and the delay at
		/// 2000 ms, use Application.Current.MainWindow as owner, and differ only in the theme.
		/// </summary>
		public static void Show(string content, VToastState state)
		{
			VToastBox.Show(Application.Current.MainWindow, content, 60, 170, 2000, state, null);
            
		}

		public static void ShowNone(string content)
		{
            VToastBox.Show(Application.Current.MainWindow, content, 60, 170, 2000, VToastState.None, null);

        }
		public static void ShowWarning(string content)
		{
            VToastBox.Show(Application.Current.MainWindow, content, 60, 170, 2000, VToastState.Warning, null);
        }
		public static void ShowSuccess(string content)
        {
            VToastBox.Show(Application.Current.MainWindow, content, 60, 170, 2000, VToastState.Success, null);
        }
        public static void ShowError(string content)
        {
            VToastBox.Show(Application.Current.MainWindow, content, 60, 170, 2000, VToastState.Error, null);
        }
        public static void ShowInvalid(string content)
        {
            VToastBox.Show(Application.Current.MainWindow, content, 60, 170, 2000, VToastState.Invalid, null);
        }
        /// <summary>
        /// 设置窗口样式
        /// </summary>
        /// <param name="box"></param>
        /// <param name="state"></param>
        private void SetState(VToastBoxNew box, VToastState state = VToastState.None)
		{
			// None and any other value reach default and leave the XAML border, text colour and
			// icon unchanged.
			switch (state)
			{
				case VToastState.Success:
					box.border.Background = "#F1FFED".Brush<SolidColorBrush>();
					box.border.BorderBrush = "#D5F5C4".Brush<SolidColorBrush>();
					box.border.BorderThickness = new Thickness(2);
					
					box.lblContent.Foreground = "#41C600".Brush<SolidColorBrush>();
					box.img.Source = new BitmapImage(new Uri("../Resource/Images/chenggong_toast_icon.png", UriKind.Relative)); ;
					box.img.Visibility = Visibility.Visible;
					break;
				case VToastState.Warning:
					box.border.Background = "#FFF5EA".Brush<SolidColorBrush>();
					box.border.BorderBrush = "#FFEBD2".Brush<SolidColorBrush>();
					box.border.BorderThickness = new Thickness(2);

					box.lblContent.Foreground = "#F59A23".Brush<SolidColorBrush>();
					box.img.Source = new BitmapImage(new Uri("../Resource/Images/tishi_toast_icon.png", UriKind.Relative)); ;
					box.img.Visibility = Visibility.Visible;
					break;
				case VToastState.Error:
					box.border.Background = "#FFF0F0".Brush<SolidColorBrush>();
					box.border.BorderBrush = "#FDE3E4".Brush<SolidColorBrush>();
					box.border.BorderThickness = new Thickness(2);

					box.lblContent.Foreground = "#F56C6C".Brush<SolidColorBrush>();
					box.img.Source = new BitmapImage(new Uri("../Resource/Images/jinggao_toast_icon.png", UriKind.Relative)); ;
					box.img.Visibility = Visibility.Visible;
					break;
                case VToastState.Invalid:
                    box.border.Background = "#DCDFE6".Brush<SolidColorBrush>();
					box.border.BorderBrush = "#DCDCDC".Brush<SolidColorBrush>();
					box.border.BorderThickness = new Thickness(2);

					box.lblContent.Foreground = "#666666".Brush<SolidColorBrush>();
					box.img.Source = new BitmapImage(new Uri("../Resource/Images/shibai_hui_toast_icon.png", UriKind.Relative)); ;
					box.img.Visibility = Visibility.Visible;
                    break;
                default:
					break;
			}
		}

		private void StartCloseTimer(int ms)
		{
			// A DispatcherTimer raises Tick on the UI thread, so the tick handler can close the
			// window directly.
			var _closeTimer = new System.Windows.Threading.DispatcherTimer
			{
				Interval = TimeSpan.FromMilliseconds(ms)
			};
			_closeTimer.Tick += TimerTick;
			_closeTimer.Start();
		}

		private void TimerTick(object sender, EventArgs e)
		{
			var timer = (System.Windows.Threading.DispatcherTimer)sender;
			// Stopping and unsubscribing make the timer fire only once.
			timer.Stop();
			timer.Tick -= TimerTick;
            V.MainWindow.Activate();
            // Detaching stops the owner from calling into, and keeping a reference to, the closed
            // toast.
            this.Owner.LocationChanged -= Owner_LocationChanged;
            Close();
			content_ = "";
        }

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			
		}
	}
}
