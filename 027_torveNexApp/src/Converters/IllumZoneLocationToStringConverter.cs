/*
 * Turns an NVIDIA GPU illumination zone location into localized text for WPF bindings.
 * ProvideValue returns the instance itself so XAML can use it inline, and ConvertBack returns
 * null, so bindings are one-way only.
 */
using evreNia.NVAPI.CSharp;
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace torveNex.App.Converters
{
    public class IllumZoneLocationToStringConverter : MarkupExtension, IValueConverter
    {

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed zone location; null throws. Any location without a case
            // falls back to Converter_BS0001.
            NV_GPU_CLIENT_ILLUM_ZONE_LOCATION location = (NV_GPU_CLIENT_ILLUM_ZONE_LOCATION)value;
            switch (location)
            {

                case NV_GPU_CLIENT_ILLUM_ZONE_LOCATION.NV_GPU_CLIENT_ILLUM_ZONE_LOCATION_GPU_BACK_0:
                    return Language.Converter_BS0020;
                case NV_GPU_CLIENT_ILLUM_ZONE_LOCATION.NV_GPU_CLIENT_ILLUM_ZONE_LOCATION_GPU_FRONT_0:
                    return Language.Converter_BS0021;
                case NV_GPU_CLIENT_ILLUM_ZONE_LOCATION.NV_GPU_CLIENT_ILLUM_ZONE_LOCATION_GPU_TOP_0:
                    return Language.Converter_BS0022;
                case NV_GPU_CLIENT_ILLUM_ZONE_LOCATION.NV_GPU_CLIENT_ILLUM_ZONE_LOCATION_SLI_TOP_0:
                    return Language.Converter_BS0023;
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
