/*
 * Attached properties usable on any element from XAML. Tag and Url only store a value;
 * ResetPasswordPage2 reads Tag to find the Window that hosts it. WatermarkText hooks a TextBox's
 * TextChanged and paints the text as a gray background brush while the box is empty. Inlines
 * rebuilds a TextBlock's inline collection from a bound sequence, so formatted text can come from
 * a view model.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ZalveLix
{
    /// <summary>附加属性：第二个 Tag、url、水印文字和可绑定的 Inlines</summary>
    public static class UI
    {
        public static readonly DependencyProperty TagProperty =
            DependencyProperty.RegisterAttached("Tag", typeof(object), typeof(UI), new PropertyMetadata(null));

        /// <summary>
        /// Extension form: a null object gives null instead of throwing, unlike SetTag.
        /// </summary>
        public static object GetTag(this DependencyObject obj) => obj?.GetValue(TagProperty);

        public static void SetTag(DependencyObject obj, object value) => obj.SetValue(TagProperty, value);

        public static readonly DependencyProperty UrlProperty =
            DependencyProperty.RegisterAttached("Url", typeof(string), typeof(UI), new PropertyMetadata(null));

        public static string GetUrl(DependencyObject obj) => (string)obj?.GetValue(UrlProperty);

        public static void SetUrl(DependencyObject obj, string value) => obj.SetValue(UrlProperty, value);

        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.RegisterAttached("WatermarkText", typeof(string), typeof(UI), new PropertyMetadata(null, OnWatermarkTextChanged));

        public static string GetWatermarkText(DependencyObject obj) => (string)obj.GetValue(WatermarkTextProperty);

        public static void SetWatermarkText(DependencyObject obj, string value) => obj.SetValue(WatermarkTextProperty, value);

        private static void OnWatermarkTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBox textBox) return;
            // Removing before adding keeps a single handler when the watermark text is set several
            // times on the same box.
            textBox.TextChanged -= WatermarkTextBox_TextChanged;
            textBox.TextChanged += WatermarkTextBox_TextChanged;
            // Runs at once so the hint appears before the first edit.
            ShowWatermark(textBox);
        }

        private static void WatermarkTextBox_TextChanged(object sender, TextChangedEventArgs e) => ShowWatermark((TextBox)sender);

        private static void ShowWatermark(TextBox textBox)
        {
            var text = GetWatermarkText(textBox);
            if (string.IsNullOrEmpty(textBox.Text) && !string.IsNullOrEmpty(text))
            {
                // The brush draws a gray TextBlock, unstretched, left-aligned and 3 units in, so
                // the hint sits where typed text would start. It replaces any locally set
                // Background while the box is empty.
                textBox.Background = new VisualBrush(new TextBlock { Text = text, Foreground = Brushes.Gray, Margin = new Thickness(3, 0, 0, 0) })
                {
                    Stretch = Stretch.None,
                    AlignmentX = AlignmentX.Left,
                    AlignmentY = AlignmentY.Center
                };
            }
            else
            {
                // ClearValue, rather than assigning a brush, lets the style or template background
                // show again.
                textBox.ClearValue(Control.BackgroundProperty);
            }
        }

        public static readonly DependencyProperty InlinesProperty =
            DependencyProperty.RegisterAttached("Inlines", typeof(IEnumerable<Inline>), typeof(UI), new PropertyMetadata(null, OnInlinesChanged));

        public static IEnumerable<Inline> GetInlines(DependencyObject obj) => (IEnumerable<Inline>)obj.GetValue(InlinesProperty);

        public static void SetInlines(DependencyObject obj, IEnumerable<Inline> value) => obj.SetValue(InlinesProperty, value);

        private static void OnInlinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBlock textBlock) return;
            // Old inlines are cleared even when the new value is null, which leaves the TextBlock
            // empty.
            textBlock.Inlines.Clear();
            if (e.NewValue is IEnumerable<Inline> inlines)
            {
                foreach (var inline in inlines)
                {
                    (inline.Parent as TextBlock)?.Inlines.Remove(inline);
                    textBlock.Inlines.Add(inline);
                }
            }
        }
    }
}
