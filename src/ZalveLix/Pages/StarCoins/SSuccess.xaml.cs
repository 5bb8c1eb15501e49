/*
 * Success page after redeeming an activation code. One constructor shows a plan description and
 * the other a star coin amount; the continue button returns to the activation code page.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ZalveLix.Common;

namespace ZalveLix.Pages.StarCoins;

/// <summary>激活码兑换成功页（云手机套餐或星币）</summary>
public partial class SSuccess : UserControl
{
    /// <param name="codeType">1 云手机套餐</param>
    /// <param name="text">兑换到的套餐说明</param>
    public SSuccess(int? codeType, string text)
    {
        InitializeComponent();
        // Only codeType 1 adds the "您已成功兑换" prefix; any other value, including null, shows text as
        // given.
        txtContent.Text = codeType == 1 ? $"您已成功兑换{text}" : text;
    }

    /// <param name="value">兑换到的星币数</param>
    public SSuccess(int value)
    {
        InitializeComponent();
        txtContent.Text = $"您已成功兑换{value}星币";
    }

    private void btnContinue_Click(object sender, RoutedEventArgs e)
    {
        UINav.Navigate(new ActiveCode(), new List<Run> { UINav.RunText("激活码") });
    }
}
