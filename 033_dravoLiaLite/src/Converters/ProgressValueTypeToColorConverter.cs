/*
 * Maps a ProgressValueType value to a fixed solid brush for a gauge's foreground, one colour each
 * for Normal, Load and Heat. As a markup extension it returns itself, so XAML can use it inline
 * without declaring a resource.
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
    public class ProgressValueTypeToColorConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider) => this;

        /// <summary>
        /// The bound value is unboxed straight to ProgressValueType, so null or a value of another
        /// type throws instead of reaching the default case. A new brush is built on every call.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((ProgressValueType)value)
            {
                case ProgressValueType.Normal: return new SolidColorBrush(Color.FromRgb(0, 250, 173));
                case ProgressValueType.Load: return new SolidColorBrush(Color.FromRgb(245, 209, 36));
                case ProgressValueType.Heat: return new SolidColorBrush(Color.FromRgb(250, 65, 77));
                default:
                    // An enum value outside the three named cases gives null, which leaves the
                    // target without a brush.
                    return null;
            }
        }

        /// <summary>
        /// Takes the same enum input and returns the same brushes as Convert.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((ProgressValueType)value)
            {
                case ProgressValueType.Normal: return new SolidColorBrush(Color.FromRgb(0, 250, 173));
                case ProgressValueType.Load: return new SolidColorBrush(Color.FromRgb(245, 209, 36));
                case ProgressValueType.Heat: return new SolidColorBrush(Color.FromRgb(250, 65, 77));
                default:
                    return null;
            }
        }
    }
}
