/*
 * Shows one order row by giving the given OrderModel to its XAML as DataContext.
 */
using System.Windows.Controls;
using ZalveLix.Models;

namespace ZalveLix.Controls;

/// <summary>订单记录中的新购云电脑订单行</summary>
public partial class ComputerAddOrderItem : UserControl
{
    public ComputerAddOrderItem(OrderModel order)
    {
        InitializeComponent();
        DataContext = order;
    }
}
