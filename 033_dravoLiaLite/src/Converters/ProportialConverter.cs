/*
 * Scales the first input by the ratio of the second to the third. For example 200 * (30 / 60) =
 * 100, which gives a length in proportion to a value within a range.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace dravoLia.Lite.Converters
{
    class ProportialConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // All three inputs must be boxed doubles. Anything else, such as
            // DependencyProperty.UnsetValue before bindings resolve, gives 0. A zero third value
            // gives infinity or NaN, not an exception.
            if (values[0] is double && values[1] is double && values[2] is double)
            {
                return (Double)values[0] * ((Double)values[1] / (Double)values[2]);
            }
            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
