/*
 * Maps a panel display mode to the localized label shown for it, reading each string from a static
 * property of Language. Binding is one-way, since ConvertBack returns null. ProvideValue returns
 * the converter itself, so XAML can use it as a markup extension without a resource entry.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using evreNia.Contracts.LCD;
using torveNex.Utils;

namespace torveNex.App.Converters
{
    public class LCD3DisplayModeToStringConverter : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed LCD3DisplayMode, because the unboxing cast throws on null
            // or on any other type, so bind this converter only to a property of that enum.
            switch ((LCD3DisplayMode)value)
            {
                case LCD3DisplayMode.AutoCork2: return Language.Converter_BS0002;
                case LCD3DisplayMode.Full: return Language.Converter_BS0003;
                case LCD3DisplayMode.LeftRightCork2: return Language.Converter_BS0004;
                case LCD3DisplayMode.LeftRightCork3: return Language.Converter_BS0005;
                case LCD3DisplayMode.LeftRightCork4: return Language.Converter_BS0006;
                case LCD3DisplayMode.LeftRightCork5: return Language.Converter_BS0007;
                case LCD3DisplayMode.ThreeCork2: return Language.Converter_BS0008;
                case LCD3DisplayMode.None: return Language.Converter_BS0019;
                // Each member is paired with its key explicitly, and the key numbers don't follow
                // the member suffixes: Temperature_Top_Bottom_3 shows Converter_BS0012, while
                // Temperature_Top_Bottom_2 shows Converter_BS0013.
                case LCD3DisplayMode.Temperature_Top_Bottom_1: return Language.Converter_BS0011;
                case LCD3DisplayMode.Temperature_Top_Bottom_3: return Language.Converter_BS0012;
                case LCD3DisplayMode.Temperature_Top_Bottom_2: return Language.Converter_BS0013;
                case LCD3DisplayMode.Temperature_Top_Bottom_5: return Language.Converter_BS0014;
                case LCD3DisplayMode.Temperature_Top_Bottom_4: return Language.Converter_BS0015;
                case LCD3DisplayMode.LeftRightCork2_Fan: return Language.Converter_BS0009;
                case LCD3DisplayMode.LeftRightCork3_Fan: return Language.Converter_BS0010;


                // Any member without its own case, including values added to the enum later, shows
                // Converter_BS0001.
                default: return Language.Converter_BS0001;
            }
        }

        /// <summary>
        /// 反向转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
