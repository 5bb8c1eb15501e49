/*
 * Keeps track of which payment method is chosen (WeChat scan, Alipay or star coins) and which
 * methods are offered, then starts payment for an order. Setting PaySupportType shows or hides
 * each method by substring match. If the chosen method becomes hidden, SelectFirst moves the
 * choice to the first visible method, checking WeChat, then Alipay, then star coins. Any selection
 * flag that turns true raises PayModeChange. PayChecked and ToResult both refuse star coins while
 * a coupon is chosen. ToResult then opens the QR page, the star-coin result page, or the browser
 * plus a result page.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Models;
using ZalveLix.Pages.Main;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.CloudPhone;

/// <summary>支付方式选择（微信扫码、支付宝、星币），PaymentMode 控件的 MVVM 版本</summary>
public partial class PaymentModeViewModel : ViewModelBase
{
    /// <summary>
    /// WeChat starts selected and visible, which matches the initial PaySupportType of "wxPay". The
    /// field initializer does not run OnPaySupportTypeChanged, so these defaults must agree by
    /// hand.
    /// </summary>
    [ObservableProperty] private bool isWeChat = true;
    [ObservableProperty] private bool isAliPay;
    [ObservableProperty] private bool isStarCoin;
    [ObservableProperty] private Visibility weChatVisibility = Visibility.Visible;
    [ObservableProperty] private Visibility aliPayVisibility = Visibility.Collapsed;
    [ObservableProperty] private Visibility starCoinVisibility = Visibility.Collapsed;
    [ObservableProperty] private int starCoins;
    /// <summary>
    /// The value is matched by substring, not parsed. For example, "wxPay,aliPay" shows WeChat and
    /// Alipay and hides star coins.
    /// </summary>
    [ObservableProperty] private string paySupportType = "wxPay";

    /// <summary>支付方式改变</summary>
    public Action PayModeChange { get; set; }

    /// <summary>已选优惠券（星币支付不能使用优惠券）</summary>
    public bool IsCoupon { get; set; }

    /// <summary>
    /// This is async void, so callers cannot await it. Any failure of the count request leaves
    /// StarCoins at 0 instead of throwing.
    /// </summary>
    public async void Loaded()
    {
        try
        {
            StarCoins = await VLogic.StarcoinCount2();
        }
        catch (Exception)
        {
            StarCoins = 0;
        }
    }

    partial void OnPaySupportTypeChanged(string value)
    {
        // A null value is treated as WeChat only.
        value ??= "wxPay";
        WeChatVisibility = value.Contains("wxPay") ? Visibility.Visible : Visibility.Collapsed;
        AliPayVisibility = value.Contains("aliPay") ? Visibility.Visible : Visibility.Collapsed;
        StarCoinVisibility = value.Contains("starPay") ? Visibility.Visible : Visibility.Collapsed;
        // The choice is reset only when the current choice is now hidden. Example: IsStarCoin is
        // true and the value becomes "wxPay". Star coins are hidden, so SelectFirst picks WeChat.
        if ((IsWeChat && WeChatVisibility != Visibility.Visible)
            || (IsAliPay && AliPayVisibility != Visibility.Visible)
            || (IsStarCoin && StarCoinVisibility != Visibility.Visible))
        {
            SelectFirst();
        }
    }

    /// <summary>
    /// Only a change to true raises PayModeChange, so a flag being cleared does not notify. When
    /// SelectFirst swaps the choice, one notification comes from the flag it sets.
    /// </summary>
    partial void OnIsWeChatChanged(bool value)
    {
        if (value) PayModeChange?.Invoke();
    }

    partial void OnIsAliPayChanged(bool value)
    {
        if (value) PayModeChange?.Invoke();
    }

    partial void OnIsStarCoinChanged(bool value)
    {
        if (value) PayModeChange?.Invoke();
    }

    /// <summary>检查当前选择：选了优惠券时不能用星币，改为其它可用方式</summary>
    public void PayChecked()
    {
        // If neither WeChat nor Alipay is visible, star coins are cleared and no method is left
        // selected.
        if (IsStarCoin && IsCoupon)
        {
            IsStarCoin = false;
            if (WeChatVisibility == Visibility.Visible) IsWeChat = true;
            else if (AliPayVisibility == Visibility.Visible) IsAliPay = true;
        }
    }

    private void SelectFirst()
    {
        // All flags are cleared first so at most one stays true. If nothing is visible, all three
        // stay false.
        IsWeChat = IsAliPay = IsStarCoin = false;
        if (WeChatVisibility == Visibility.Visible) IsWeChat = true;
        else if (AliPayVisibility == Visibility.Visible) IsAliPay = true;
        else if (StarCoinVisibility == Visibility.Visible) IsStarCoin = true;
    }

    /// <summary>
    /// 按所选方式支付订单：微信 → 扫码页；星币 → 支付结果页（扣星币）；支付宝 → 浏览器支付 + 支付结果页
    /// </summary>
    public void ToResult(OrderModel order, int buyType, List<Run> navList1, List<Run> navList2)
    {
        // The flags are tested in the order WeChat, star coins, Alipay. If none is set, nothing
        // happens.
        if (IsWeChat)
        {
            UINav.Navigate(new PaymentQRCode(order) { NavList = navList2, BuyType = buyType, PayType = PayType.WeChat }, navList1);
        }
        else if (IsStarCoin)
        {
            // The coupon check is repeated here because ToResult can be called without PayChecked
            // having run first.
            if (IsCoupon)
            {
                VToastBox.ShowWarning("星币支付不支持使用优惠券");
                return;
            }
            UINav.Navigate(new PayResult() { IsPayStarCoin = true, BuyType = buyType, Order = order }, navList2);
        }
        else if (IsAliPay)
        {
            // The Alipay page opens in the external browser with the order number in the query
            // string. The result page then lets the user confirm the outcome.
            WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + order.myOrderNum);
            UINav.Navigate(new PayResult() { BuyType = buyType, Order = order, IsPayZhifubao = true }, navList2);
        }
    }
}
