/*
 * Turns any bound value into a bool that is true when its string form is null or empty. A null
 * value converts to an empty string and so gives true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace dravoLia.Lite.Converters
{
    /// <summary>
    /// 判断是否字符串是否为空
    /// </summary>
    public class StringIsEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.IsNullOrEmpty(System.Convert.ToString(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion works one way only, and this always returns null.
            return null;
        }
    }
}
