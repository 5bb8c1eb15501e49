/*
 * Convert bool binding values into Visibility and back: one converter shows on true and the other
 * hides on true. Each offers a shared Instance, so it can be used without declaring a resource.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZalveLix.Converters
{
    /// <summary>true 显示，false 隐藏</summary>
    public class Boolean2VisibleConverter : IValueConverter
    {
        public static Boolean2VisibleConverter Instance { get; } = new();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true shows; false, null or any other value collapses.
            return value is true ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility.Visible;
        }
    }

    /// <summary>true 隐藏，false 显示</summary>
    public class InvertBoolToCollapsedConverter : IValueConverter
    {
        public static InvertBoolToCollapsedConverter Instance { get; } = new();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only true collapses, so null or a non-bool value stays visible.
            return value is true ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both Hidden and Collapsed convert back to true.
            return value is not Visibility.Visible;
        }
    }
}
