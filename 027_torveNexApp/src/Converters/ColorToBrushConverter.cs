/*
 * A WPF value converter that wraps a Color in a new SolidColorBrush for one-way bindings. As a
 * MarkupExtension that returns itself, XAML can use it inline without declaring a resource; a
 * value that is not a Color throws.
 */
using evreNia.NVAPI.CSharp;
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace torveNex.App.Converters
{
    public class ColorToBrushConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new SolidColorBrush((Color)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
