/*
 * Device states as [Flags] bits, so one value can combine several: Disabled|Unplugged is 10.
 */
namespace evreNia.Contracts.Audio.Enum
{
    using System;

    [Flags]
    public enum EnumAudioDeviceState
    {
        Active = 1,
        Disabled = 2,
        NotPresent = 4,
        Unplugged = 8
    }
}
