/*
 * The processor a reading comes from; None (0) is the default.
 */
namespace evreNia.Contracts.LCD
{
    public enum LCDCheckType
    {
        None = 0,

        CPU = 1,

        GPU = 2
    }
}
