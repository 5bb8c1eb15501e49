/*
 * Shows text in an element's tooltip from any thread by queuing the work on the element's
 * dispatcher. The ToolTip is created once and reused afterwards.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalveLix.Foundation
{
    /// <summary>在控件的界面线程上显示提示文字（可从其他线程调用）</summary>
    public static class ToolTipExtension
    {
        public static void ShowToolTip(this FrameworkElement element, string text) => element.Dispatcher.InvokeAsync(() =>
        {
            if (element.ToolTip is not ToolTip tip)
            {
                element.ToolTip = tip = new ToolTip { PlacementTarget = element };
            }
            tip.Content = text;
            tip.IsOpen = true;
        });
    }
}
