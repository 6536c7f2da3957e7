/*
 * Converts colours between WPF Color, the LED contract's ColorRGB, the lighting calculator's RGB
 * and ColorMine's Rgb, and writes base64 pictures to disk. Conversions into WPF Color set alpha to
 * 255, which is fully opaque, and conversions out of it drop alpha.
 */
using ColorMine.ColorSpaces;
using torveNex.Contracts.LED;
using System.Windows.Media;

namespace torveNex.App
{
    public static class ExtensionMethods
    {


        public static Color ToColor(this ColorRGB color)
        {
            return new Color()
            {
                A = 255,
                R = color.R,
                B = color.B,
                G = color.G,
            };
        }

        public static ColorRGB ToColorRGB(this Color color)
        {
            return new ColorRGB
            {
                R = color.R,
                B = color.B,
                G = color.G,
            };

        }

        /// <summary>
        /// The lighting calculator's colour (evreNia.Contracts.LED.RGB), which the newer device
        /// pages send.
        /// </summary>
        public static evreNia.Contracts.LED.RGB ToColorRGB1(this Color color)
        {
            return new evreNia.Contracts.LED.RGB() { R = color.R, B = color.B, G = color.G };
        }

        public static Rgb ToColorMineRGB(this Color color)
        {
            return new Rgb
            {
                R = color.R,
                B = color.B,
                G = color.G,
            };
        }

        /// <summary>
        /// ColorMine components are doubles, and the byte casts cut off the fraction, so 127.9
        /// becomes 127.
        /// </summary>
        public static Color ToSystemColor(this IRgb color)
        {
            return new Color()
            {
                A = 255,
                R = (byte)color.R,
                G = (byte)color.G,
                B = (byte)color.B,
            };
        }

        // AI drawing
        /// <summary>
        /// Writes a base64 picture (with or without its "data:image/...;base64," head) to a file.
        /// </summary>
        public static void SaveBase64AsImage(this string base64, string path)
        {
            // Everything after the first comma is decoded, so "data:image/png;base64,AAAA" becomes
            // "AAAA". With no comma, IndexOf gives -1 and Substring(0) keeps the whole string.
            // Invalid base64 throws a FormatException, and an existing file at path is
            // overwritten.
            System.IO.File.WriteAllBytes(path, System.Convert.FromBase64String(base64.Substring(base64.IndexOf(',') + 1)));
        }
    }
}
