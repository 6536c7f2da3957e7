using ColorMine.ColorSpaces;
using System;

namespace torveNex.App.Controls
{
    /// <summary>
    /// The colour a SquarePicker edits: RGB channels (0–255) and alpha, kept together with the
    /// hue, saturation and value the square shows. Setting any channel recomputes the other view
    /// and raises Changed once.
    /// </summary>
    public class PickerColor
    {
        private double a = 255, r = 255, g, b;

        public event EventHandler Changed;

        public double A { get => a; set { a = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public double RGB_R { get => r; set { r = Clamp(value, 255); FromRgb(); } }
        public double RGB_G { get => g; set { g = Clamp(value, 255); FromRgb(); } }
        public double RGB_B { get => b; set { b = Clamp(value, 255); FromRgb(); } }

        public double Hue { get; private set; }
        public double Saturation { get; private set; } = 1;
        public double Value { get; private set; } = 1;

        /// <summary>
        /// Sets the colour from hue (0–360), saturation and value (0–1), as the square and the hue
        /// strip do.
        /// </summary>
        public void SetHsv(double hue, double saturation, double value)
        {
            Hue = Clamp(hue, 360);
            Saturation = Clamp(saturation, 1);
            Value = Clamp(value, 1);
            var rgb = new Hsv { H = Hue, S = Saturation, V = Value }.ToRgb();
            r = Math.Round(rgb.R); g = Math.Round(rgb.G); b = Math.Round(rgb.B);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void FromRgb()
        {
            var hsv = new Rgb { R = r, G = g, B = b }.To<Hsv>();
            // A grey has no hue of its own: the square keeps the hue it showed.
            if (hsv.S > 0) Hue = hsv.H;
            Saturation = hsv.S;
            Value = hsv.V;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private static double Clamp(double v, double max) => v < 0 ? 0 : v > max ? max : v;
    }
}
