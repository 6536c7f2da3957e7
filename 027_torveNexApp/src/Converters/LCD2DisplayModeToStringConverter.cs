/*
 * Maps an LCD2 display mode to the localized label shown for it in the UI. As a MarkupExtension
 * that returns itself, it can be used inline in XAML; ConvertBack returns null, so it converts one
 * way only.
 */
using evreNia.Contracts.LCD;
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace torveNex.App.Converters
{
    public class LCD2DisplayModeToStringConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed LCD2DisplayMode; null throws on the cast. Each listed mode
            // has its own resource string, and any mode without a case falls back to
            // Converter_BS0001.
            LCD2DisplayMode mode = (LCD2DisplayMode)value;
            switch (mode)
            {
                case LCD2DisplayMode.Model_Image:
                    return Language.Converter_BS0006;
                case LCD2DisplayMode.Model_Status:
                    return Language.Converter_BS0005;
                case LCD2DisplayMode.Model_Lighting:
                    return Language.Converter_BS0016;
                case LCD2DisplayMode.Model_Moving:
                    return Language.Converter_BS0008;
                case LCD2DisplayMode.Model_Animation:
                    return Language.Converter_BS0010;
                case LCD2DisplayMode.Model_Free:
                    return Language.Converter_BS0015;
                case LCD2DisplayMode.Model_Video:
                    return Language.Converter_BS0007;
                case LCD2DisplayMode.Model_Window:
                    return Language.Converter_BS0018;
                default:
                    return Language.Converter_BS0001;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
