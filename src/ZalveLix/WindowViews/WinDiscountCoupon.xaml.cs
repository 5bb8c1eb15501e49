/*
 * Lists the coupons in V.User.couponList as DiscountCouponItem controls in a horizontally scrolled
 * view and sends a chosen coupon to a purchase page. On load, the header shows the coupon count
 * and a wheel handler is added to wpDiscountCoupon. LoadDiscountCoupon then builds one item per
 * coupon, computing the remaining days from the expiry text, choosing the discount label or the
 * amount label and setting spacing margins. Each item's use button closes the window and chooses
 * where to go by productId, while the close button empties the shared coupon list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZalveLix.Common;
using ZalveLix.Controls;
using ZalveLix.Models;
using ZalveLix.Pages.CloudDisk;
using ZalveLix.Pages.StarCoins;

namespace ZalveLix.WindowViews
{
	/// <summary>
	/// WinDiscountCoupon.xaml 的交互逻辑
	/// </summary>
	public partial class winDiscountCoupon : Window
	{
		public winDiscountCoupon()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Reused and rebuilt on every load; it serves as the ItemsSource of wpDiscountCoupon.
		/// </summary>
		private List<DiscountCouponItem> list = new List<DiscountCouponItem>();
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
            // The handledEventsToo argument of true makes this handler also run for wheel events
            // that an inner element has already marked as handled.
            wpDiscountCoupon.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(list_MouseWheel), true);
			if (V.User.couponList!=null)
			{
				this.lbHead.Content = "恭喜获得" + V.User.couponList.Count.ToString()+"张优惠券";
			}
			this.LoadDiscountCoupon();
		}
		/// <summary>
		/// 查找指定类型的可视子元素
		/// </summary>
		public static T FindVisualChild<T>(DependencyObject obj)
			where T : DependencyObject, new()
		{
			if (obj != null)
			{
				// Searches depth-first and returns the first descendant of type T; if none is
				// found, it returns a new, unattached T instead of null.
				for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
				{
					DependencyObject child = VisualTreeHelper.GetChild(obj, i);
					if (child != null && child is T)
						return (T)child;
					else
					{
						T childOfChild = FindVisualChild<T>(child);
						if (childOfChild != null)
							return childOfChild;
					}
				}
			}
			return new T();
		}
		private void list_MouseWheel(object sender, MouseWheelEventArgs e)
		{

			//滚轮支持
			ScrollViewer _ScrollViewer = FindVisualChild<ScrollViewer>(sender as ItemsControl);
			if (_ScrollViewer != null)
			{
				// Positive delta (wheel forward) scrolls left and negative delta scrolls right, so
				// the wheel drives horizontal scrolling.
				var delta = e.Delta;
				if (delta > 0)
				{
					_ScrollViewer.LineLeft();
				}
				if (delta < 0)
				{
					_ScrollViewer.LineRight();
				}
				// Keeps the vertical offset at zero while the wheel scrolls horizontally.
				_ScrollViewer.ScrollToTop();
			}
		}
		private void LoadDiscountCoupon()
		{
            this.list.Clear();
			if (V.User.couponList == null)
			{
				// A null list leaves the cleared list unbound, so the previous ItemsSource stays
				// in place.
				return;
			}

			int index = 0;
			foreach (var item in V.User.couponList)
			{
				 // Strips the "有效期至 " prefix and parses the rest as a date; DateTime.Parse throws
				 // FormatException if the remainder is not a date.
				 TimeSpan ts = DateTime.Parse(item.expirationTime.Replace("有效期至 ", "")) - DateTime.Now;

				// ts.Days is truncated: 2.5 days left gives "还剩2天" and IsOvertime "1", while 10
				// hours left gives Days 0, which is shown as "还剩1天".
				var x = new DiscountCouponItem()
				{
					productId = item.productId.Value,
					IsOvertime = ts.Days <= 3 ? "1" : "0",
					Overtime = $"还剩{(ts.Days == 0 ? 1 : ts.Days)}天",
					HeadContent = item.couponName,  // "平台专属优惠券1"
					DiscountPrice = item.couponType == (int)CouponType.Discount ? item.deductionPrice : item.couponValue,  //"5"
					Price = item.useThreshold,  //"¥300"
					Products = item.products,   // "适用产品：会员"V(年卡8.8折)
					Indate = item.expirationTime, //"1.06-1.30 23h59m过期"
                    Explain=item.explain
                };
				// Discount-type coupons show lbzk and take deductionPrice; every other type shows
				// lbyh and takes couponValue.
				if (item.couponType != (int)CouponType.Discount)
				{
					x.lbyh.Visibility = Visibility.Visible;
					x.lbzk.Visibility = Visibility.Collapsed;
				}
				else
				{
					x.lbyh.Visibility = Visibility.Collapsed;
					x.lbzk.Visibility = Visibility.Visible;

				}
				// The first item gets a left margin of 15 and the others get 10; the last item is
				// given a right margin of 15 after the loop.
				if (index == 0)
				{
					x.Margin = new Thickness(15, 0, 0, 0);
				}
				if (index > 0)
				{
					x.Margin = new Thickness(10, 0, 0, 0);
				}

				x.btnUse.Click += new RoutedEventHandler(this.btnUse_Click);
				this.list.Add(x);
				index++;
			}
			if (list.Count > 0)
			{
				// This overrides the first item's margin when there is only one item, so a single
				// coupon ends up with margins of 10 and 15.
				list.Last().Margin= new Thickness(10, 0, 15, 0);
			}
			// Setting the same list instance again would not raise a property change, so the value
			// is cleared first to force the items to be regenerated.
			this.wpDiscountCoupon.ItemsSource=null;
			this.wpDiscountCoupon.ItemsSource = list;



		}
		private void btnUse_Click(object sender, RoutedEventArgs e)
		{
			// The window closes before navigation, so the purchase page opens without this dialog
			// on top; product IDs not listed below only close the window.
			this.Close();
			DiscountCouponItem coupon = (DiscountCouponItem)(sender as System.Windows.Controls.Button).DataContext;
            //mProduct
            if (coupon.productId==1 || coupon.productId == 10 || coupon.productId == 20 || coupon.productId == 30 || coupon.productId == 40 || coupon.productId == 50 || coupon.productId == 60)
            {
                V.MainWindow.VM.ToBuy();
            }
			//cloudDisk
            if (coupon.productId == 2)
            {
				UINav.Navigate(new BuyDisk(), new List<System.Windows.Documents.Run>()
				{
					UINav.RunText("云盘",new DiskMain()),UINav.RunText("云盘扩容"),
				});
            }
            
			//星币
            if (coupon.productId == 4)
            {
				UINav.Navigate(new Buy2(), new List<System.Windows.Documents.Run>()
				{
					UINav.RunText("星币记录",new Action(() =>
					{
						
					})),UINav.RunText("购买星币"),
				});
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
		{
			// Clears the shared list, so a later load of this window shows no coupons and a count
			// of 0.
			V.User.couponList?.Clear();
			this.Close();
		}

		private void Title_Move(object sender, MouseButtonEventArgs e)
		{
			this.DragMove();
		}

		private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			ScrollViewer scrollViewer = (ScrollViewer)sender;
			// Moves two lines per wheel notch, and setting Handled stops the default vertical
			// scroll; handlers added with handledEventsToo still receive the event.
			if (e.Delta > 0)
			{
				scrollViewer.LineLeft();
				scrollViewer.LineLeft();
			}
			else
			{
				scrollViewer.LineRight();
				scrollViewer.LineRight();
			}
			e.Handled = true;
		}
	}
}
