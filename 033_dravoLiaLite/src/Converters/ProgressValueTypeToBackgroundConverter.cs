/*
 * Pairs with ProgressValueTypeToColorConverter, giving each of the same three ProgressValueType
 * values its own fixed background brush. It is also usable inline in XAML because ProvideValue
 * returns the converter itself.
 */
using dravoLia.Lite.BindingModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace dravoLia.Lite.Converters
{
    public class ProgressValueTypeToBackgroundConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider) => this;

        /// <summary>
        /// The value is unboxed directly to ProgressValueType, so null or another type throws. Each
        /// call allocates a fresh brush rather than sharing one.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((ProgressValueType)value)
            {
                case ProgressValueType.Normal: return new SolidColorBrush(Color.FromRgb(18, 53, 49));
                case ProgressValueType.Load: return new SolidColorBrush(Color.FromRgb(53, 50, 18));
                case ProgressValueType.Heat: return new SolidColorBrush(Color.FromRgb(69, 30, 38));
                default:
                    // Numeric enum values outside Normal, Load and Heat fall through to null, so
                    // no background is set.
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((ProgressValueType)value)
            {
                case ProgressValueType.Normal: return new SolidColorBrush(Color.FromRgb(18, 53, 49));
                case ProgressValueType.Load: return new SolidColorBrush(Color.FromRgb(53, 50, 18));
                case ProgressValueType.Heat: return new SolidColorBrush(Color.FromRgb(69, 30, 38));
                default:
                    return null;
            }
        }
    }
}
