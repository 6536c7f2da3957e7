/*
 * One colour as three bytes, each channel ranging 0 to 255.
 */
namespace torveNex.Contracts.LED
{
    public struct ColorRGB
    {
        public byte R;
        public byte G;
        public byte B;
    }
}
