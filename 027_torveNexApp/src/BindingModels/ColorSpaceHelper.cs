/*
 * Converts HSL values to RGB components and offers clamping, wrap-around modulo and rounding
 * helpers for colour calculations.
 */
using System;

namespace torveNex.App.BindingModels
{
    public static class ColorSpaceHelper
    {
        /// <summary>
        /// Splits the hue into 60-degree sectors and blends the high value (tempP) and the low
        /// value (tempQ) by how far h lies into its sector. For example, h 120, s 1, l 0.5 gives
        /// sector 2, P 1 and Q 0, and returns (0, 1, 0). Negative hues and sectors above 4 take the
        /// default branch.
        /// </summary>
        public static Tuple<double, double, double> HslToRgb(double h, double s, double l)
        {
            var tempH = (int)(h / 60d);
            var tempF = (h - 60 * tempH) / 60d;
            var tempP = l < 0.5 ? l * (1d + s) : l + s - l * s;
            var tempQ = 2d * l - tempP;
            var temp = tempP - tempQ;

            switch (tempH)
            {
                case 0:
                    return new Tuple<double, double, double>(tempP, temp * tempF + tempQ, tempQ);
                case 1:
                    return new Tuple<double, double, double>(temp * (1d - tempF) + tempQ, tempP, tempQ);
                case 2:
                    return new Tuple<double, double, double>(tempQ, tempP, temp * tempF + tempQ);
                case 3:
                    return new Tuple<double, double, double>(tempQ, temp * (1d - tempF) + tempQ, tempP);
                case 4:
                    return new Tuple<double, double, double>(temp * tempF + tempQ, tempQ, tempP);
                default:
                    return new Tuple<double, double, double>(tempP, tempQ, temp * (1d - tempF) + tempQ);
            }
        }

        public static double Clamp(double value, double min, double max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        public static double Mod(double value, double m)
        {
            // Keeps the result in [0, m) for a positive m, even for negative input. For example,
            // Mod(-30, 360) is (-30 + 360) % 360, which is 330.
            return (value % m + m) % m;
        }

        public static double Round(double value)
        {
            // Math.Round with zero digits rounds halves to the nearest even number, so 2.5 gives 2
            // and 3.5 gives 4.
            return Math.Round(value, 0);
        }
    }
}
