using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using QRCoder;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.Main;

/// <summary>扫码支付页：显示订单二维码，轮询支付结果后进入支付结果页</summary>
public partial class PaymentQRCode : UserControl
{
    private readonly OrderModel order;
    private DispatcherTimer timer;
    private bool checking;

    public List<Run> NavList { get; set; }
    public int BuyType { get; set; }
    public PayType PayType { get; set; } = PayType.WeChat;

    public PaymentQRCode(OrderModel order)
    {
        this.order = order;
        InitializeComponent();
    }

    private async void PaymentQRCode_Loaded(object sender, RoutedEventArgs e)
    {
        txtTitle.Text = PayType == PayType.AliPay ? "支付宝扫码支付" : "微信扫码支付";
        runOrderNum.Text = order.myOrderNum;
        runPrice.Text = order.totalAmount ?? order.amountPrice;
        imgQrCode.Source = await LoadQrCode(order.myOrderNum, PayType);
        txtLoading.Visibility = imgQrCode.Source == null ? Visibility.Visible : Visibility.Collapsed;
        // Loaded awaits the QR code first. If the page was unloaded during that wait, Unloaded has
        // already run, so starting the timer here would leave it polling with nothing to stop it.
        if (!IsLoaded) return;
        // The ??= keeps a repeated Loaded from creating a second polling timer.
        timer ??= VTimer.Timer(2000, _ => CheckResult());
    }

    private void PaymentQRCode_Unloaded(object sender, RoutedEventArgs e)
    {
        timer?.Stop();
        timer = null;
    }

    private async void CheckResult()
    {
        // The timer ticks every 2 s even while a request is still pending. This flag stops
        // overlapping requests, which could otherwise both navigate.
        if (checking) return;
        checking = true;
        try
        {
            var ret = await VLogic.GetOrderResult(order.myOrderNum);
            // Status 5002 returns without stopping the timer, so polling continues. A null timer
            // means the page was unloaded during the await, so it must not navigate. Any other
            // non-null result ends polling and opens the result page.
            if (ret == null || ret.status == 5002 || timer == null) return;
            timer.Stop();
            timer = null;
            // If no breadcrumb was supplied, a single "支付结果" entry is used.
            UINav.Navigate(new PayResult() { Order = order, BuyType = BuyType }, NavList ?? new List<Run> { UINav.RunText("支付结果") });
        }
        finally
        {
            checking = false;
        }
    }

    /// <summary>取订单的支付二维码：支付宝由预下单返回的链接生成，微信由服务器返回的图片字节</summary>
    internal static async Task<ImageSource> LoadQrCode(string myOrderNum, PayType payType)
    {
        if (payType == PayType.AliPay)
        {
            var app = await VLogic.AlipayPrecreate(myOrderNum);
            if (app?.IsSuccess != true)
            {
                VToastBox.ShowWarning(app?.msg ?? "操作失败");
                return null;
            }
            // A missing qrCode field is encoded as an empty string rather than failing here.
            var data = new QRCodeGenerator().CreateQrCode(app.As<string>("qrCode") ?? "", QRCodeGenerator.ECCLevel.Q);
            return ToImage(new PngByteQRCode(data).GetGraphic(20));
        }

        // The sign header is computed over this exact string, and the same string is posted. Any
        // change to the body must happen before signing.
        string json = $"{{\"myOrderNum\":\"{myOrderNum}\"}}";
        Dictionary<string, string> headers = new(V.AuthorizationHeader);
        headers.Add("sign", VRSA.RSASign("YOUR_RSA_PRIVATE_KEY", json));
        var result = await Http.PostAsync<ApiResult<string[]>>(ApiUri.MoneyWechatPay, json, headers);
        if (result?.IsSuccess != true)
        {
            VToastBox.ShowWarning(result?.msg ?? "操作失败");
            return null;
        }
        // Each array element is one byte in hex, e.g. "89" → 0x89. A null array yields zero bytes.
        // Convert.ToByte throws on a non-hex element.
        var hex = result.As() ?? [];
        var bytes = new byte[hex.Length];
        for (int i = 0; i < hex.Length; i++)
        {
            bytes[i] = Convert.ToByte(hex[i], 16);
        }
        return ToImage(bytes);
    }

    private static ImageSource ToImage(byte[] bytes)
    {
        var image = new BitmapImage();
        image.BeginInit();
        // OnLoad decodes the whole stream inside EndInit, so the MemoryStream is not read
        // afterwards. Freeze makes the image immutable and usable from other threads.
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.StreamSource = new MemoryStream(bytes);
        image.EndInit();
        image.Freeze();
        return image;
    }
}
