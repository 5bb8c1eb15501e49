/*
 * Shows a device replacement order and takes payment for it. Loaded turns the model's supported
 * pay types into visibility flags, preselects one method, and fetches the star coin balance when
 * star coins are offered. Buy places the order with the init-only meal and card values, opens the
 * pay dialog with the chosen method, and then queries the order result. It closes and runs
 * SuccessCallback only when payResult is 1. The creator must set the init-only properties before
 * Loaded or Buy run.
 */
using System;
using System.Windows;
using ZalveLix.Business;
using ZalveLix.Foundation.Enums;
using ZalveLix.Models;
using ZalveLix.ViewModels.Main;
using ZalveLix.Views;
using ZalveLix.Views.Main;

namespace ZalveLix.ViewModels.CloudPhone
{
    /// <summary>
    /// 设备更换订单页视图模型
    /// </summary>
    public class DeviceChangeOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// All three pay methods start hidden until Loaded reads the model's supported types.
        /// </summary>
        private Visibility weChatVisibility = Visibility.Collapsed;
        private Visibility aliChatVisibility = Visibility.Collapsed;
        private Visibility starCoinVisibility = Visibility.Collapsed;
        private bool isWeChatPay;
        private bool isAliPay;
        private bool isStarCoin;
        private int starCoins;
        /// <summary>
        /// 订单数据
        /// </summary>
        public DeviceChangeOrderModel Model { get; init; }
        /// <summary>
        /// MealId, MealType, UserCardIdCount and UserCardIds are passed unchanged to the order
        /// request in Buy.
        /// </summary>
        public int MealId { get; init; }
        public string MealType { get; init; } = "";
        public int UserCardIdCount { get; init; }
        public string UserCardIds { get; init; } = "";

        /// <summary>
        /// 支付成功回调
        /// </summary>
        public Action SuccessCallback { get; init; }
        /// <summary>
        /// 更换原因
        /// </summary>
        public int ReasonForReplacement { get; init; }

        /// <summary>
        /// 微信支付可见性
        /// </summary>
        public Visibility WeChatVisibility
        {
            get => weChatVisibility;
            set => SetProperty(ref weChatVisibility, value);
        }
        /// <summary>
        /// 支付宝可见性
        /// </summary>
        public Visibility AliChatVisibility
        {
            get => aliChatVisibility;
            set => SetProperty(ref aliChatVisibility, value);
        }
        /// <summary>
        /// 星币支付可见性
        /// </summary>
        public Visibility StarCoinVisibility
        {
            get => starCoinVisibility;
            set => SetProperty(ref starCoinVisibility, value);
        }
        /// <summary>
        /// 微信支付是否选中
        /// </summary>
        public bool IsWeChatPay
        {
            get => isWeChatPay;
            set => SetProperty(ref isWeChatPay, value);
        }
        /// <summary>
        /// 支付宝支付是否选中
        /// </summary>
        public bool IsAliPay
        {
            get => isAliPay;
            set => SetProperty(ref isAliPay, value);
        }
        /// <summary>
        /// 星币支付是否选中
        /// </summary>
        public bool IsStarCoin
        {
            get => isStarCoin;
            set => SetProperty(ref isStarCoin, value);
        }
        /// <summary>
        /// 星币数量
        /// </summary>
        public int StarCoins
        {
            get => starCoins;
            set => SetProperty(ref starCoins, value);
        }

        #region Comand

        /// <summary>
        /// 页面初始化
        /// </summary>
        public async void Loaded()
        {
            // Without a model nothing is shown or selected, so Buy's pay type check falls through
            // to star coin.
            if (Model == null)
            {
                return;
            }
            // Each flag comes from a Contains check on paySupportType; a value holding wxPay and
            // starPay shows WeChat and star coin and hides Alipay.
            WeChatVisibility = Model.paySupportType.Contains("wxPay") ? Visibility.Visible : Visibility.Collapsed;
            AliChatVisibility = Model.paySupportType.Contains("aliPay") ? Visibility.Visible : Visibility.Collapsed;
            StarCoinVisibility = Model.paySupportType.Contains("starPay") ? Visibility.Visible : Visibility.Collapsed;

            // Preselects the first offered method in the order WeChat, Alipay, star coin; when
            // neither WeChat nor Alipay is offered, star coin is selected.
            if (WeChatVisibility == Visibility.Visible)
            {
                IsWeChatPay = true;
            }
            else if (AliChatVisibility == Visibility.Visible)
            {
                IsAliPay = true;
            }
            else
            {
                IsStarCoin = true;
            }

            if (StarCoinVisibility == Visibility.Visible)
            {
                // If the balance lookup fails, the page shows 0 coins and the exception does not
                // escape this async void method.
                try
                {
                    var result = await VLogic.StarcoinCount2();
                    StarCoins = result;
                }
                catch (Exception)
                {
                    StarCoins = 0;
                }
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }

        /// <summary>
        /// 购买
        /// </summary>
        public async void Buy()
        {
            // Apart from the meal, card and replacement-reason values taken from this view model,
            // the arguments are fixed literals, including the constant 80.
            var result = await VLogic.CloudPhoneOrder(MealId,
                                                      80,
                                                      MealType,
                                                      UserCardIdCount,
                                                      "",
                                                      0,
                                                      0,
                                                      0L,
                                                      UserCardIds,
                                                      null,
                                                      null,
                                                      (int?)null,
                                                      ReasonForReplacement);
            // Null, failed and data-less responses each stop here with a toast, using the server
            // message when there is one.
            if (result == null)
            {
                VToastViewModel.Show("操作失败", null, null, 14, 2000);
                return;
            }
            if (!result.IsSuccess)
            {
                VToastViewModel.Show(result.msg ?? "操作失败", null, null, 14, 2000);
                return;
            }
            var orderModel = result.As<OrderModel>("data");
            if (orderModel == null)
            {
                VToastViewModel.Show("操作失败", null, null, 14, 2000);
                return;
            }
            // The pay method follows the selected flag, checked as WeChat, then Alipay, and
            // otherwise star coin; this view's window is the dialog's owner.
            VDialogPageView.ShowDialog(new OrderPayView(new OrderPayViewModel()
            {
                Order = orderModel,
                Pay = IsWeChatPay ? PayType.WeChatPay : IsAliPay ? PayType.AliPay : PayType.StarCoin,
                Owner = Views.VDialogPageView.Get(View)
            }));
            // Once the pay dialog call returns, the order result is queried by order number. Any
            // payResult other than 1 leaves this page open with no callback.
            var payResult = await VLogic.GetOrderResult(orderModel.myOrderNum);
            var data = payResult?.As();
            if (data?.payResult == 1)
            {
                Close();
                SuccessCallback?.Invoke();
            }

        }
        #endregion
    }
}
