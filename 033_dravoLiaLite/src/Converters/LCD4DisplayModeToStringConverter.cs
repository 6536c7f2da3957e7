/*
 * Turns an LCDCheckDataType value into localized text. The ConverterParameter chooses which table
 * applies, CPU or GPU, so one enum value gives a different label per processor. Like the other
 * converters, it is also a MarkupExtension whose ProvideValue returns itself for inline XAML use.
 * ConvertBack always returns null.
 */
using evreNia.Contracts.LCD;
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace dravoLia.Lite.Converters
{
    /// <summary>
    /// 显示模式：LCD4屏幕枚举类型转文本转换器
    /// </summary>
    [ValueConversion(typeof(LCD4DisplayMode), typeof(String))]
    public class LCD4DisplayModeToStringConverter : MarkupExtension, IValueConverter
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
            // The value must be a boxed LCDCheckDataType, even though the ValueConversion
            // attribute names LCD4DisplayMode; any other type throws on this cast.
            LCDCheckDataType displayMode = (LCDCheckDataType)value;
            // ConverterParameter must be set, because ToString is called on it directly. The
            // switch compares with ordinal, case-sensitive string equality, so "cpu" matches
            // neither case.
            string type = parameter.ToString();
            switch (type) 
            {
                // For example, TEMPERATURE with parameter "CPU" gives LCD_BS0002, while
                // TEMPERATURE with "GPU" gives LCD_BS0006.
                case "CPU":
                    switch (displayMode)
                    {
                        case LCDCheckDataType.TEMPERATURE:
                            return Language.LCD_BS0002;
                        case LCDCheckDataType.THREE_SPEED:
                            return Language.LCD_BS0004;
                        case LCDCheckDataType.FOUR_SPEED:
                            // FOUR_SPEED maps to LCD_BS0003 and THREE_SPEED to LCD_BS0004, so the
                            // key order does not follow the enum order.
                            return Language.LCD_BS0003;
                        case LCDCheckDataType.FULL_SCREEN:
                            return Language.LCD_BS0024;
                        default:
                            return Language.LCD_BS0001;
                    }                    
                case "GPU":
                    switch (displayMode)
                    {
                        case LCDCheckDataType.TEMPERATURE:
                            return Language.LCD_BS0006;
                        case LCDCheckDataType.THREE_SPEED:
                            return Language.LCD_BS0008;
                        case LCDCheckDataType.FOUR_SPEED:
                            return Language.LCD_BS0007;
                        case LCDCheckDataType.FULL_SCREEN:
                            return Language.LCD_BS0005;
                        default:
                            return Language.LCD_BS0001;
                    }
            }
            // Reached only when the parameter is neither "CPU" nor "GPU"; an unknown data type
            // inside a known table is already handled by its inner default.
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
