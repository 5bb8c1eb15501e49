/*
 * Shows elements above the main window in adorner layers, tracking each one by a string key in one
 * of two dictionaries. Window layers cover the whole window content and keep the element at its
 * own left-top position. Content layers cover only the main frame and center the element over a
 * black fill. Adding under a key first removes that key's entry from the same dictionary, so a key
 * holds at most one adorner per dictionary. VMaskLayer.Close removes the key from both.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ZalveLix
{
    /// <summary>按 key 加在主窗口或其内容 Frame 上的层（弹窗、浮动控件）；Page 放在 Frame 中显示</summary>
    public static class VAdornerLayer
    {
        /// <summary>
        /// Each value is the adorner itself, so removal can find its layer again through
        /// AdornedElement.
        /// </summary>
        private static readonly Dictionary<string, HostAdorner> windowLayers = new();
        private static readonly Dictionary<string, HostAdorner> contentLayers = new();

        public static bool MainWindowContainsLayer(string key) => windowLayers.ContainsKey(key);

        public static bool MainContentContainsLayer(string key) => contentLayers.ContainsKey(key);

        /// <summary>把元素按其自身位置加在整个主窗口上（浮动控件）</summary>
        public static void AddMainWindowLayer(string key, FrameworkElement element)
        {
            // Does nothing when there is no main window or its content is not a UIElement.
            if (V.MainWindow?.Content is not UIElement content) return;
            RemoveMainWindowLayer(key);
            // Left-top alignment lets the element's Margin decide where it sits inside the
            // full-size host grid.
            element.HorizontalAlignment = HorizontalAlignment.Left;
            element.VerticalAlignment = VerticalAlignment.Top;
            Add(windowLayers, key, content, element, null);
        }

        public static void RemoveMainWindowLayer(string key) => Remove(windowLayers, key);

        /// <summary>把元素居中加在主内容上，底下是给定透明度的暗色遮罩</summary>
        public static void AddMainContentBlankAdorner(string key, FrameworkElement element, double opacity)
        {
            if (V.MainFrame is not UIElement frame) return;
            RemoveMainContentLayer(key);
            element.HorizontalAlignment = HorizontalAlignment.Center;
            element.VerticalAlignment = VerticalAlignment.Center;
            // The opacity becomes the alpha of a black ScRGB color; for example, 0.5 gives
            // half-transparent black.
            Add(contentLayers, key, frame, element, new SolidColorBrush(Color.FromScRgb((float)opacity, 0, 0, 0)));
        }

        public static void RemoveMainContentLayer(string key) => Remove(contentLayers, key);

        private static void Add(Dictionary<string, HostAdorner> layers, string key, UIElement adorned, FrameworkElement element, Brush background)
        {
            var layer = AdornerLayer.GetAdornerLayer(adorned);
            // Without an adorner layer above the element, nothing is added and the key stays
            // unregistered.
            if (layer == null) return;
            var adorner = new HostAdorner(adorned, element, background);
            layer.Add(adorner);
            // The key is recorded only after the adorner is in the layer, so the Contains checks
            // report only shown layers.
            layers[key] = adorner;
        }

        private static void Remove(Dictionary<string, HostAdorner> layers, string key)
        {
            // Unknown keys are ignored, so a second removal has no effect.
            if (!layers.Remove(key, out var adorner)) return;
            // The layer is looked up again from the adorned element. If none is found, the
            // dictionary entry is still gone.
            AdornerLayer.GetAdornerLayer(adorner.AdornedElement)?.Remove(adorner);
        }

        private class HostAdorner : Adorner
        {
            private readonly System.Windows.Controls.Grid host = new();

            public HostAdorner(UIElement adorned, FrameworkElement element, Brush background) : base(adorned)
            {
                // Without a background the grid is transparent, and its empty areas do not take
                // mouse input. With the dark fill, clicks on the covered content are blocked.
                if (background != null)
                    host.Background = background;
                // A Page can have only a Window or a Frame as its parent, so it is wrapped in a
                // Frame without navigation UI. The Frame copies the Page's alignment.
                host.Children.Add(element is System.Windows.Controls.Page
                    ? new System.Windows.Controls.Frame { Content = element, NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden, HorizontalAlignment = element.HorizontalAlignment, VerticalAlignment = element.VerticalAlignment }
                    : element);
                // Adding the grid as a visual child, together with the two overrides below, makes
                // it render and receive input.
                AddVisualChild(host);
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index) => host;

            protected override Size MeasureOverride(Size constraint)
            {
                // The host is measured and sized to the adorned element's rendered size, whatever
                // the constraint, so it covers exactly that element.
                host.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                host.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }

    /// <summary>关闭加在主窗口或其内容上的按 key 遮罩层</summary>
    public static class VMaskLayer
    {
        public static void Close(string key)
        {
            VAdornerLayer.RemoveMainContentLayer(key);
            VAdornerLayer.RemoveMainWindowLayer(key);
        }
    }
}
