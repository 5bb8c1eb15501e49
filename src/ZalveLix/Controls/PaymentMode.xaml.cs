/*
 * Lets the user pick one of three payment radio buttons (rdowx, rdozfb, rdoxb) and then carries
 * out the chosen payment. On load it fetches the star-coin balance into PaymentStarCoins.
 * SetVisibilitMode shows or hides each option from a support string. SetStarCoins then uses that
 * balance to decide whether star-coin payment is allowed and which option to preselect. Payment
 * reads the checked button and the IsCoupon and IsPaymentStarCoins flags that SetStarCoins left
 * behind, so SetStarCoins should run before Payment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Pages.Main;
using ZalveLix.WindowViews;

namespace ZalveLix.Controls
{
    public partial class PaymentMode : UserControl
    {


        public PaymentMode()
        {
            InitializeComponent();
            this.Loaded += PaymentMode_Loaded;
        }


        /// <summary>
        /// The balance arrives only after the await completes. A SetStarCoins call made earlier
        /// parses the default "0", and any exception also leaves "0". IsQRCode is set true
        /// afterwards whichever option is checked.
        /// </summary>
        private async void PaymentMode_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                int starCount = await VLogic.StarcoinCount2();
                this.PaymentStarCoins = starCount.ToString();
            }
            catch (Exception)
            {
                this.PaymentStarCoins = "0";
            }

            this.IsQRCode = true;
        }

        /// <summary>
        /// Updated only in rdo_Checked after load, where it becomes true exactly when rdoxb is
        /// checked.
        /// </summary>
        public bool IsStarCoins
        {
            get;
            private set;
        }

        public event EventHandler<RoutedEventArgs> ModeChanged;

        /// <summary>
        /// 更改支付方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rdo_Checked(object sender, RoutedEventArgs e)
        {
            // Check events raised before the control has loaded are ignored, so the flags keep
            // their values and ModeChanged is not raised.
            if (!this.IsLoaded)
            {
                return;
            }

            // IsQRCode is true only for rdowx, the option that Payment sends to the WeChat QR-code
            // page.
            if (rdowx.IsChecked.Value)
            {
                this.IsQRCode = true;
            }
            else
            {
                this.IsQRCode = false;
            }

            this.IsStarCoins = this.rdoxb.IsChecked.Value;

            // Subscribers receive the routed event args of the radio button that was just checked.
            this.ModeChanged?.Invoke(this, e);

        }


        #region 属性
        /// <summary>
        /// Defaults to true, so star-coin payment counts as allowed until SetStarCoins evaluates
        /// the balance.
        /// </summary>
        public static DependencyProperty IsPaymentStarCoinsProperty =
           DependencyProperty.Register("IsPaymentStarCoins", typeof(bool), typeof(PaymentMode), new PropertyMetadata(true));


        /// <summary>
        /// Registered as "VisibilityXB" to match its wrapper property, not this field name.
        /// </summary>
        public static DependencyProperty VisibilityPaymentStarCoinsProperty =
            DependencyProperty.Register("VisibilityXB", typeof(Visibility), typeof(PaymentMode), new PropertyMetadata(Visibility.Visible));

        public static DependencyProperty VisibilityZFBProperty =
            DependencyProperty.Register("VisibilityZFB", typeof(Visibility), typeof(PaymentMode), new PropertyMetadata(Visibility.Visible));

        public static DependencyProperty VisibilityWXProperty =
            DependencyProperty.Register("VisibilityWX", typeof(Visibility), typeof(PaymentMode), new PropertyMetadata(Visibility.Visible));

        public static DependencyProperty StarCoinsProperty =
            DependencyProperty.Register("PaymentStarCoins", typeof(string), typeof(PaymentMode), new PropertyMetadata("0"));


        public bool IsPaymentStarCoins
        {
            get { return (bool)GetValue(IsPaymentStarCoinsProperty); }
            set { SetValue(IsPaymentStarCoinsProperty, value); }
        }



        public Visibility VisibilityXB
        {
            get { return (Visibility)GetValue(VisibilityPaymentStarCoinsProperty); }
            set { SetValue(VisibilityPaymentStarCoinsProperty, value); }
        }

        public Visibility VisibilityZFB
        {
            get { return (Visibility)GetValue(VisibilityZFBProperty); }
            set { SetValue(VisibilityZFBProperty, value); }
        }

        public Visibility VisibilityWX
        {
            get { return (Visibility)GetValue(VisibilityWXProperty); }
            set { SetValue(VisibilityWXProperty, value); }
        }

        public string PaymentStarCoins
        {
            get { return (string)GetValue(StarCoinsProperty); }
            set { SetValue(StarCoinsProperty, value); }
        }

        public bool IsQRCode
        {
            get;
            private set;
        }

        public bool IsCoupon
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// Uses substring matching, and a null string throws. For example, "wxPay,aliPay" shows
        /// those two options and collapses the star-coin one.
        /// </summary>
        public void SetVisibilitMode(string supportList)
        {
            this.VisibilityWX = supportList.Contains("wxPay") ? Visibility.Visible : Visibility.Collapsed;
            this.VisibilityZFB = supportList.Contains("aliPay") ? Visibility.Visible : Visibility.Collapsed;
            this.VisibilityXB = supportList.Contains("starPay") ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetStarCoins(decimal starCoins)
        {

            this.IsCoupon = false;

            // A balance string that is not an integer throws FormatException here.
            int starCoinCount = int.Parse(this.PaymentStarCoins);

            // A fractional price hides the star-coin option, and an integral one shows it again
            // even if SetVisibilitMode collapsed it: 2.5 hides it, while 3 and -1 show it.
            if (starCoins != (int)starCoins && this.VisibilityXB == Visibility.Visible)
            {
                this.VisibilityXB = Visibility.Collapsed;
            }
            else if (starCoins == (int)starCoins)
            {
                this.VisibilityXB = Visibility.Visible;
            }

            // Each unit of starCoins needs ten of balance, so a starCoins value of 3 needs a
            // balance of at least 30. rdoxb is preselected only when no option is checked yet.
            if (starCoins >= 1 && starCoinCount >= starCoins * 10 && this.VisibilityXB == Visibility.Visible)
            {
                //可以使用星币
                if (!this.rdoxb.IsChecked.Value && !this.rdowx.IsChecked.Value && !this.rdozfb.IsChecked.Value)
                {
                    this.rdoxb.IsChecked = true;
                }
                this.IsPaymentStarCoins = true;
            }
            else
            {
                //不可以使用星币
                this.IsPaymentStarCoins = false;
                // -1 is tested before the general below-one case it also falls under. It moves the
                // selection off rdoxb and sets IsCoupon, which makes Payment reject star-coin
                // payment.
                if (starCoins == -1)
                {
                    //优惠券不可使用

                    if (this.rdoxb.IsChecked.Value)
                    {
                        VToastBox.ShowWarning("星币支付不支持使用优惠券");
                        this.rdowx.IsChecked = true;
                    }

                    if (!this.rdowx.IsChecked.Value && !this.rdozfb.IsChecked.Value)
                    {
                        this.rdowx.IsChecked = true;
                    }
                    this.IsCoupon = true;
                }
                else if (starCoins < 1)
                {
                    //未设置星币
                    if (!this.rdowx.IsChecked.Value && !this.rdozfb.IsChecked.Value)
                    {
                        this.rdowx.IsChecked = true;
                    }
                }
                else
                {
                    //不可使用星币，正常订单
                    if (this.VisibilityXB != Visibility.Visible)
                    {
                        if (!this.rdowx.IsChecked.Value && !this.rdozfb.IsChecked.Value)
                        {
                            this.rdowx.IsChecked = true;
                        }
                    }
                    else if (!this.rdoxb.IsChecked.Value && !this.rdowx.IsChecked.Value && !this.rdozfb.IsChecked.Value)
                    {
                        this.rdowx.IsChecked = true;
                    }
                }

            }

        }

        /// <summary>
        /// Acts on whichever radio button is checked and does nothing if none is. navList1 goes to
        /// every navigation, while navList2 is required only for the rdowx path.
        /// </summary>
        public void Payment(Models.OrderModel orderObj, int buyType, List<Run> navList1, List<Run> navList2 = null)
        {
            if (this.rdowx.IsChecked.Value)
            {
                if (navList2 == null)
                {
                    throw new ArgumentNullException(nameof(navList2));
                }
                UINav.Navigate(new PaymentQRCode(orderObj) { NavList = navList2, BuyType = buyType, PayType = Foundation.Enums.PayType.WeChat }, navList1);
            }
            else if (this.rdoxb.IsChecked.Value)
            {
                // The coupon check comes before the balance check, so a coupon order gets the
                // coupon warning even when the balance also falls short.
                if (this.IsCoupon)
                {
                    VToastBox.ShowWarning("星币支付不支持使用优惠券");
                    return;
                }
                if (!this.IsPaymentStarCoins)
                {
                    VToastBox.ShowWarning("星币不足");
                    return;
                }
                UINav.Navigate(new PayResult() { IsPayStarCoin = true, BuyType = buyType, Order = orderObj }, navList1);
            }
            else if (this.rdozfb.IsChecked.Value)
            {

                // Opens the external page with the order number appended as a query parameter,
                // then navigates straight to PayResult without waiting for any outcome from that
                // page.
                Foundation.WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + orderObj.myOrderNum);
                UINav.Navigate(new PayResult() { BuyType = buyType,Order = orderObj , IsPayZhifubao = true }, navList1);
            }
        }

    }
}
