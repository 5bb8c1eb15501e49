/*
 * Binds the row's XAML to the given OrderModel by making it the DataContext.
 */
using System.Windows.Controls;
using ZalveLix.Models;

namespace ZalveLix.Controls;

/// <summary>订单记录中的云电脑续费/自定义订单行</summary>
public partial class ComputerOrderItem : UserControl
{
    public ComputerOrderItem(OrderModel order)
    {
        InitializeComponent();
        DataContext = order;
    }
}
