/*
 * Two values: Earphone and its alias EarPhone are 0, Microphone is 1.
 */
namespace torveNex.Contracts.LED
{
    public enum DeviceType
    {
        Earphone,
        EarPhone = Earphone,
        Microphone


    }
}
