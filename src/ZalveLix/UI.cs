using System.Windows;

namespace ZalveLix
{
    /// <summary>附加属性: Tag、Url、WatermarkText</summary>
    public static class UI
    {
        public static readonly DependencyProperty TagProperty =
            DependencyProperty.RegisterAttached("Tag", typeof(object), typeof(UI), new PropertyMetadata(null));

        public static readonly DependencyProperty UrlProperty =
            DependencyProperty.RegisterAttached("Url", typeof(string), typeof(UI), new PropertyMetadata(null));

        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.RegisterAttached("WatermarkText", typeof(string), typeof(UI), new PropertyMetadata(null));

        public static object GetTag(DependencyObject obj) => obj.GetValue(TagProperty);
        public static void SetTag(DependencyObject obj, object value) => obj.SetValue(TagProperty, value);

        public static string GetUrl(DependencyObject obj) => (string)obj.GetValue(UrlProperty);
        public static void SetUrl(DependencyObject obj, string value) => obj.SetValue(UrlProperty, value);

        public static string GetWatermarkText(DependencyObject obj) => (string)obj.GetValue(WatermarkTextProperty);
        public static void SetWatermarkText(DependencyObject obj, string value) => obj.SetValue(WatermarkTextProperty, value);
    }
}
