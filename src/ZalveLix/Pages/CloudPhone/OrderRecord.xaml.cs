/*
 * Shows a paged list of the user's purchase orders, fetched with VLogic.QryDegreeOrder and
 * filtered by buy type and payment state. From this list the user can delete finished orders,
 * cancel pending ones or resume their payment. LoadDataAsync turns each record into a row control:
 * the record's buy type picks which nested object holds its OrderModel and which DataInput builder
 * renders it, and each row is appended to xlistOC, the list's items source. The fields buyType,
 * finishPay and pageNum hold the current query. Filter changes and deletes clear the list and
 * reload from page 1, while scrolling to the bottom fetches the next page. Row checkboxes keep
 * listId, the ids sent for deletion, in step with the selection, and myOrderNum carries the order
 * being paid from the pay handler to the timer that polls for its result.
 */
using Serilog.Context;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Controls;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Models.VCodes;
using ZalveLix.WindowViews;
using Button = System.Windows.Controls.Button;
using ListBox = System.Windows.Controls.ListBox;
using TextBlock = System.Windows.Controls.TextBlock;
using UserControl = System.Windows.Controls.UserControl;

namespace ZalveLix.Pages.CloudPhone;

public partial class OrderRecord : UserControl
{
    /// <summary>
    /// Page requested next, starting at 1; reset to 1 whenever the filter changes or orders are
    /// deleted, and incremented by the scroll handler.
    /// </summary>
    int pageNum = 1;
    /// <summary>
    /// Number of orders asked for per request.
    /// </summary>
    int pageSize = 10;
    /// <summary>
    /// Payment-state filter sent with every query; taken from the Tag of the payment-state radio
    /// buttons, 0 until one of them is picked.
    /// </summary>
    int finishPay;
    /// <summary>
    /// True while LoadDataAsync runs. The scroll handler checks it so that reaching the bottom does
    /// not start a second overlapping request.
    /// </summary>
    bool isLoading;
    /// <summary>
    /// Polling timer for an external Alipay payment, created once by CheckPayResult and stopped
    /// when the control unloads.
    /// </summary>
    DispatcherTimer timer;
    /// <summary>
    /// Order number of the order last acted on by the pay or cancel buttons; CheckResult reads it
    /// on each timer tick.
    /// </summary>
    string myOrderNum;
    /// <summary>
    /// Order ids of the checked rows, sent as the JSON body of the delete request. Rows add to it
    /// in ckbox_Checked and remove from it in ckbox_Unchecked.
    /// </summary>
    List<string> listId = new List<string>();
    /// <summary>
    /// Row controls shown in xlist; cleared before each fresh query and appended to when later
    /// pages arrive.
    /// </summary>
    ObservableCollection<FrameworkElement> xlistOC = new ObservableCollection<FrameworkElement>();
    /// <summary>
    /// Buy-type filter. A caller may set it before the control loads to preselect the category
    /// button named "rdo" plus this value.
    /// </summary>
    public int buyType { get; set; } = 0;
    /// <summary>
    /// ScrollViewer found inside xlist on first load and kept so the scroll handler is attached
    /// only once.
    /// </summary>
    ScrollViewer xScrollViewer;
    public OrderRecord()
    {
        InitializeComponent();
        Loaded += OrderRecord_Loaded;
        Unloaded += OrderRecord_Unloaded;
        SizeChanged += OrderRecord_SizeChanged;
    }

    private void OrderRecord_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Gives the list all of the control's height except a fixed 76 units; for example a
        // 600-high control yields a 524-high list.
        xlist.Height = e.NewSize.Height - 76;
    }

    private void OrderRecord_Unloaded(object sender, RoutedEventArgs e)
    {
        // Stops payment polling so the timer does not keep querying after the page is gone.
        timer?.Stop();
    }

    private void OrderRecord_Loaded(object sender, RoutedEventArgs e)
    {
        // The collection is attached here, so rows added by any later load appear without
        // rebinding.
        xlist.ItemsSource = xlistOC;
        // With a preset category, checking the matching radio button selects it in the UI; only
        // when buyType is 0 does this method start the first load itself.
        if (buyType != 0)
        {
            (this.FindName("rdo" + buyType) as RadioButton).IsChecked = true;
        }
        else
        {
            LoadDataAsync(buyType, finishPay, pageNum, pageSize);
        }
        // Loaded can fire more than once, so the ScrollViewer lookup and event hookup happen only
        // while none is cached.
        if (xScrollViewer == null)
        {
            xScrollViewer = xlist.FindVisualChild<ScrollViewer>();
            if (xScrollViewer != null)
            {
                xScrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }
        }
    }

    /// <summary>
    /// 加载列表数据（购买记录）
    /// </summary>
    /// <param name="buyType"></param>
    /// <param name="finishPay"></param>
    /// <param name="pageNum"></param>
    /// <param name="pageSize"></param>
    async void LoadDataAsync(int buyType, int finishPay, int pageNum, int pageSize)
    {
        // isLoading is set before the first await, so a scroll event raised while the request is
        // pending already sees it as true.
        VLoding.Loading(true);
        isLoading = true;
        try
        {
            // The result is a paged wrapper whose list holds dynamic records. Fields are read from
            // those records by name through IApiResultEx.As.
            DataEx<dynamic> list = (await VLogic.QryDegreeOrder(buyType, finishPay, pageNum, pageSize)).As();

            // The empty-state panel is hidden first and shown again only when the server reports
            // zero pages. The finally block also shows it whenever the list is still empty.
            spOrderDefault.Visibility = Visibility.Hidden;
            if (list == null || list.pages == 0)
            {
                spOrderDefault.Visibility = Visibility.Visible;
            }

            if (list != null && list.list.Count > 0)
            {
                foreach (dynamic item in list.list)
                {
                    // Kept as object holding an int, so the switch below compares it against
                    // integer constant patterns.
                    object itemBuyType = IApiResultEx.As<int>(item, "buyType");
                    string myOrderNum = IApiResultEx.As<string>(item, "myOrderNum");
                    var orderId = IApiResultEx.As<long>(item, "orderId");
                    OrderModel order = null;
                    // Each buy type keeps its details under a different key of the record: 1 and 2
                    // under cloudPhoneVO, 4 and 5 under cloudDiskVO, 6 under cloudRbdVO, 50 and 51
                    // under purchaseRecordComputerVO, and 80 under userMealUpgradeVO. Added-value
                    // and coupon orders are looked up through the OrderBuyType values. Any other
                    // type leaves order null and the record is skipped.
                    switch (itemBuyType)
                    {
                        case 1:
                        case 2:
                            {
                                order = IApiResultEx.As<OrderModel>(item, "cloudPhoneVO");
                                break;
                            }
                        case 4:
                        case 5:
                            {
                                order = IApiResultEx.As<OrderModel>(item, "cloudDiskVO");
                                break;
                            }
                        case 6:
                            {
                                order = IApiResultEx.As<OrderModel>(item, "cloudRbdVO");
                                break;
                            }
                        case 50:
                        case 51://续费云电脑
                            {
                                order = IApiResultEx.As<OrderModel>(item, "purchaseRecordComputerVO");
                                break;
                            }
                        case (int)OrderBuyType.AddedValueService:
                            {
                                order = IApiResultEx.As<OrderModel>(item, "cloudAddedServiceVO");
                                break;

                            }
                        case (int)OrderBuyType.CouponOrder:
                            {
                                order = IApiResultEx.As<OrderModel>(item, "couponOrderVo");
                                break;
                            }
                        case 80:
                            {
                                order = IApiResultEx.As<OrderModel>(item, "userMealUpgradeVO");
                                break;
                            }
                    }
                    // Orders whose finishPay is 4 are not shown.
                    if (order != null && order.finishPay != 4)
                    {
                        // The outer record's id, order number and renewal type are written onto
                        // the nested model. orderId is stored as a string because the checkbox
                        // handlers read it back by reflection and cast it to string.
                        order.id = orderId;
                        order.orderId = orderId.ToString();
                        order.orderNum = order.myOrderNum = myOrderNum;
                        order.renewalType = IApiResultEx.As<int>(item, "renewalType");
                        // Picks the row builder with the same grouping as the switch above. For
                        // types 50 and 51, a chargeType of "1" gives a ComputerOrderItem and any
                        // other value a ComputerAddOrderItem.
                        FrameworkElement fw = itemBuyType switch
                        {
                            1 or 2 => DataInputCloudPhone(order),
                            4 or 5 => DataInputCloudDisk(order),
                            6 => DataInputStarDisk(order),
                            50 or 51 => order.chargeType == "1" ? (FrameworkElement)DataInputCloudComputer(order) : DataInputAddCloudComputer(order),
                            (int)OrderBuyType.AddedValueService => DataInputAddedValueService(order),
                            (int)OrderBuyType.CouponOrder => DataInputBuyCouponOrder(order),
                            80 => DataInputDeviceChange(order),
                            _ => null
                        };
                        if (fw != null)
                        {
                            // The OrderModel becomes the row's DataContext. The pay, cancel and
                            // checkbox handlers read order data from the DataContext of the
                            // control that raised the event.
                            fw.DataContext = order;
                            xlistOC.Add(fw);
                        }
                    }
                }
            }
            // On the last page, pageNum is set to the page number the server reports.
            if (list != null && !list.hasNextPage)
            {
                this.pageNum = list.pageNum;
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
        finally
        {
            // Shows the empty-state panel if no row was added, including when the request threw.
            if (xlistOC.Count == 0)
            {
                spOrderDefault.Visibility = Visibility.Visible;
            }
            // Clears the busy overlay and the isLoading guard, even on failure, so scrolling can
            // trigger loads again.
            VLoding.Loading(false);
            isLoading = false;
        }
    }

    #region 渲染

    /// <summary>
    /// Builds the row for a plan-upgrade order (buy type 80). The title is the meal icon name for
    /// upgradeMealType followed by a fixed label. Dates have '-' replaced by '/', the quantity gets
    /// a unit suffix, and the Android version gets a prefix when present.
    /// </summary>
    OrderDeviceChangeItem DataInputDeviceChange(OrderModel order)
    {
        var amountPrice = order.amountPrice;
        var totalAmount = order.totalAmount;
        var title = $"{V.MealIconName[order.upgradeMealType]}云手机 套餐升级";
        var title1 = $"{V.MealIconName[order.upgradeMealType]}云手机";
        var c = new OrderDeviceChangeItem
        {
            payType = order.payType.ToInt32(),
            OrderNo = order.myOrderNum,
            Description = title,
            OrderPrice = amountPrice,
            OrderPriceStr = totalAmount,
            PayAway = GetPayAway(order.payType.ToString().Trim()),
            PayType = GetPayType(order.finishPay.ToString()),
            BuyType = GetBuyType(order.buyType.ToString(), order.payType.ToString()),
            PayTime = order.finishTime == null ? "" : order.finishTime.Replace("-", "/"),
            Ctime = order.createTime.ToString().Replace("-", "/"),
            Quantity = string.IsNullOrWhiteSpace(order.quantity) ? "" : order.quantity + "台",
            amountPrice = order.amountPrice ?? "",
            closeTime = order.closeTime,
            totalPrice = order.totalAmount,
            finishPay = order.finishPay,
            SystemTime = order.systemTime ?? 0,
            androidVersion = string.IsNullOrWhiteSpace(order.androidVersion) ? "" : "安卓" + order.androidVersion,
            id = order.id.ToString(),
        };
        // finishPay 0 or 2 counts as unpaid: the unpaid marker, countdown and pay/cancel buttons
        // are shown and their clicks are wired. Otherwise the countdown is collapsed, the total is
        // shifted right and the paid panel is shown.
        if (order.finishPay == 2 || order.finishPay == 0)
        {
            c.spweifuk.Visibility = Visibility.Visible;
            c.spTimer.Visibility = Visibility.Visible;
            c.spPay.Visibility = Visibility.Visible;
            c.spFinishPay.Visibility = Visibility.Hidden;
            //未付款
            c.btnPay.Click += PhoneOrderbtnPay_Click;
            c.btnCancelPay.Click += PhoneOrderbtnCancelPay_Click;
        }
        else
        {
            //已付款
            c.spweifuk.Visibility = Visibility.Hidden;
            c.spTimer.Visibility = Visibility.Collapsed;
            c.spTimer.Width = 310;
            c.lbtotalPrice.Margin = new Thickness(80, 0, 0, 0);
            c.spPay.Visibility = Visibility.Hidden;
            c.spFinishPay.Visibility = Visibility.Visible;
        }
        // The checkbox handlers keep listId and the delete button in step with this row's
        // selection.
        c.ckbox.Checked += ckbox_Checked;
        c.ckbox.Unchecked += ckbox_Unchecked;
        //全选状态下
        if (ckFull.IsChecked.Value)
        {
            c.IsSelected = true;
        }
        return c;
    }
    /// <summary>
    /// 取消订单
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void PhoneOrderbtnCancelPay_Click(object sender, RoutedEventArgs e)
    {
        //未付款
        var con = (Button)sender;
        // Reads the order number by reflection, trying OrderNo, then myOrderNum, then orderNum, so
        // the handler works with whatever object the button's DataContext holds.
        dynamic myorder = con.DataContext;
        var type = myorder.GetType();
        var orderNumProperty = type.GetProperty("OrderNo")/*云手机订单号*/ ?? type.GetProperty("myOrderNum")/*激活码/云盘订单*/ ?? type.GetProperty("orderNum"); /*优惠券订单类型*/
        this.myOrderNum = (string)orderNumProperty.GetValue(myorder);
        // Asks the server to cancel the order.
        var res = (await Http.GetAsync($"{ApiUri.CancelOrder}?myOrderNum=" + this.myOrderNum, V.AuthorizationHeader)).Json<ApiResult>();
        // On success the list is cleared and reloaded with the current filters and page number, so
        // the row shows its new state.
        if (res?.IsSuccess == true)
        {
            xlistOC.Clear();
            LoadDataAsync(this.buyType, this.finishPay, this.pageNum, this.pageSize); //重新请求数据
        }
        else
        {
            // Any failure, including a null response, shows a single generic message.
            VToastBox.Show(V.MainWindow, "取消订单失败");
        }
    }
    /// <summary>
    /// 订单继续支付
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void PhoneOrderbtnPay_Click(object sender, RoutedEventArgs e)
    {
        //未支付订单状态下
        var con = (Button)sender;
        // Unlike cancel, this handler expects the DataContext to be an OrderModel and reads it
        // directly.
        var order = con.DataContext as OrderModel;
        this.myOrderNum = order.myOrderNum;
        var payType = order.payType;
        var price1 = order.totalPrice;
        var price2 = order.totalAmount;
        // The CancelOrderHandle endpoint is called before resuming payment. A failed or null reply
        // is reported as an expired order and no payment window opens.
        var res = (await Http.GetAsync($"{ApiUri.CancelOrderHandle}?myOrderNum=" + this.myOrderNum, V.AuthorizationHeader)).Json<ApiResult>();
        if (res?.IsSuccess == true)
        {
            //.继续支付订单
            if (payType == "1" || payType == "支付宝支付")
            {
                // When aliClientPayType is 2, the in-app dialog shows the Alipay option. Otherwise
                // payment goes to an external page and this control polls for the result.
                if (order.aliClientPayType == 2)
                {
                    var win = new winOrderPaytype();
                    win.zfb.Visibility = Visibility.Visible;
                    win.Owner = V.MainWindow;
                    // Uses totalPrice, falling back to totalAmount, after stripping a trailing '元'
                    // that the builders may have appended. The value is shown with two decimals,
                    // so "12.5元" becomes "12.50".
                    win.price = ((price1 ?? price2).Trim('元')).ToDouble().ToString("0.00");
                    win.myOrderNum = myOrderNum;
                    win.payType = (int)PayType.AliPay;
                    win.ShowDialog();
                }
                else
                {
                    // Opens the Alipay URL for this order number and starts the 2-second polling
                    // timer that waits for the payment result.
                    WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + myOrderNum);
                    CheckPayResult();
                }
            }
            // This check is separate from the Alipay branch; a WeChat order opens the same dialog
            // with the WeChat option shown.
            if (payType == "2" || payType == "微信支付")
            {
                var win = new winOrderPaytype();
                win.wx.Visibility = Visibility.Visible;
                win.Owner = V.MainWindow;
                win.price = ((price1 ?? price2).Trim('元')).ToDouble().ToString("0.00");
                win.myOrderNum = myOrderNum;
                win.payType = (int)PayType.WeChat;
                win.ShowDialog();
            }
        }
        else
        {
            VToastBox.Show(V.MainWindow, "订单已过期");
        }
    }


    /// <summary>
    /// Builds a coupon-order row. The pay-state, pay-method and coupon-kind labels are written onto
    /// the model itself before BuyCouponOrderItem is created from it.
    /// </summary>
    BuyCouponOrderItem DataInputBuyCouponOrder(OrderModel order)
    {
        order.finishPayString = GetPayType(order.finishPay.ToString());
        order.payTypeStr = GetPayAway(order.payType.ToString());
        // A couponType of 4 is labelled as a discount coupon and any other value as a money-off
        // coupon.
        order.couponTypeString = order.couponType == 4 ? "折扣券" : "优惠券";
        var c = new BuyCouponOrderItem(order);
        // Same paid/unpaid panel switching and button wiring as the other builders, with finishPay
        // 0 or 2 treated as unpaid.
        if (order.finishPay == 2 || order.finishPay == 0)
        {
            c.spweifuk.Visibility = Visibility.Visible;
            c.spTimer.Visibility = Visibility.Visible;
            c.spPay.Visibility = Visibility.Visible;
            c.spFinishPay.Visibility = Visibility.Hidden;
            //未付款
            c.btnPay.Click += PhoneOrderbtnPay_Click;
            c.btnCancelPay.Click += PhoneOrderbtnCancelPay_Click;
        }
        else
        {
            //已付款
            c.spweifuk.Visibility = Visibility.Hidden;
            c.spTimer.Visibility = Visibility.Collapsed;
            c.spTimer.Width = 310;
            c.lbtotalPrice.Margin = new Thickness(80, 0, 0, 0);
            c.spPay.Visibility = Visibility.Hidden;
            c.spFinishPay.Visibility = Visibility.Visible;
        }
        //全选状态下
        if (ckFull.IsChecked.Value)
        {
            c.IsSelected = true;
        }
        c.ckbox.Checked += ckbox_Checked;
        c.ckbox.Unchecked += ckbox_Unchecked;
        // chargeType "2" hides the expiry-time block.
        if (order.chargeType == "2")
        {
            c.xspexceptTime.Visibility = Visibility.Hidden;
        }
        return c;
    }

    //增值服务订单
    AddedValueServiceOrderItem DataInputAddedValueService(OrderModel order)
    {
        // chargeType "1" orders are described per day, and their exceptTime is reformatted with
        // DateTime.Parse, which throws if the text is not a date. Any other charge type is
        // described per use.
        if (order.chargeType == "1")
        {
            order.mealDescription = order.addedServiceName + " " + order.chargeDay + "/天";
            order.exceptTime = DateTime.Parse(order.exceptTime).ToString("yyyy/MM/dd HH:mm");
        }
        else
        {
            order.mealDescription = order.addedServiceName + " " + order.chargeTimes + "/次";
        }
        order.finishPayString = GetPayType(order.finishPay.ToString());
        order.couponTypeString = order.couponType == 4 ? "折扣券" : "优惠券";
        // Star-coin orders show the coin total; others have "元" appended to totalAmount. The
        // change is made on the model, so the pay handler later strips that suffix again.
        if (order.payType == "星币支付")
        {
            order.totalAmount = order.totalStarCoin + "星币";
        }
        else
        {
            order.totalAmount = order.totalAmount + "元";
        }
        // The item is built only after the model's display fields are filled in, because it is
        // constructed from the model.
        var c = new AddedValueServiceOrderItem(order);
        if (order.finishPay == 2 || order.finishPay == 0)
        {
            c.spweifuk.Visibility = Visibility.Visible;
            c.spTimer.Visibility = Visibility.Visible;
            c.spPay.Visibility = Visibility.Visible;
            c.spFinishPay.Visibility = Visibility.Hidden;
            //未付款
            c.btnPay.Click += PhoneOrderbtnPay_Click;
            c.btnCancelPay.Click += PhoneOrderbtnCancelPay_Click;
        }
        else
        {
            //已付款
            c.spweifuk.Visibility = Visibility.Hidden;
            c.spTimer.Visibility = Visibility.Collapsed;
            c.spTimer.Width = 310;
            c.lbtotalPrice.Margin = new Thickness(80, 0, 0, 0);
            c.spPay.Visibility = Visibility.Hidden;
            c.spFinishPay.Visibility = Visibility.Visible;
        }
        //全选状态下
        if (ckFull.IsChecked.Value)
        {
            c.IsSelected = true;
        }
        c.ckbox.Checked += ckbox_Checked;
        c.ckbox.Unchecked += ckbox_Unchecked;
        // As with coupon orders, chargeType "2" hides the expiry time.
        if (order.chargeType == "2")
        {
            c.xspexceptTime.Visibility = Visibility.Hidden;
        }
        return c;
    }

    //条件电脑自定义订单
    ComputerOrderItem DataInputCloudComputer(OrderModel order)
    {
        // Blank coupon remark and expiry time are replaced by "无" so the row shows a value instead
        // of an empty cell.
        if (string.IsNullOrWhiteSpace(order.couponRemark))
        {
            order.couponRemark = "无";
        }
        if (string.IsNullOrWhiteSpace(order.exceptTime))
        {
            order.exceptTime = "无";
        }
        return new ComputerOrderItem(order);
    }
    //新购云电脑
    ComputerAddOrderItem DataInputAddCloudComputer(OrderModel order)
    {
        // Same blank-field defaults as DataInputCloudComputer; only the row control built
        // afterwards differs.
        if (string.IsNullOrWhiteSpace(order.couponRemark))
        {
            order.couponRemark = "无";
        }
        if (string.IsNullOrWhiteSpace(order.exceptTime))
        {
            order.exceptTime = "无";
        }
        return new ComputerAddOrderItem(order);
    }
    //云盘信息
    DiskOrderItem DataInputCloudDisk(OrderModel order)
    {
        // Builds a cloud-disk row. The capacity label depends on whether buyType reads "购买", and
        // couponType 4 shows the coupon value with a "折" suffix while other types show it
        // unchanged.
        string couponValue = "";
        string cloudSize = "";
        string price2 = order.totalPriceValue;
        if (order.buyType == "购买")
        {
            cloudSize = "扩展容量：" + order.cloudSize;
        }
        else
        {
            cloudSize = "续费容量：" + order.cloudSize;
        }
        if (order.couponType == 4)
        {
            couponValue = order.couponValue + "折";
        }
        else
        {
            couponValue = order.couponValue;
        }
        // The row properties are filled from the model exactly as listed here. Any change to what
        // a column displays has to be made in this assignment list.
        var s = new DiskOrderItem()
        {
            OrderNo = order.termOfValidity,
            DiskName = order.buyType.ToString(),
            Description = cloudSize,
            OrderPrice = order.totalPriceValue,
            BuyType = order.myOrderNum,
            OrderPriceStr = order.ctime,
            VersionType = order.totalPriceValue,
            Discount = order.expireTime,
            PayAway = GetPayAway(order.payType.ToString().Trim()),
            PayType = GetPayType(order.finishPay.ToString()),
            Ctime = order.finishTime,
            CouponValue = couponValue,
            myOrderNum = order.myOrderNum,
            totalPrice = order.totalPrice,
            payType = order.payType.ToString(),
            closeTime = order.closeTime,
            SystemTime = order.systemTime ?? 0,
            finishPay = order.finishPay,
            id = order.id.ToString(),
        };
        // The coupon label uses the same rule: couponType 4 means a discount coupon, anything else
        // a money-off coupon.
        s.lbyhj.Content = order.couponType == 4 ? "折扣券" : "优惠券";
        //支付标识
        if (order.finishPay == 2)
        {
            s.spweifuk.Visibility = Visibility.Visible;
            s.spTimer.Visibility = Visibility.Visible;
            s.spPay.Visibility = Visibility.Visible;
            s.spFinishPay.Visibility = Visibility.Hidden;
            //未付款
            s.btnPay.Click += PhoneOrderbtnPay_Click;
            s.btnCancelPay.Click += PhoneOrderbtnCancelPay_Click;
        }
        else
        {
            //已付款
            s.spweifuk.Visibility = Visibility.Hidden;
            s.spTimer.Visibility = Visibility.Collapsed;
            s.spTimer.Width = 310;
            s.lbtotalPrice.Margin = new Thickness(80, 0, 0, 0);
            s.spPay.Visibility = Visibility.Hidden;
            s.spFinishPay.Visibility = Visibility.Visible;
        }
        //全选状态下
        if (ckFull != null)
        {
            if (ckFull.IsChecked.Value)
            {
                s.IsSelected = true;
            }
        }
        s.ckbox.Checked += ckbox_Checked;
        s.ckbox.Unchecked += ckbox_Unchecked;
        return s;
    }
    //兑换扩容空间
    StarOrderItem DataInputStarDisk(OrderModel order)
    {
        // Builds a storage-expansion row (buy type 6). payType "4" prices it in star coins, and
        // any other method prices it in money rounded to two decimals.
        var s = new StarOrderItem();
        s.StarOrderDescription = "云手机扩容空间" + order.bSize + "GB";
        if (order.payType == "4")
        {
            s.StarOrderPrice = order.singleStar + "星币"; ; //价格
            s.Money = order.singleStar + "星币";
        }
        else
        {
            s.StarOrderPrice = $"￥" + V.Round(order.singleMoney, "0.00"); ; //价格
            s.Money = V.Round(order.singleMoney, "0.00") + "元";
            s.totalPrice = order.singleMoney;
        }
        s.validTime = $"{order.validTime}天";
        // finishTime is reformatted only when present. The creation and expiry times are always
        // reformatted to the same pattern.
        if (!string.IsNullOrEmpty(order.finishTime))
        {
            order.finishTime = V.Date(order.finishTime, "yyyy/MM/dd HH:mm:ss");
        }
        s.cTime = V.Date(order.ctime, "yyyy/MM/dd HH:mm:ss");//创建时间
        s.exceptTime = V.Date(order.exceptTime, "yyyy/MM/dd HH:mm:ss");
        // paying keeps the raw finishPay code for the check below, while finishPay and payType get
        // the display labels.
        s.paying = order.finishPay.ToString();
        s.finishPay = GetPayType(order.finishPay.ToString());
        s.payType = GetPayAway(order.payType.ToString());
        s.bSize = order.bSize + "GB";
        s.closeTime = order.closeTime;
        s.SystemTime = order.systemTime ?? 0;
        s.id = order.id.ToString();

        // Only the code "2" counts as unpaid here; every other state gets the paid layout.
        if (s.paying == "2")
        {
            s.spweifuk.Visibility = Visibility.Visible;
            s.spTimer.Visibility = Visibility.Visible;
            s.spPay.Visibility = Visibility.Visible;
            s.spFinishPay.Visibility = Visibility.Hidden;
            //未付款
            s.btnPay.Click += PhoneOrderbtnPay_Click;
            s.btnCancelPay.Click += PhoneOrderbtnCancelPay_Click;
        }
        else
        {
            //已付款
            s.spweifuk.Visibility = Visibility.Hidden;
            s.spTimer.Visibility = Visibility.Collapsed;
            s.spTimer.Width = 310;
            s.lbtotalPrice.Margin = new Thickness(80, 0, 0, 0);
            s.spPay.Visibility = Visibility.Hidden;
            s.spFinishPay.Visibility = Visibility.Visible;
        }
        //全选状态下
        if (ckFull.IsChecked.Value)
        {
            s.IsSelected = true;
        }
        s.ckbox.Checked += ckbox_Checked;
        s.ckbox.Unchecked += ckbox_Unchecked;
        return s;
    }
    //云手机订单信息
    OrderItem DataInputCloudPhone(OrderModel order)
    {
        // Builds the cloud-phone row (buy types 1 and 2). The description gets the word "套餐"
        // appended unless it already contains it.
        string orderPrice = "";
        string couponValue = "";
        string orderPriceStr = "";
        string description = order.description == null ? "" : order.description + (order.description.Contains("套餐") ? "" : "套餐");

        // couponType 2 shows the value with a "折" suffix. For other types, a literal "null" string
        // or a blank value shows nothing, and any other value is shown as a negative amount with
        // "元".
        if (order.couponType == 2)
        {
            if (!string.IsNullOrWhiteSpace(order.couponValue))
                couponValue = (order.couponValue) + "折";
        }
        else
        {
            if (order.couponValue == "null")
            {
                couponValue = "";
            }
            else if (string.IsNullOrWhiteSpace(order.couponValue))
            {
                couponValue = "";
            }
            else
            {
                couponValue = "-" + V.Round(order.couponValue, "0.00") + "元";
            }
        }
        if (order.payType == "4")
        {
            // Decides whether the star-coin price needs decimals. The amount is scaled by 100 and
            // rounded, and a remainder mod 100 keeps two decimals: 12.5 gives 1250, remainder 50,
            // so "12.50星币"; 12 gives 1200, remainder 0, so "12星币".
            if ((order.starCoin.ToDouble() * 100).ToString("0").ToInt32() % 100 != 0)
            {
                orderPrice = (order.starCoin.ToDouble()).ToString("0.00") + "星币";
            }
            else
            {
                orderPrice = (order.starCoin.ToDouble()).ToString("0") + "星币";
            }
            orderPriceStr = (order.starCoin.ToDouble()).ToString("0") + "星币";
        }
        // Activation-code orders show the code in place of a price.
        if (order.payType == "5")
        {
            orderPriceStr = order.activationCode;
            orderPrice = "激活码兑换云手机";
        }
        // Cash methods 0 to 3 show the total with a ￥ prefix and two decimals in both branches,
        // and the second price string ends in "元".
        if (order.payType == "0" || order.payType == "1" || order.payType == "2" || order.payType == "3")
        {
            if ((order.totalAmount.ToDouble() * 100).ToString("0").ToInt32() % 100 != 0)
            {
                orderPrice = $"￥" + order.totalAmount.ToDouble().ToString("0.00");
            }
            else
            {
                orderPrice = $"￥" + order.totalAmount.ToDouble().ToString("0.00");
            }
            orderPriceStr = (order.totalAmount.ToDouble()).ToString("0.00") + "元";
        }

        // The product name comes from V.MealIconName indexed by buyVipType.
        string desc1 = V.MealIconName[order.buyVipType] + "云手机 " + description;
        string versionType = V.MealIconName[order.buyVipType] + "云手机";

        // The renewal money defaults to "0" when blank, so the row always shows a number followed
        // by "元".
        var s = new OrderItem { payType = order.payType.ToInt32(), RenewRbdDay = order.renewRbdDay + "天", RenewRbdMoney = (string.IsNullOrWhiteSpace(order.renewRbdMoney) ? "0" : order.renewRbdMoney) + "元" };
        s.OrderNo = order.myOrderNum;
        s.Description = desc1;
        s.OrderPrice = orderPrice;
        s.OrderPriceStr = orderPriceStr;
        s.VersionType = versionType;
        // An empty or null preferential content is shown as "无", and zero gifted star coins also
        // show "无".
        s.Discount = order.preferentialContent == null || order.preferentialContent == "" ? "无" : order.preferentialContent;
        s.PayAway = GetPayAway(order.payType.ToString().Trim());
        s.PayType = GetPayType(order.finishPay.ToString());
        s.BuyType = GetBuyType(order.buyType.ToString(), order.payType.ToString());
        s.PayTime = order.finishTime?.Replace("-", "/");
        s.Ctime = order.ctime.ToString().Replace("-", "/");
        s.ExceptTime = order.exceptTime?.ToString().Replace("-", "/");
        s.GiveStarNum = order.giveStarNum == 0 ? "无" : order.giveStarNum + "星币";
        s.Quantity = string.IsNullOrWhiteSpace(order.quantity) ? "" : order.quantity + "台";
        s.amountPrice = order.amountPrice ?? "";
        s.closeTime = order.closeTime;
        s.totalPrice = order.totalAmount;
        s.finishPay = order.finishPay;
        s.SystemTime = order.systemTime ?? 0;
        s.androidVersion = string.IsNullOrWhiteSpace(order.androidVersion) ? "" : "安卓" + order.androidVersion;
        s.id = order.id.ToString();

        // Same paid/unpaid switching as the other phone-style rows: finishPay 0 or 2 shows the pay
        // and cancel buttons.
        if (order.finishPay == 2 || order.finishPay == 0)
        {
            s.spweifuk.Visibility = Visibility.Visible;
            s.spTimer.Visibility = Visibility.Visible;
            s.spPay.Visibility = Visibility.Visible;
            s.spFinishPay.Visibility = Visibility.Hidden;
            //未付款
            s.btnPay.Click += PhoneOrderbtnPay_Click;
            s.btnCancelPay.Click += PhoneOrderbtnCancelPay_Click;
        }
        else
        {
            //已付款
            s.spweifuk.Visibility = Visibility.Hidden;
            s.spTimer.Visibility = Visibility.Collapsed;
            s.spTimer.Width = 310;
            s.lbtotalPrice.Margin = new Thickness(80, 0, 0, 0);
            s.spPay.Visibility = Visibility.Hidden;
            s.spFinishPay.Visibility = Visibility.Visible;
        }
        s.ckbox.Checked += ckbox_Checked;
        s.ckbox.Unchecked += ckbox_Unchecked;
        //全选状态下
        if (ckFull.IsChecked.Value)
        {
            s.IsSelected = true;
        }
        return s;
    }

    #endregion



    //查询支付结果
    private void CheckPayResult()
    {
        // Only one polling timer is ever created. Later calls reuse it, and CheckResult reads
        // whichever myOrderNum was set last.
        if (timer == null)
            timer = VTimer.Timer(2000, t => CheckResult());
    }

    #region 事件

    private void ckbox_Checked(object sender, RoutedEventArgs e)
    {
        // Rows differ in type, so orderId and finishPay are read by reflection from whatever
        // object the checkbox's DataContext holds.
        var ckbox = (CheckBox)sender;
        var pctype = ckbox.DataContext.GetType();
        var orderIdProperty = pctype.GetProperty("orderId");
        var finishPayProperty = pctype.GetProperty("finishPay");
        string id = (string)orderIdProperty.GetValue(ckbox.DataContext);
        // The id is added before the payment check. When the row is then unchecked,
        // ckbox_Unchecked removes it again and disables the delete button if nothing else is
        // selected.
        listId.Add(id);
        if (listId.Count > 0)
        {
            btnDel.IsEnabled = true;
        }
        var pay = Convert.ToInt32(finishPayProperty.GetValue(ckbox.DataContext));
        // Unpaid orders (finishPay 0 or 2) cannot stay selected. The warning is suppressed during
        // select-all so it does not repeat for every pending row.
        if (pay == 2 || pay == 0)
        {
            if (!isAllState)
                VToastBox.ShowWarning("待支付订单不能删除");
            ckbox.IsChecked = false;
        }
    }
    /// <summary>
    /// 是否全选状态下
    /// </summary>
    bool isAllState = false;
    /// <summary>
    /// Removes one copy of the row's id and disables deletion once no ids remain.
    /// </summary>
    private void ckbox_Unchecked(object sender, RoutedEventArgs e)
    {
        CheckBox ckbox = (sender as CheckBox);
        var pctype = ckbox.DataContext.GetType();
        var orderIdProperty = pctype.GetProperty("orderId");
        string id = (string)orderIdProperty.GetValue(ckbox.DataContext);
        listId.Remove(id);
        if (listId.Count == 0)
        {
            btnDel.IsEnabled = false;
        }
    }

    #endregion

    #region 类型转化

    /// <summary>
    /// Maps a pay-method code to its label. Unknown input is returned unchanged, so an
    /// already-translated label passes through as is.
    /// </summary>
    private string GetPayAway(string index)
    {
        return index switch
        {
            "0" => "余额支付",
            "1" => "支付宝支付",
            "2" => "微信支付",
            "3" => "银联支付",
            "4" => "星币支付",
            "5" => "激活码兑换",
            _ => index
        };
    }

    /// <summary>
    /// Maps a finishPay code to its label; any other code, including 4, becomes "未知".
    /// </summary>
    private string GetPayType(string index)
    {
        return index switch
        {
            "0" => "未完成",
            "1" => "成功",
            "2" => "支付中",
            "3" => "失败",
            _ => "未知"
        };
    }
    /// <summary>
    /// 类型（0充值、1购买、2续费、3退款）
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private string GetBuyType(string index, string paytype)
    {
        // payType "5" marks activation-code orders, which get their own purchase and renewal
        // labels. Index "0" with payType "5" and any unlisted index fall through to "未知".
        if (index == "0" && paytype != "5")
        {
            return "充值";
        }
        if (index == "1" && paytype != "5")
        {
            return "购买";
        }
        if (index == "2" && paytype != "5")
        {
            return "续费";
        }
        if (index == "1" && paytype == "5")
        {
            return "激活码兑换-购买";
        }
        if (index == "2" && paytype == "5")
        {
            return "激活码兑换-续费";
        }
        if (index == "80" && paytype != "5")
        {
            return "套餐升级";
        }
        return "未知";
    }

    #endregion

    #region 页面按钮操作

    async private void btnDel_Click(object sender, RoutedEventArgs e)
    {
        // Asks for confirmation first; cancelling the dialog changes nothing.
        if (VDialogBox.Show(V.MainWindow, "确定删除选择的订单信息？"))
        {
            //删除
            var res = (await Http.DeleteAsync(ApiUri.DelOrder, listId.ToJson(), V.AuthorizationHeader)).Json<ApiResult>();
            // On success the selection is reset and the list reloads from page 1. On failure the
            // selection and rows stay as they were.
            if (res?.IsSuccess == true)
            {
                btnDel.IsEnabled = false;
                listId.Clear();
                xlistOC.Clear();
                pageNum = 1;
                LoadDataAsync(this.buyType, this.finishPay, this.pageNum, this.pageSize); //重新请求数据
            }
        }
    }

    /// <summary>
    /// 是否全选
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ckFull_Checked(object sender, RoutedEventArgs e)
    {
        // With no rows there is nothing to select, so the button label and delete button stay
        // unchanged.
        if (xlistOC.Count == 0)
            return;
        ckFull.Content = "取消";
        btnDel.IsEnabled = true;
        // isAllState is true only during this loop, so ckbox_Checked silently unchecks pending
        // orders instead of warning for each one.
        isAllState = true;
        foreach (var child in xlistOC)
        {
            var ci = (CheckBox)child.FindName("ckbox");
            ci.IsChecked = true;
        }
        isAllState = false;
    }

    private void ckFull_Unchecked(object sender, RoutedEventArgs e)
    {
        ckFull.Content = "全选";
        btnDel.IsEnabled = false;
        // Unchecking each row also removes its id through ckbox_Unchecked; listId is then cleared
        // outright in case any id is left.
        foreach (var child in xlistOC)
        {
            var ci = (CheckBox)child.FindName("ckbox");
            ci.IsChecked = false;
        }
        listId.Clear();
    }

    #endregion
    //页面事件
    #region
    private void spcmbItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Opens the category drop-down and flips the arrow icon; xPopup_Closed flips it back.
        xPopup.IsOpen = true;
        xcmbItemIcon.Icon = this.ResourceValue<string>("icon-xiala-shouqi-sanjiao");
    }
    private void xPopup_Closed(object sender, EventArgs e)
    {
        xcmbItemIcon.Icon = this.ResourceValue<string>("icon-xiala-sanjiao");
    }
    /// <summary>
    /// 点击下拉框
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void rdo_item_Checked(object sender, RoutedEventArgs e)
    {
        // A new category resets the rows, the page number and select-all before loading with the
        // new buyType taken from the button's Tag.
        xlistOC.Clear();
        xPopup.IsOpen = false;
        pageNum = 1;
        var obj = (sender as RadioButton);
        buyType = Convert.ToInt32(obj.Tag);
        xcmbItemName.Text = obj.Content.ToString();
        ckFull.IsChecked = false;
        LoadDataAsync(buyType, finishPay, pageNum, pageSize);
    }

    /// <summary>
    /// 点击切换事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RadioButton_Checked(object sender, RoutedEventArgs e)
    {
        // Checked can fire before the control has loaded, for example from initial XAML state, so
        // no query is sent until then.
        if (!this.IsLoaded)
            return;
        xlistOC.Clear();
        ckFull.IsChecked = false;
        pageNum = 1;
        var obj = (sender as RadioButton);
        // The button's Tag becomes the payment-state filter for this and every later query.
        finishPay = Convert.ToInt32(obj.Tag);
        LoadDataAsync(buyType, finishPay, pageNum, pageSize);
    }
    #endregion
    void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Loads the next page when the viewer reports the bottom. The isLoading guard skips scroll
        // events that arrive while a request is still running.
        if (V.IsBootomScrollView(sender as ScrollViewer) && !isLoading)
        {
            pageNum++;
            LoadDataAsync(this.buyType, this.finishPay, this.pageNum, this.pageSize);
        }
    }
    async void CheckResult()
    {
        try
        {
            // Polls the result for the order in myOrderNum. A status of 5002 returns without
            // action so the next timer tick asks again.
            var ret = await VLogic.GetOrderResult(myOrderNum);
            if (ret?.status == 5002) return;

            // Once the reply converts to a PayResultModel, the app navigates to the pay-result
            // page for this order on the UI thread, with a breadcrumb reading "支付结果".
            if (ret?.As() is PayResultModel pr)
            {
                Dispatcher.Invoke(() =>
                {
                    ZalveLix.Common.UINav.Navigate(new Main.PayResult() { Order = new ZalveLix.Models.OrderModel { myOrderNum = myOrderNum } }, new List<Run>
                        {
                            UINav.RunText("支付结果")
                        });
                });
            }
        }
        catch (LogoutException ex)
        {
            throw ex;
        }
        catch(Exception ex)
        {
            throw ex;
        }
    }
}
