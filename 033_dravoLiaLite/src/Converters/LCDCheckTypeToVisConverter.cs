/*
 * Shows or hides a WPF element by comparing the bound LCDCheckType with a processor name given as
 * ConverterParameter. It returns Visible when the value is CPU and the parameter is "CPU", or when
 * the value is GPU and the parameter is "GPU"; any other pairing of those two values gives
 * Collapsed. ProvideValue returns the converter itself for inline XAML use, and ConvertBack always
 * returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using evreNia.Contracts.LCD;
namespace dravoLia.Lite.Converters
{
    /// <summary>
    /// LCD屏幕选择转隐藏
    /// </summary>
    [ValueConversion(typeof(LCDCheckType), typeof(Visibility))]
    public class LCDCheckTypeToVisConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed LCDCheckType; null or another type throws on this cast.
            LCDCheckType displayMode = (LCDCheckType)value;
            // The parameter must be non-null, and it is compared case-sensitively, so "Cpu" never
            // makes an element visible.
            string type = parameter.ToString();
            switch (displayMode)
            {
                case LCDCheckType.CPU:
                    if (type == "CPU")
                    {
                        return Visibility.Visible;
                    }
                    // For example, value CPU with parameter "GPU" lands here and collapses the
                    // element, which lets two panels bound to the same value swap visibility.
                    return Visibility.Collapsed;
                case LCDCheckType.GPU:
                    if (type == "GPU")
                    {
                        return Visibility.Visible;
                    }
                    return Visibility.Collapsed;
            }

            // An LCDCheckType other than CPU or GPU gets null here, not Collapsed or Visible.
            return null;
        }

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// ProvideValue
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
