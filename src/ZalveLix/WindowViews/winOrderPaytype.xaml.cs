using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation.Enums;
using ZalveLix.Models;
using ZalveLix.Pages.Main;

namespace ZalveLix.WindowViews;

/// <summary>待支付订单继续支付：显示支付宝/微信二维码，支付后进入支付结果页</summary>
public partial class winOrderPaytype : Window
{
    private DispatcherTimer timer;
    private bool checking;
    private bool closed;

    public string price { get; set; }
    public string myOrderNum { get; set; }
    /// <summary>1 支付宝，2 微信</summary>
    public int payType { get; set; } = 2;
    public int BuyType { get; set; }

    public winOrderPaytype()
    {
        InitializeComponent();
    }

    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        runOrderNum.Text = myOrderNum;
        runPrice.Text = price;
        // Any payType other than AliPay shows and loads the WeChat code.
        if (payType == (int)PayType.AliPay)
        {
            zfb.Visibility = Visibility.Visible;
        }
        else
        {
            wx.Visibility = Visibility.Visible;
        }
        imgQrCode.Source = await PaymentQRCode.LoadQrCode(myOrderNum, payType == (int)PayType.AliPay ? PayType.AliPay : PayType.WeChat);
        txtLoading.Visibility = imgQrCode.Source == null ? Visibility.Visible : Visibility.Collapsed;
        // The window can close during the QR await; without this check polling would start for a
        // closed window.
        if (closed) return;
        timer ??= VTimer.Timer(2000, _ => CheckResult());
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        closed = true;
        timer?.Stop();
        timer = null;
    }

    private async void CheckResult()
    {
        // Polling runs every 2000 ms; a request still pending makes the next tick return instead
        // of overlapping it.
        if (checking) return;
        checking = true;
        try
        {
            var ret = await VLogic.GetOrderResult(myOrderNum);
            // Null or status 5002 keeps polling; a null timer means the window already closed, so
            // no navigation happens.
            if (ret == null || ret.status == 5002 || timer == null) return;
            Close();
            UINav.Navigate(new PayResult() { Order = new OrderModel { myOrderNum = myOrderNum }, BuyType = BuyType }, new List<Run> { UINav.RunText("支付结果") });
        }
        finally
        {
            checking = false;
        }
    }
}
