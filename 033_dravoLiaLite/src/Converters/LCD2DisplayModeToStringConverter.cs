/*
 * Turns an LCD2DisplayMode value into localized display text for WPF bindings. The class is both a
 * MarkupExtension and an IValueConverter. ProvideValue returns the instance itself, so XAML can
 * use the converter inline without declaring it as a resource. Convert maps each listed mode to a
 * Language resource string and falls back to LCD_BS0001 for any other value. ConvertBack always
 * returns null, so text is never turned back into a mode.
 */
using evreNia.Contracts.LCD;
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace dravoLia.Lite.Converters
{
    /// <summary>
    /// 显示模式：LCD2屏幕枚举类型转文本转换器
    /// </summary>
    [ValueConversion(typeof(LCD2DisplayMode), typeof(String))]
    public class LCD2DisplayModeToStringConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// ProvideValue
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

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
            // The value must be a boxed LCD2DisplayMode; a null or differently typed value makes
            // this unboxing cast throw instead of reaching the fallback text.
            LCD2DisplayMode displayMode = (LCD2DisplayMode)value;
            switch (displayMode)
            {
                case LCD2DisplayMode.WIRELESS:
                    return Language.LCD_BS0006;
                case LCD2DisplayMode.TEMPERATURE:
                    return Language.LCD_BS0005;
                case LCD2DisplayMode.BIG_CLOCK:
                    return Language.LCD_BS0008;
                case LCD2DisplayMode.CALENDAR:
                    return Language.LCD_BS0010;
                case LCD2DisplayMode.FULL_SCREEN:
                    return Language.LCD_BS0019;
                case LCD2DisplayMode.IMAGE:
                    return Language.LCD_BS0007;
                case LCD2DisplayMode.CPUTemperature:
                    return Language.LCD_BS0003;
                case LCD2DisplayMode.CPUUsage:
                    return Language.LCD_BS0004;
                case LCD2DisplayMode.RAM:
                    return Language.LCD_BS0013;
                // IMAGE and Image are separate enum members, each with its own text: LCD_BS0007
                // for IMAGE and LCD4_BS0026 for Image.
                case LCD2DisplayMode.Image:
                    return Language.LCD4_BS0026;
            }

            // Reached for any mode not named in the switch, including a numeric value that has no
            // enum member, so such values show the same text as the default.
            return Language.LCD_BS0001;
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
            // Always null, so a two-way binding through this converter writes null back.
            return null;
        }
    }
}
