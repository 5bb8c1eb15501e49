/*
 * A page that redeems an activation code, either for a new cloud phone or as a renewal of an
 * existing phone. The two-argument constructor supplies the code and its model, and Page_Loaded
 * needs that model to build the package labels and fill the phone combo box. The radio buttons set
 * buyType, and the combo box sets PhoneId. The exchange button confirms with the user, passes
 * those values to VLogic.ActivationCodeExchange, and on a qualifying result navigates to SSuccess.
 * Otherwise it shows the response message.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Controls;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.StarCoins;

/// <summary>
/// ActivationCodeUse.xaml 的交互逻辑
/// </summary>
public partial class ActivationCodeUse
{
    /// <summary>
    /// Stays 0 until xPhoneList raises Selected. It is sent to the server only when buyType is 2;
    /// the other branch sends null.
    /// </summary>
    private long PhoneId = 0;
    private ActivationCodeModel<CloudPhoneModel> model;
    private string code = "";
    /// <summary>
    /// 1 while rdoBuy is checked and 2 for the other option. RadioButton_Checked keeps it in sync,
    /// and btnExchange_Click uses it to pick the branch and sends it unchanged.
    /// </summary>
    private int buyType = 1;
    public ActivationCodeUse()
    {
        InitializeComponent();
    }

    public ActivationCodeUse(string code, ActivationCodeModel<CloudPhoneModel> model) : this()
    {
        this.code = code;
        this.model = model;
    }

    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        // Turns the model's time unit into a Chinese suffix, and any unknown unit gives an empty
        // suffix. For example, codeValue 30 with timeUnit "day" puts "30天" in front of
        // mealTypeName.
        var timeUnit = model.timeUnit switch
        {
            "day" => "天",
            "hour" => "小时",
            "minute" => "分钟",
            "second" => "秒",
            _ => "",
        };
        lbDetailmeal.Content = $"{model.codeValue}{timeUnit}{model.mealTypeName}云手机套餐";
        lbexchange.Content = $"兑换{model.codeValue}{timeUnit}{model.mealTypeName}云手机套餐";
        if (model.phoneList != null)
        {
            xPhoneList.Phones = model.phoneList.AddRange();
            // Preselects the first phone so the renewal list is not empty on screen.
            xPhoneList.SelectedIndex = 0;
        }
    }
    private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
    }

    private void RadioButton_Checked(object sender, RoutedEventArgs e)
    {
        // Ignores Checked events raised while the XAML is still initialising, before IsLoaded is
        // true. A direct call with null event args still gets through.
        if (IsLoaded || e == null)
        {
            btnExchange.IsEnabled = true;
            var tag = ((RadioButton)sender).Tag.ToString();
            // IsChecked is a nullable bool; the ! only silences the compiler, and .Value throws if
            // the state is null.
            if (rdoBuy.IsChecked!.Value)
            {
                buyType = 1;
                xPhoneList.IsEnabled = false;
                // Hidden, unlike Collapsed, keeps the panel's layout space, so the page does not
                // shift when switching options.
                spRenewPhone.Visibility = Visibility.Hidden;
            }
            else
            {
                buyType = 2;
                xPhoneList.IsEnabled = true;
                spRenewPhone.Visibility = Visibility.Visible;
            }
        }
    }

    private void xPhoneList_Selected(object sender, VComboBoxSelectedArgs e)
    {
        // Assumes the combo box items are CloudPhoneModel instances; any other item type makes
        // this cast throw.
        var phoneModel = (CloudPhoneModel)e.Value;
        PhoneId = phoneModel.id;
    }

    private async void btnExchange_Click(object sender, RoutedEventArgs e)
    {
        // The two branches differ only in the prompt text and in sending PhoneId or null.
        if (buyType == 2)//续费
        {
            if (VDialogBox.Show("您确定要续费该云手机吗？\r\n兑换成功，无法撤销", "系统消息", MessageBoxButton.OKCancel))
            {
                VLoding2.Loading(true, "正在兑换...");
                var res = await VLogic.ActivationCodeExchange(code, PhoneId, buyType);
                var result = res.As();
                VLoding2.Loading(false, "正在兑换...");
                if (result != null)
                {
                    // Navigates only when codeType is 1 and resultData is present; any other
                    // non-null result leaves the page as it is.
                    if (result.codeType == 1 && result.resultData != null)
                    {
                        var timeUnit = model.timeUnit switch
                        {
                            "day" => "天",
                            "hour" => "小时",
                            "minute" => "分钟",
                            "second" => "秒",
                            _ => "",
                        };
                        var mealDetail = $"{model.codeValue}{timeUnit}{model.mealTypeName}云手机套餐";
                        // The breadcrumb's first run links back to an ActiveCode page, and the
                        // second is a plain label.
                        UINav.Navigate(new SSuccess(result.codeType, mealDetail), new List<System.Windows.Documents.Run>() { UINav.RunText("激活码", new ActiveCode()), UINav.RunText("兑换结果") });
                    }
                }
                else
                {
                    // Reached when As() yields no result; the raw response's msg is shown instead.
                    VToastBox.ShowWarning(res.msg);
                }
            }
        }
        else//新生成
        {
            if (VDialogBox.Show("您确定要新生成云手机吗？\r\n兑换成功，无法撤销", "系统消息", MessageBoxButton.OKCancel))
            {
                VLoding2.Loading(true, "正在兑换...");
                // A new phone has no existing id, so null is sent in place of PhoneId.
                var res = await VLogic.ActivationCodeExchange(code, null, buyType);
                var result = res.As();
                VLoding2.Loading(false, "正在兑换...");
                if (result != null)
                {
                    if (result.codeType == 1 && result.resultData != null)
                    {
                        var timeUnit = model.timeUnit switch
                        {
                            "day" => "天",
                            "hour" => "小时",
                            "minute" => "分钟",
                            "second" => "秒",
                            _ => "",
                        };
                        var mealDetail = $"{model.codeValue}{timeUnit}{model.mealTypeName}云手机套餐";
                        UINav.Navigate(new SSuccess(result.codeType, mealDetail), new List<System.Windows.Documents.Run>() { UINav.RunText("激活码", new ActiveCode()), UINav.RunText("兑换结果") });
                    }
                }
                else
                {
                    VToastBox.ShowWarning(res.msg);
                }
            }
        }
    }

    /// <summary>
    /// Only re-enables the exchange button; it does not navigate anywhere.
    /// </summary>
    private void btnBack_Click(object sender, RoutedEventArgs e)
    {
        btnExchange.IsEnabled = true;
    }
}
