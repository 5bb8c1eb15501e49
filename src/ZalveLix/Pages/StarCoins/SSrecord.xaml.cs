/*
 * Shows a user's star-coin records in one data grid that switches between three lists: coins
 * obtained, coins used and coins bought. On load it fetches the coin balance, hooks the grid's
 * inner ScrollViewer and fills the shared FakeSource collection from the first page of the
 * obtained list. The radio buttons reload the chosen list, and a bottom scroll appends the next
 * page of the checked list. The fields index and page are shared by the loaders and the scroll
 * handler, so each loader resets them before adding its first page. Buy records also support pay,
 * cancel and delete per row, bulk delete through checkboxes, and a timer that calls CheckResult
 * after an Alipay payment is started.
 */
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Pages.Main;
using ZalveLix.WindowViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows;

namespace ZalveLix.Pages.StarCoins
{
  /// <summary>
  ///SSrecord.xaml 的交互逻辑
  /// </summary>
  public partial class SSrecord : UserControl
  {
    /// <summary>
    /// Breadcrumb runs passed to UINav.Navigate when CheckResult finds a payment result;
    /// CheckResult appends to this list each time it navigates and nothing here clears it.
    /// </summary>
    public List<Run> NavList { get; set; } = new List<Run>();
    /// <summary>
    /// Running row number written to each record's Num. Loaders reset it to 0, and every added
    /// record takes ++index, including rows appended on scroll, so numbering carries across pages:
    /// the first page gives 1 to 100, and the next starts at 101.
    /// </summary>
    private int index = 0;
    //当前的页数
    private int page = 0;
    //是否正在加载下一页
    private bool isLoadingPage = false;
    //页面滚动条
    private ScrollViewer xScrollViewer;

    //数据列表中的数据
    public ObservableCollection<VRecord> FakeSource = new ObservableCollection<VRecord>();

    /// <summary>
    /// Data loading waits for the Loaded handler, where the visual tree exists so the grid's
    /// ScrollViewer can be looked up.
    /// </summary>
    public SSrecord()
    {
      InitializeComponent();
      this.Loaded += Record_Loaded;
      this.Unloaded += Record_UnLoaded;

    }


    private void Record_UnLoaded(object sender, RoutedEventArgs e)
    {
      // Null-conditional because the timer is created only after an Alipay payment is started from
      // this page.
      timer?.Stop();
    }


    /// <summary>
    /// 下一页
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void NextPageAction(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// 跳转到指定页码
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PageNumAction(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// 上一页
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PreviousPageAction(object sender, RoutedEventArgs e)
    {

    }


    private async void Record_Loaded(object sender, RoutedEventArgs e)
    {
      xDataHeaderStatus.Visibility = Visibility.Collapsed;
      xDataHeaderCaozuoDel.Visibility = Visibility.Visible;
      // The balance request is awaited before the ScrollViewer hookup and the ItemsSource binding,
      // so both happen after it returns, whatever its outcome.
      var result = await Http.GetAsync<ApiResult>(ApiUri.StarcoinCount, V.AuthorizationHeader);
      // The null check keeps ScrollChanged from being subscribed twice when the control is loaded
      // again after an unload.
      if (null == xScrollViewer)
      {
        xScrollViewer = xDataRecord.FindVisualChild<ScrollViewer>();
        xScrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;

      }
      xDataRecord.ItemsSource = FakeSource;
      // On a failed balance request the message is shown and no list is loaded; the grid stays
      // bound to FakeSource as it stands.
      if (!result.IsSuccess)
      {
        VToastBox.Show(result.msg, 60, 170, 2000);
        return;
      }
      lblStarcoin.Content = result.As<int>("data");
      LoadStarCoinGetList();
    }

    /// <summary>
    /// 查询获取星币列表
    /// </summary>
    private async void LoadStarCoinGetList()
    {
      xDataHeaderStatus.Visibility = Visibility.Collapsed;
      xDataHeaderCaozuoDel.Visibility = Visibility.Visible;


      //隐藏价格 展示操作 基础星币 充值星币量列
      xDataHeaderPrice.Visibility = xDataHeaderCount2.Visibility = Visibility.Collapsed;
      xDataHeaderContent.Visibility = xDataHeaderCount1.Visibility = Visibility.Visible;


      // Each loader resets the column layout, the empty-state panel gNone and the delete controls
      // before fetching, so switching lists shows nothing from the previous one.
      xDataHeaderTime.Header = "获取时间";
      gNone.Visibility = Visibility.Visible;
      btnDel.Visibility = Visibility.Collapsed;
      fullckbox.Visibility = Visibility.Collapsed;
      xDataRecord.Margin = new Thickness(0);
      // Cleared before the await so old rows disappear while the request runs.
      FakeSource.Clear();
      // Always page 1 with a page size of 100; later pages come from the scroll handler.
      var records = await VLogic.GetStarCoinGetList(1, 100);

      // On a null or empty list gNone stays visible, and page and index keep their previous
      // values.
      if (records.list == null || records.list.Count == 0)
      {
        btnDel.Visibility = Visibility.Collapsed;
        return;
      }
      gNone.Visibility = Visibility.Collapsed;
      FakeSource.Clear();
      index = 0;
      // Page 1 was just loaded, so the scroll handler's next request is page 2; it increments page
      // after each non-empty page.
      page = 2;

      records.list.AddRange(x =>
      {
        x.orderType = "1";
        x.Num = ++index;
        // singleCoins is parsed as a decimal and truncated to an int with a plus sign, so "12.80"
        // becomes "+12".
        x.singleCoins = $"+{(int)Convert.ToDecimal(x.singleCoins)}";
        x.ctime = $"{DateTime.Parse(x.ctime):yyyy/MM/dd HH:mm}";
        FakeSource.Add(x);
      });
    }

    /// <summary>
    /// Appends the next page of the list whose radio button is checked once V.IsBootomScrollView
    /// accepts the ScrollViewer.
    /// </summary>
    private async void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      if (V.IsBootomScrollView(sender as ScrollViewer) && !isLoadingPage)
      {
        // ScrollChanged keeps firing while the await is pending; the flag stops the same page from
        // being requested and appended several times, and the finally clears it on every exit,
        // including the early returns.
        isLoadingPage = true;
        try
        {
        if (getStar.IsChecked.Value)
        {
          var _records = await VLogic.GetStarCoinGetList(page, 100);
          if (_records.list == null || _records.list.Count == 0)
          {
            // Returning here skips page++, so the next bottom scroll asks for the same page again.
            return;
          }

          _records.list.AddRange(x =>
          {
            // Numbering continues from the current index instead of restarting.
            x.Num = ++index;
            x.singleCoins = $"+{(int)Convert.ToDecimal(x.singleCoins)}";
            x.ctime = $"{DateTime.Parse(x.ctime):yyyy/MM/dd HH:mm}";
            FakeSource.Add(x);
          });
        }
        else if (useStar.IsChecked.Value)
        {
          //查询使用星币的列表
          var _records = await VLogic.GetStarCoinUseList(page, 100);

          if (_records.list == null || _records.list.Count == 0)
          {
            return;
          }

          _records.list.AddRange(x =>
          {
            x.Num = ++index;
            // Used coins get a minus sign, so "5" becomes "-5".
            x.singleCoins = $"-{(int)Convert.ToDecimal(x.singleCoins)}";
            x.ctime = $"{DateTime.Parse(x.ctime):yyyy/MM/dd HH:mm}";
            FakeSource.Add(x);
          });
        }
        else
        {
          //查询购买星币的列表
          var _records = await VLogic.GetStarCoinBuyList(page, 100);

          if (_records.list == null || _records.list.Count == 0)
          {
            return;
          }

          _records.list.AddRange(x =>
          {
            // finishPayStatus is compared as text: 2 shows as awaiting payment, 4 as expired, and
            // any other value as paid.
            if (x.finishPayStatus.ToString() == "2")
            {
              x.stringPayType = "待付款";
            }
            else if (x.finishPayStatus.ToString() == "4")
            {
              x.stringPayType = "已失效";
            }
            else
            {
              x.stringPayType = "已付款";
            }
            x.orderType = "3";
            x.Num = ++index;
            x.totalAmount = "￥" + V.Round(x.totalAmount, "0.00");
            x.totalStarCoin = $"{(int)Convert.ToDecimal(x.totalStarCoin)}星币";
            // Buy records take their display time from time, not from ctime.
            x.ctime = $"{DateTime.Parse(x.time):yyyy/MM/dd HH:mm}";
            FakeSource.Add(x);
          });
        }
        // Reached only after a non-empty page was appended.
        page++;
        }
        finally
        {
          isLoadingPage = false;
        }
      }
    }

    /// <summary>
    /// 查询使用星币列表
    /// </summary>
    private async void LoadStarCoinUseList()
    {
      xDataHeaderStatus.Visibility = Visibility.Collapsed;
      xDataHeaderCaozuoDel.Visibility = Visibility.Visible;


      //隐藏价格 展示操作 基础星币 充值星币量列
      xDataHeaderPrice.Visibility = xDataHeaderCount2.Visibility = Visibility.Collapsed;
      xDataHeaderContent.Visibility = xDataHeaderCount1.Visibility = Visibility.Visible;

      // Same flow as the obtained list, but it sets orderType "2" and gives amounts a minus sign.
      xDataHeaderTime.Header = "使用时间";
      gNone.Visibility = Visibility.Visible;
      btnDel.Visibility = Visibility.Collapsed;
      fullckbox.Visibility = Visibility.Collapsed;
      xDataRecord.Margin = new Thickness(0);
      FakeSource.Clear();
      var records = await VLogic.GetStarCoinUseList(1, 100);

      if (records.list == null || records.list.Count == 0)
      {
        btnDel.Visibility = Visibility.Collapsed;
        return;
      }
      gNone.Visibility = Visibility.Collapsed;
      index = 0;
      page = 2;
      foreach (var item in records.list)
      {
        item.orderType = "2";
        item.Num = ++index;
        item.singleCoins = $"-{(int)Convert.ToDecimal(item.singleCoins)}";
        item.ctime = $"{DateTime.Parse(item.ctime):yyyy/MM/dd HH:mm}";
        FakeSource.Add(item);
      }

    }
    /// <summary>
    /// 购买星币列表
    /// </summary>
    private async void LoadStarCoinBuyList()
    {
      // Shows the status, price and second count columns and hides the content and first count
      // columns, the reverse of the other two loaders.
      xDataHeaderStatus.Visibility = Visibility.Visible;
      xDataHeaderCaozuoDel.Visibility = Visibility.Visible;


      //状态 支付金额 购买量 操作列
      xDataHeaderContent.Visibility = xDataHeaderCount1.Visibility = Visibility.Collapsed;
      xDataHeaderPrice.Visibility = xDataHeaderCount2.Visibility = Visibility.Visible;

      xDataHeaderTime.Header = "购买时间";
      gNone.Visibility = Visibility.Visible;
      // Shown before the fetch and hidden again if the list comes back empty.
      btnDel.Visibility = Visibility.Visible;

      FakeSource.Clear();

      var records = await VLogic.GetStarCoinBuyList(1, 100);

      if (records.list == null || records.list.Count == 0)
      {
        btnDel.Visibility = Visibility.Collapsed;
        return;
      }

      gNone.Visibility = Visibility.Collapsed;
      btnDel.Visibility = Visibility.Visible;
      fullckbox.Visibility = Visibility.Visible;
      // The top margin and fullckbox appear only when buy rows exist; the other loaders set the
      // margin back to 0.
      xDataRecord.Margin = new Thickness(0, 31, 0, 0);
      index = 0;
      page = 2;

      records.list.AddRange(x =>
      {
        if (x.finishPayStatus.ToString() == "2")
        {
          x.stringPayType = "待付款";
        }
        else if (x.finishPayStatus.ToString() == "4")
        {
          x.stringPayType = "已失效";
        }
        else
        {
          x.stringPayType = "已付款";
        }

        x.orderType = "3";

        x.Num = ++index;
        // The ￥ prefix added here is trimmed off again in btnPay_Click before the amount is passed
        // to the payment dialog.
        x.totalAmount = "￥" + V.Round(x.totalAmount, "0.00");
        // For example, "300.0" becomes "300星币".
        x.totalStarCoin = $"{(int)Convert.ToDecimal(x.totalStarCoin)}星币";
        x.ctime = $"{DateTime.Parse(x.time):yyyy/MM/dd HH:mm}";
        FakeSource.Add(x);
      });
    }

    /// <summary>
    /// Maps a numeric type code to a label for how coins were spent or obtained; any code outside 1
    /// to 6 gives an empty string.
    /// </summary>
    private string GetType(int t)
    {
      switch (t)
      {
        case 1: return "购买云手机";
        case 2: return "续费云手机";
        case 3: return "充值领取";
        case 4: return "推广领取";
        case 5: return "套餐领取";
        case 6: return "激活码兑换";
        default: return "";
      }
    }

    private void Image_MouseLeftButtonDown(object sender, RoutedEventArgs e)
    {
      UINav.Navigate(UI.GetUrl(sender as DependencyObject), new List<Run>() {
        UINav.RunText("星币",new SSrecord()),
        UINav.RunText("购买星币")});
    }

    /// <summary>
    /// Skips Checked events raised before the control is loaded, such as one caused by an initial
    /// IsChecked in XAML; Record_Loaded loads the first list instead.
    /// </summary>
    private void RadioButton_Checked(object sender, RoutedEventArgs e)
    {
      if (!IsLoaded) return;
      var rb = sender as RadioButton;

      // The choice is made by control name: any radio button other than getStar and useStar loads
      // the buy list.
      if (rb.Name == "getStar")
      {
        LoadStarCoinGetList();
      }
      else if (rb.Name == "useStar")
      {
        LoadStarCoinUseList();
      }
      else
      {
        LoadStarCoinBuyList();
      }
    }

    private async void Image_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {

      if (!VDialogBox.Show("确认删除此记录？", "星币记录", MessageBoxButton.OKCancel))
      {
        return;
      }
      // The row's VRecord is reached through the Canvas's TemplatedParent, which must be a
      // ContentPresenter for the cast to give a record.
      VRecord model = ((sender as Canvas).TemplatedParent as ContentPresenter).Content as VRecord;

      string result = string.Empty;
      // Obtained and used records share one delete endpoint; buy records use another.
      if (getStar.IsChecked.Value || useStar.IsChecked.Value)
        result = await Http.GetAsync($"{ApiUri.StarcoinRecordDelete}?id={model.id}", V.AuthorizationHeader);
      else
        result = await Http.GetAsync($"{ApiUri.StarcoinRecordBuyDelete}?id={model.id}", V.AuthorizationHeader);
      var res = result.Json<ApiResult>();
      // A null response falls back to the failure text and the error state.
      VToastBox.Show(res?.msg ?? "删除失败", res?.IsSuccess == true ? VToastState.Success : VToastState.Error);
      if (res?.IsSuccess != true) return;
      if (getStar.IsChecked.Value) LoadStarCoinGetList();
      else if (useStar.IsChecked.Value) LoadStarCoinUseList();
      else LoadStarCoinBuyList();
    }

    /// <summary>
    /// 购买记录详情
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void XDataRecord_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Details exist only for buy records, so double-clicks on the other lists are ignored.
      if (!buyStar.IsChecked.Value)
        return;//当查询购买列表才进行跳转详情

      UINav.Navigate(new Details(xDataRecord.SelectedItem as VRecord), new List<Run> {
        UINav.RunText("星币",new SSrecord()),
        UINav.RunText("购买记录详情") });

    }

    private async void btnPay_Click(object sender, RoutedEventArgs e)
    {
      Button button = sender as Button;
      VRecord model = button.DataContext as VRecord;
      // Stored on the page so CheckResult, called later by the timer, asks about this order.
      myOrderNum = model.myOrderNum;

      // A failed or unreadable response to CancelOrderHandle is reported as an expired order and
      // stops before any payment starts.
      string json = await Http.GetAsync(ApiUri.CancelOrderHandle + "?myOrderNum=" + model.myOrderNum, V.AuthorizationHeader);
      ApiResult res = json.Json<ApiResult>();
      if (!(res?.IsSuccess ?? false))
      {
        VToastBox.Show(V.MainWindow, "订单已过期", 60, 170, 2000, VToastState.Warning);
        return;
      }

      // payType may hold a code or a label: "1" or 支付宝 opens the Alipay page in the shell and
      // starts the result check, while "2" or 微信 opens the payment dialog modally.
      if (model.payType == "1" || model.payType == "支付宝")
      {
        WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + model.myOrderNum);
        CheckPayResult();
      }

      if (model.payType == "2" || model.payType == "微信")
      {

        // The dialog's price is the displayed totalAmount with ￥ trimmed, converted to a number
        // and formatted again with two decimals.
        new winOrderPaytype()
        {
          Owner = V.MainWindow,
          price = model.totalAmount.Trim('￥').ToDouble().ToString("0.00"),
          myOrderNum = model.myOrderNum,
          BuyType = 2
        }.ShowDialog();
      }

    }

    private async void btnCancelPay_Click(object sender, RoutedEventArgs e)
    {
      VRecord model = (sender as Button).DataContext as VRecord;
      myOrderNum = model.myOrderNum;
      string json = await Http.GetAsync(ApiUri.CancelOrder + "?myOrderNum=" + model.myOrderNum, V.AuthorizationHeader);
      ApiResult res = json.Json<ApiResult>();
      if (!(res?.IsSuccess ?? false))
      {
        VToastBox.Show(V.MainWindow, "取消订单失败", 60, 170, 2000, VToastState.Warning);
        return;
      }

      // On success the buy list is reloaded from page 1 to show the order's new state.
      LoadStarCoinBuyList();
    }


    /// <summary>
    /// Order number shared by the pay and cancel handlers and CheckResult.
    /// </summary>
    public string myOrderNum
    {
      get; set;
    }

    /// <summary>
    /// Created once by CheckPayResult and stopped only in Record_UnLoaded.
    /// </summary>
    private DispatcherTimer timer;
    /// <summary>
    /// 检查支付结果
    /// </summary>
    private void CheckPayResult()
    {
      // A second payment reuses the existing timer; because CheckResult reads myOrderNum on each
      // call, it then checks the newest order.
      if (null == timer)
      {
        timer = VTimer.Timer(2000, t =>
        {
          CheckResult();
        });
      }

    }
    /// <summary>
    /// 删除账单记录
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void btnDel_Click(object sender, RoutedEventArgs e)
    {
      // Collects the ids of every record with m_isSelected set and sends them as a JSON body in a
      // DELETE request to DelOrder.
      if (VDialogBox.Show(V.MainWindow, "确定删除选择的订单信息？", "", MessageBoxButton.OKCancel, new[] { "确定" }))
      {
        // Disabled while the request runs; only the checkbox handlers enable it again.
        btnDel.IsEnabled = false;
        var ids = new List<long>();
        FakeSource.ForEach(x => { if (x.m_isSelected) ids.Add(x.id); });
        ApiResult res = (await Http.DeleteAsync(ApiUri.DelOrder,
           ids.Json(), V.AuthorizationHeader)).Json<ApiResult>();

        if (res?.IsSuccess == true)
        {
          VToastBox.Show(V.MainWindow, res.msg, 60, 170, 2000, VToastState.Success);
          // Only the buy list is reloaded, since bulk delete is offered only there.
          if (buyStar.IsChecked.Value) LoadStarCoinBuyList();
        }
        else
        {
          VToastBox.Show(V.MainWindow, res?.msg ?? "操作失败", 60, 170, 2000, VToastState.Warning);
        }
        // If fullckbox was checked, this raises fullckbox_Unchecked, which clears every
        // m_isSelected and disables btnDel.
        fullckbox.IsChecked = false;
      }
    }

    private void singleckbox_Checked(object sender, RoutedEventArgs e)
    {
      btnDel.IsEnabled = true;
      (((sender as CheckBox).DataContext) as VRecord).m_isSelected = true;
    }

    /// <summary>
    /// After this row is cleared, btnDel stays enabled only while any record is still selected:
    /// with two selected and one unchecked, count is 1 and the button stays on.
    /// </summary>
    private void singleckbox_Unchecked(object sender, RoutedEventArgs e)
    {
      btnDel.IsEnabled = true;
      (((sender as CheckBox).DataContext) as VRecord).m_isSelected = false;
      var count = 0;
      FakeSource.ForEach(x =>
      {
        if (x.m_isSelected)
          ++count;
      });
      if (count == 0)
        btnDel.IsEnabled = false;
    }

    /// <summary>
    /// Marks every row in FakeSource as selected, so btnDel_Click sends all loaded ids.
    /// </summary>
    private void fullckbox_Checked(object sender, RoutedEventArgs e)
    {
      btnDel.IsEnabled = true;
      foreach (var item in FakeSource)
      {
        item.m_isSelected = true;
      }
    }

    private void fullckbox_Unchecked(object sender, RoutedEventArgs e)
    {
      btnDel.IsEnabled = false;
      foreach (var item in FakeSource)
      {
        item.m_isSelected = false;
      }
    }

    /// <summary>
    /// Asks for the stored order's payment result; a status of 5002 returns without navigating.
    /// </summary>
    private async void CheckResult()
    {
      try
      {
        ApiResult<Models.PayResultModel> res = await VLogic.GetOrderResult(myOrderNum);

        if (res?.status == 5002) return;
        // When the result has a payload, navigation to PayResult runs through Dispatcher.Invoke
        // with BuyType 2 and the checked order number.
        if (res?.As() != null)
        {
          Dispatcher.Invoke(() =>
          {
            NavList.Add(UINav.RunText("支付结果"));
            UINav.Navigate(new ZalveLix.Pages.Main.PayResult()
            {
              BuyType = 2,
              Order = new OrderModel() { myOrderNum = myOrderNum }
            }, NavList);

          });
        }
      }
      catch (LogoutException ex)
      {
        throw ex;
      }
      catch (Exception e)
      {
        throw e;
      }
    }
  }
}
