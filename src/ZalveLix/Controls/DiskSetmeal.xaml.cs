/*
 * A plan card whose capacity, unit, price, star amount, duration and selected state are dependency
 * properties, so bindings see each change. The constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalveLix.Controls;

/// <summary>云盘扩容套餐卡片（容量、价格、星币、时长，选中状态）</summary>
public partial class DiskSetmeal : UserControl
{
    public static readonly DependencyProperty DiskSizeProperty = DependencyProperty.Register(nameof(DiskSize), typeof(string), typeof(DiskSetmeal));
    public static readonly DependencyProperty DiskCompanyProperty = DependencyProperty.Register(nameof(DiskCompany), typeof(string), typeof(DiskSetmeal));
    public static readonly DependencyProperty DiskTotalPriceProperty = DependencyProperty.Register(nameof(DiskTotalPrice), typeof(string), typeof(DiskSetmeal));
    /// <summary>
    /// DiskTotalStar is typed object, so it accepts a number or text without conversion. The string
    /// properties start as null.
    /// </summary>
    public static readonly DependencyProperty DiskTotalStarProperty = DependencyProperty.Register(nameof(DiskTotalStar), typeof(object), typeof(DiskSetmeal));
    public static readonly DependencyProperty DiskTimeTypeProperty = DependencyProperty.Register(nameof(DiskTimeType), typeof(string), typeof(DiskSetmeal));
    /// <summary>
    /// Registered without metadata, so IsDiskCheck starts false and no card is selected until it is
    /// set.
    /// </summary>
    public static readonly DependencyProperty IsDiskCheckProperty = DependencyProperty.Register(nameof(IsDiskCheck), typeof(bool), typeof(DiskSetmeal));

    public DiskSetmeal()
    {
        InitializeComponent();
    }

    public string DiskSize { get => (string)GetValue(DiskSizeProperty); set => SetValue(DiskSizeProperty, value); }
    public string DiskCompany { get => (string)GetValue(DiskCompanyProperty); set => SetValue(DiskCompanyProperty, value); }
    public string DiskTotalPrice { get => (string)GetValue(DiskTotalPriceProperty); set => SetValue(DiskTotalPriceProperty, value); }
    public object DiskTotalStar { get => GetValue(DiskTotalStarProperty); set => SetValue(DiskTotalStarProperty, value); }
    public string DiskTimeType { get => (string)GetValue(DiskTimeTypeProperty); set => SetValue(DiskTimeTypeProperty, value); }
    public bool IsDiskCheck { get => (bool)GetValue(IsDiskCheckProperty); set => SetValue(IsDiskCheckProperty, value); }
}
