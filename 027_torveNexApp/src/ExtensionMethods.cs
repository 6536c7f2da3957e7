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

    }
}
