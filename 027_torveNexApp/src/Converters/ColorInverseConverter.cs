/*
 * Picks a black or white brush for text drawn over a background brush. The background colour is
 * converted to ColorMine HSV. Pale, bright colours (saturation under 0.3 and value over 0.5) get
 * black, and everything else gets white, always fully opaque. The converter is one-way and can be
 * written directly in XAML as its own markup extension.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ColorMine.ColorSpaces;

namespace torveNex.App.Converters
{
    public class ColorInverseConverter : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush solidColorBrush = value as SolidColorBrush;
            if (solidColorBrush == null)
            {
                // Anything but a SolidColorBrush, including null or a gradient brush, falls back
                // to white.
                return new SolidColorBrush(Colors.White);
            }    
            System.Windows.Media.Color color = solidColorBrush.Color;
            ColorMine.ColorSpaces.Rgb rgb = new ColorMine.ColorSpaces.Rgb();
            rgb.R = color.R;
            rgb.B = color.B;
            rgb.G = color.G;
            var hsv = rgb.To<Hsv>();
            // Example: light grey 200,200,200 has S 0 and V about 0.78, so it gets black. Pure red
            // has S 1, so it gets white. Dark grey 50,50,50 has V about 0.2, so it also gets
            // white.
            if(hsv.S < 0.3 && hsv.V > 0.5)
            {
                hsv = new Hsv() { S = 0, V = 0};
            }
            else
            {
                hsv = new Hsv() { S = 0, V = 1.0 };
            }
            rgb = hsv.To<Rgb>();
            solidColorBrush = new SolidColorBrush(
                new Color() {
                    A = 255,
                    R = (byte)rgb.R,
                    G = (byte)rgb.G,
                    B = (byte)rgb.B
                }) ;
            return solidColorBrush;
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
