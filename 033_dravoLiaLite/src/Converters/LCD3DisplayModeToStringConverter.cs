/*
 * Turns an LCD3DisplayMode value into localized display text for WPF bindings, in the same way as
 * the other display-mode converters. ProvideValue hands back the converter itself, so XAML markup
 * can create it inline. Convert picks a Language resource string for each of the thirteen listed
 * modes and returns LCD_BS0001 for anything else. ConvertBack always returns null, so the
 * conversion works only from mode to text.
 */
using evreNia.Contracts.LCD;
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace dravoLia.Lite.Converters
{
    /// <summary>
    /// 显示模式：LCD3屏幕枚举类型转文本转换器
    /// </summary>
    [ValueConversion(typeof(LCD3DisplayMode), typeof(String))]
    public class LCD3DisplayModeToStringConverter : MarkupExtension, IValueConverter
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
            // The value must be a boxed LCD3DisplayMode; null or another type throws here rather
            // than falling through to the default text.
            LCD3DisplayMode displayMode = (LCD3DisplayMode)value;
            switch (displayMode)
            {
                case LCD3DisplayMode.BAR:
                    return Language.LCD_BS0002;
                case LCD3DisplayMode.INDICATOR:
                    // Resource keys are shared across converters with different meanings:
                    // LCD_BS0003 labels INDICATOR here but CPUTemperature in the LCD2 converter,
                    // so editing that one string changes both labels.
                    return Language.LCD_BS0003;
                case LCD3DisplayMode.FAN_SVE_THRESHOLD:
                    return Language.LCD_BS0004;
                case LCD3DisplayMode.TEMPERATURE:
                    return Language.LCD_BS0005;
                case LCD3DisplayMode.WIRELESS:
                    return Language.LCD_BS0006;
                case LCD3DisplayMode.PULSE:
                    return Language.LCD_BS0007;
                case LCD3DisplayMode.RGB_PULSE:
                    return Language.LCD_BS0008;
                case LCD3DisplayMode.BLOW_OUT:
                    return Language.LCD_BS0011;
                case LCD3DisplayMode.SNOWFALL:
                    return Language.LCD_BS0012;
                case LCD3DisplayMode.AIR_RIPPLE:
                    return Language.LCD_BS0013;
                case LCD3DisplayMode.RGB_FULL_SCREEN:
                    return Language.LCD_BS0019;
                case LCD3DisplayMode.BIG_CLOCK:
                    // BIG_CLOCK uses LCD_BS0009 here, while the LCD2 converter uses LCD_BS0008 for
                    // its BIG_CLOCK.
                    return Language.LCD_BS0009;
                case LCD3DisplayMode.CALENDAR:
                    return Language.LCD_BS0010;

            }

            // Any mode not matched above, including an undefined numeric value, ends up with
            // LCD_BS0001.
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
            // Always null; text shown through this converter never maps back to a mode.
            return null;
        }
    }
}
