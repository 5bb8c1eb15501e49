/*
 * Ties a Popup to two scroll viewers, wiring both handlers in the constructor. Any vertical scroll
 * of the outer viewer closes the popup if it is open. Wheel input over the inner viewer scrolls
 * that viewer directly.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ZalveLix
{
    /// <summary>让下拉 Popup 跟随其所有者：外层页面滚动时关闭，滚轮滚动其自身列表</summary>
    public class PopupX
    {
        private readonly Popup popup;
        private readonly ScrollViewer inner;

        public PopupX(Popup popup, ScrollViewer outer, ScrollViewer inner)
        {
            this.popup = popup;
            this.inner = inner;
            if (outer != null)
                outer.ScrollChanged += (s, e) =>
                {
                    // Events with zero VerticalChange, such as horizontal scrolling, leave the
                    // popup open.
                    if (popup.IsOpen && e.VerticalChange != 0)
                        popup.IsOpen = false;
                };
            if (inner != null)
                inner.PreviewMouseWheel += Inner_PreviewMouseWheel;
        }

        private void Inner_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A standard wheel notch has Delta 120, so each notch moves the list by 40 units.
            // Marking the preview event handled keeps the outer viewer from scrolling as well.
            inner.ScrollToVerticalOffset(inner.VerticalOffset - e.Delta / 3.0);
            e.Handled = true;
        }
    }
}
