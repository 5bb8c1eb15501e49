using System.Windows;
using System.Windows.Controls;

namespace ZalveLix.Foundation
{
    /// <summary>立即显示控件的提示文字</summary>
    public static class ToolTipExtension
    {
        public static void ShowToolTip(this FrameworkElement element, string text)
        {
            if (element.ToolTip is not ToolTip tip)
            {
                element.ToolTip = tip = new ToolTip { PlacementTarget = element };
            }
            tip.Content = text;
            tip.IsOpen = true;
        }
    }
}
