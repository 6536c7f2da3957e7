/*
 * Fan standards 0 to 4; Std_Auto and Point4 reuse 0 and 1, while 2 to 4 are explicit.
 */
namespace evreNia.Contracts.MBFan
{
    public enum SmartFanStd
    {
        Default,
        SmartFanStd4_2025_8_1,
        Std_Auto = Default,
        Point4 = SmartFanStd4_2025_8_1,
        Std_Custom = 2,
        D5Next = 3,
        SF_UNKNOWN = 4,
    }
}
