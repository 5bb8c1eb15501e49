/*
 * The value is formatted to a string before matching, so int 1 and "1" both match. Any other
 * value, including null, gives an empty label, and converting back leaves the source unchanged.
 */
using System.Globalization;
using System.Windows.Data;

namespace ZalveLix.Converters;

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
