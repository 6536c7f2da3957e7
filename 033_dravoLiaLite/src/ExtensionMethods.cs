/*
 * Converts colours between the WPF colour type, two lighting-effect RGB types and ColorMine's RGB
 * type, copying the red, green and blue channels one to one.
 */
using ColorMine.ColorSpaces;
using evreNia.Contracts.LED;
using torveNex.Contracts.LED;
using System.Windows.Media;

namespace dravoLia.Lite
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Alpha is fixed at 0xff, so the result is always fully opaque.
        /// </summary>
        public static Color ToColor(this ColorRGB color)
        {
            return new Color() { A = 0xff, R = color.R, B = color.B, G = color.G };
        }
        public static ColorRGB ToColorRGB(this Color color)
        {
            return new ColorRGB() { R = color.R, B = color.B, G = color.G };
        }

        public static RGB ToColorRGB1(this Color color)
        {
            return new RGB() { r = color.R, b = color.B, g = color.G };
        }

        public static Rgb ToColorMineRGB(this Color color)
        {
            return new Rgb() { R = color.R, G = color.G, B = color.B };
        }

        /// <summary>
        /// IRgb channels are doubles, and the byte cast drops the fraction, so 200.7 becomes 200.
        /// </summary>
        public static Color ToSystemColor(this IRgb color)
        {
            return new Color() { A = 0xff, R = (byte)color.R, G = (byte)color.G, B = (byte)color.B };
        }
    }
}
