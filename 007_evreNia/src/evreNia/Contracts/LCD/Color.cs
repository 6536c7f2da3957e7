/*
 * Three-byte colour; the byte type limits each channel to 0 to 255.
 */
namespace evreNia.Contracts.LCD
{
    public struct Color
    {
        public byte R;

        public byte G;

        public byte B;
    }
}
