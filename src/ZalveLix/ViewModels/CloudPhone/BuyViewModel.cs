/*
 * Drives the cloud-phone purchase area. On load it raises one tab flag, chosen by a static page
 * index that other view models set before navigating here. It also decides whether the
 * batch-purchase menu shows, and the To methods swap the hosted content control.
 */
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using Serilog;
using ZalveLix.Business;
using ZalveLix.Pages.CloudPhone;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class BuyViewModel : ViewModelBase
{
    /// <summary>
    /// 显示内容
    /// </summary>
    [ObservableProperty]
    private UserControl uCContent;

    /// <summary>
    /// 购买
    /// </summary>
    [ObservableProperty]
    private bool buy;

    /// <summary>
    /// 批量购买
    /// </summary>
    [ObservableProperty]
    private bool buyBatch;

    /// <summary>
    /// 续费
    /// </summary>
    [ObservableProperty]
    private bool renewal;

    /// <summary>
    /// 订单
    /// </summary>
    [ObservableProperty]
    private bool order;

    /// <summary>
    /// 批量购买菜单是否可见
    /// </summary>
    [ObservableProperty]
    private Visibility buyBatchVisibility = Visibility.Collapsed;

    /// <summary>
    /// Tab the caller asks for: 0 is purchase, 1 renewal and 6 batch purchase, and any other value
    /// such as 2 picks orders. Loaded reads it once and then resets it.
    /// </summary>
    public static int ToPage = 0;

    public static string FromPhoneType = null;      //Pro标准  从首页携带过来的手机类型
    public static string FromAndroidVersion = null; //安卓版本  从首页携带过来的安卓版本

    public async void Loaded()
    {
        await V.LoadMealIcon();
        if (ToPage == 0)
            Buy = true;            //购买页面
        else if (ToPage == 1)
            Renewal = true;        //续费页面
        else if (ToPage == 6)
            BuyBatch = true;       //批量购买
        else
            Order = true;          //订单页面

        // After the reset, a later open with no new request lands on purchase again.
        ToPage = 0;

        try
        {
            var batchResult = await VLogic.GetPhoneMealBatchSwitch();
            // Only a data value of exactly true shows the menu, and a null result or false
            // collapses it. An exception is logged below and leaves the current visibility
            // unchanged.
            BuyBatchVisibility = batchResult?.As<bool>("data") == true ? Visibility.Visible : Visibility.Collapsed;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "BuyViewModel.GetPhoneMealBatchSwitch");
        }
    }

    /// <summary>
    /// 跳到购买
    /// </summary>
    public void ToBuy()
    {
        // The static values carried from the home page are copied onto the new control, so they
        // must be set before this runs.
        UCContent = new BuyMP() { FromPhoneType = FromPhoneType, FromAndroidVersion = FromAndroidVersion };
        return;
    }

    /// <summary>
    /// 跳到批量购买
    /// </summary>
    public void ToBuyBatch()
    {
        UCContent = new BuyBatchView();
        return;
    }

    /// <summary>
    /// 跳到续费
    /// </summary>
    public void ToRenewal()
    {
        UCContent = new RenewalView();
        return;
    }

    /// <summary>
    /// 跳到订单
    /// </summary>
    public void ToOrder()
    {
        UCContent = new OrderRecord();
        return;
    }



}
