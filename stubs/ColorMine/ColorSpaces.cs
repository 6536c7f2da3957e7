// Stand-in for ColorMine's colour spaces: Rgb (0–255 channels) and Hsv (H 0–360, S and V 0–1), converted through RGB with To<T>() and ToRgb().
using System;
using ColorMine.ColorSpaces.Conversions;

namespace ColorMine.ColorSpaces
{
    public interface IColorSpace
    {
        IRgb ToRgb();
        T To<T>() where T : IColorSpace, new();
    }

    public interface IRgb : IColorSpace
    {
        double R { get; set; }
        double G { get; set; }
        double B { get; set; }
    }

    public abstract class ColorSpace : IColorSpace
    {
        public abstract IRgb ToRgb();

        internal abstract void Initialize(IRgb color);

        public T To<T>() where T : IColorSpace, new()
        {
            var result = new T();
            ((ColorSpace)(object)result).Initialize(ToRgb());
            return result;
        }
    }

    public class Rgb : ColorSpace, IRgb
    {
        public double R { get; set; }
        public double G { get; set; }
        public double B { get; set; }

        public override IRgb ToRgb() => this;

        internal override void Initialize(IRgb color)
        {
            R = color.R;
            G = color.G;
            B = color.B;
        }
    }

    public class Hsv : ColorSpace
    {
        public double H { get; set; }
        public double S { get; set; }
        public double V { get; set; }

        public override IRgb ToRgb() => HsvConverter.ToColor(this);

        internal override void Initialize(IRgb color) => HsvConverter.ToColorSpace(color, this);
    }
}

namespace ColorMine.ColorSpaces.Conversions
{
    internal static class HsvConverter
    {
        internal static void ToColorSpace(IRgb color, Hsv item)
        {
            double max = Math.Max(color.R, Math.Max(color.G, color.B));
            double min = Math.Min(color.R, Math.Min(color.G, color.B));
            double delta = max - min;
            double hue = delta == 0 ? 0
                : max == color.R ? 60 * (((color.G - color.B) / delta) % 6)
                : max == color.G ? 60 * ((color.B - color.R) / delta + 2)
                : 60 * ((color.R - color.G) / delta + 4);
            item.H = hue < 0 ? hue + 360 : hue;
            item.S = max == 0 ? 0 : delta / max;
            item.V = max / 255.0;
        }

        internal static IRgb ToColor(Hsv item)
        {
            double h = item.H / 60, sector = Math.Floor(h), f = h - sector;
            double v = item.V * 255, p = v * (1 - item.S), q = v * (1 - f * item.S), t = v * (1 - (1 - f) * item.S);
            switch (((int)sector % 6 + 6) % 6)
            {
                case 0: return new Rgb { R = v, G = t, B = p };
                case 1: return new Rgb { R = q, G = v, B = p };
                case 2: return new Rgb { R = p, G = v, B = t };
                case 3: return new Rgb { R = p, G = q, B = v };
                case 4: return new Rgb { R = t, G = p, B = v };
                default: return new Rgb { R = v, G = p, B = q };
            }
        }
    }
}
