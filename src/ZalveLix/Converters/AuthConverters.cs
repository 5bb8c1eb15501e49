using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZalveLix.Converters;

/// <summary>true → Visible，其它 → Collapsed</summary>
public class Boolean2VisibleConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is true ? Visibility.Visible : Visibility.Collapsed;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => value is Visibility.Visible;
}

/// <summary>授权类型编号 → 文字（1授权 2被授权）</summary>
public class NumberAuthTypeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => $"{value}" switch
        {
            "1" => "授权",
            "2" => "被授权",
            _ => ""
        };

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => Binding.DoNothing;
}

/// <summary>true → Collapsed，false → Visible</summary>
public class InvertBoolToCollapsedConverter : IValueConverter
{
    public static InvertBoolToCollapsedConverter Instance { get; } = new();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is true ? Visibility.Collapsed : Visibility.Visible;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => value is Visibility.Collapsed;
}
