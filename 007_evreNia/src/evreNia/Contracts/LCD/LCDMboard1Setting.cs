/*
 * A value-type record of four ints and a string; StartIMG defaults to null.
 */
namespace evreNia.Contracts.LCD
{
    public struct LCDMboard1Setting
    {
        public int Bri;

        public int Major;

        public int Minor;

        public int Id;

        public string StartIMG;
    }
}
