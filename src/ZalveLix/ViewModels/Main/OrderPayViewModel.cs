/*
 * Drives the payment dialog for one order. Loaded picks a route from Pay and aliClientPayType: an
 * external page for Alipay type 1, a QR code for WeChat and for other Alipay orders, and a delayed
 * star-coin charge for every other pay type. Whatever the route, Loaded then starts polling the
 * order result, which closes the dialog and reports the outcome until Unloaded cancels the shared
 * token source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QRCoder;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Views;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.Main;

public partial class OrderPayViewModel : ViewModelBase
{
    [ObservableProperty] private bool isQrCode ;
    [ObservableProperty] private Visibility qrCodeLoadingVisibility = Visibility.Visible;
    private ImageSource qrCode;
    private CancellationTokenSource cancellationTokenSource = new();
    public OrderModel? Order { get; init; } = null;
    public PayType Pay { get; init; }
    public Window? Owner { get; init; }
    public ImageSource QrCode
    {
        get => qrCode;
        set => SetProperty(ref qrCode, value);
    }

    /// <summary>
    /// Pay types other than AliPay and WeChat fall to the star-coin caption and icon, the same case
    /// Loaded sends to StartPayCoin.
    /// </summary>
    public string PayName => Pay switch
    {
        PayType.AliPay => "支付宝支付",
        PayType.WeChat => "微信支付",
        _ => "星币支付"
    };

    public string PayIcon => Pay switch
    {
        PayType.AliPay => "/Resource/Images/zhifubao_da_icon.png",
        PayType.WeChat => "/Resource/Images/weixin_icon.png",
        _ => "/Resource/Images/xingbi_star_icon.png"
    };

    public void Loaded()
    {
        if (Pay == PayType.WeChat)
        {
            QrCodeLoad();
        }
        else if (Pay == PayType.AliPay)
        {
            if (Order.aliClientPayType == 1)
            {
                //直接跳支付宝支付
                WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + Order?.myOrderNum);
            }
            else
            {
                QrCodeLoad();
            }
        }
        else
        {
            StartPayCoin();
        }

        // Started for every route, so the dialog closes once the server reports a result however
        // the order was paid.
        OrderResult();
    }

    public void Unloaded()
    {
        cancellationTokenSource.Cancel();
        cancellationTokenSource.Dispose();
    }

    public void Close() => VDialogPageView.Get(View)?.Close();

    private async void StartPayCoin()
    {
        // Waits 1.5 s before charging; a 2001 status closes the dialog with the server message,
        // and any other response is left for the OrderResult polling to report.
        await Task.Delay(1500);
        if (Order is not null)
        {
            var result = await VLogic.PayStarCoin(Order.myOrderNum);
            if (result?.status == 2001)
            {
                Close();
                VToastViewModel.Show(result.msg ?? "操作失败");
            }
        }
    }

    private async void QrCodeLoad()
    {
        // Shows the QR area first; if a request fails the loading indicator stays visible.
        IsQrCode = true;
        if (Pay == PayType.AliPay && Order.aliClientPayType == 2)
        {
            //嵌入页面支付
            var app = await VLogic.AlipayPrecreate(Order.myOrderNum);
            if (app?.IsSuccess != true)
            {
                VToastBox.ShowWarning(app?.msg ?? "操作失败");
                return;
            }

            string qrCode = app.As<string>("qrCode") ?? "";
            QRCodeGenerator qrCodeGenerator = new QRCodeGenerator();
            // The precreate response's qrCode text is encoded at error-correction level Q and
            // drawn at 20 pixels per module, then converted for WPF.
            QRCodeData data = qrCodeGenerator.CreateQrCode(qrCode, QRCodeGenerator.ECCLevel.Q);
            QRCode qrCode1 = new QRCode(data);
            Bitmap qrCodeImage = qrCode1.GetGraphic(20);
            QrCode = ConvertQRCodeBitmapToBitmapImage(qrCodeImage);
            QrCodeLoadingVisibility = Visibility.Collapsed;
        }
        else
        {
            // Doubled braces emit literal braces, so order A1 gives {"myOrderNum":"A1"}; this
            // exact string is both signed and posted, so the signature matches the body.
            string json = $"{{\"myOrderNum\":\"{Order.myOrderNum}\"}}";
            string sign = VRSA.RSASign(
                "YOUR_RSA_PRIVATE_KEY",
                json);
            // Copies the shared authorization headers so adding sign does not change the
            // dictionary other requests use.
            Dictionary<string, string> headers = new(V.AuthorizationHeader);
            headers.Add("sign", sign);
            var result = await Http.PostAsync<ApiResult<string[]>>(ApiUri.MoneyWechatPay, json, headers);
            if (result.IsSuccess)
            {
                QrCode = BytesToBitmapImage(result.As());
                QrCodeLoadingVisibility = Visibility.Collapsed;
            }
            else
            {
                VToastBox.ShowWarning(result.msg);
            }
        }
    }

    private async void OrderResult()
    {
        await Task.Delay(3000);
        while (!cancellationTokenSource.IsCancellationRequested)
        {
            var result = await VLogic.GetOrderResult(Order.myOrderNum);
            // No response or status 5002 means poll again after 2 s; any other status ends
            // polling, and payResult 1 reports success while anything else reports failure.
            if (result is null || result.status == 5002)
            {
                await Task.Delay(2000);
            }
            else
            {
                var rst = result.As();
                Close();
                VToastViewModel.Show(Owner ?? V.MainWindow, rst?.payResult == 1 ? "支付成功" : "支付失败");
                break;
            }
        }
    }

    private BitmapImage ConvertQRCodeBitmapToBitmapImage(System.Drawing.Bitmap bitmap)
    {
        using (MemoryStream memoryStream = new MemoryStream())
        {
            // 将Bitmap保存到内存流中
            bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            memoryStream.Position = 0;

            // 创建BitmapImage并设置流作为源
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = memoryStream;
            // OnLoad decodes the whole image at EndInit, so the stream can be disposed when the
            // using block ends; Freeze lets the image be used from other threads.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            bitmapImage.Freeze(); // 对于WPF，确保线程安全性
            return bitmapImage;
        }
    }

    private static BitmapImage? BytesToBitmapImage(string[] bytes)
    {
        try
        {
            byte b = 0;
            MemoryStream memoryStream = new MemoryStream();
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each entry is one byte in base 16, so "ff" becomes 255 and "0A" becomes 10; a
                // malformed entry throws and the method returns null, leaving QrCode empty.
                b = Convert.ToByte(bytes[i], 16);
                memoryStream.WriteByte(b);
            }

            memoryStream.Seek(0, SeekOrigin.Begin);
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = memoryStream;
            bitmapImage.EndInit();
            return bitmapImage;
        }
        catch (Exception e)
        {
            return null;
        }
    }
}
