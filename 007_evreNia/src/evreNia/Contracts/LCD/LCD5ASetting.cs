/*
 * A value-type settings record; unlike LCD4ASetting it has no Opt or FWType field.
 */
namespace evreNia.Contracts.LCD
{
    public struct LCD5ASetting
    {
        public int Bri;

        public int Major;

        public int Minor;

        public int OPType;

        public int Id;

        public string StartIMG;
    }
}
