/*
 * A value-type settings record of seven ints and a string. A default instance has every int at 0
 * and StartIMG null.
 */
namespace evreNia.Contracts.LCD
{
    public struct LCD4ASetting
    {
        public int Bri;

        public int Opt;

        public int Major;

        public int Minor;

        public int FWType;

        public int OPType;

        public int Id;

        public string StartIMG;
    }
}
