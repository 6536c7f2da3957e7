/*
 * On and Off are separate [Flags] bits and 0 means unsupported, so On|Off is 3.
 */
namespace evreNia.Contracts.Audio.Enum
{
    using System;

    [Flags]
    public enum EnumXearAudioBrilliant
    {
        UnSupported = 0,
        On = 1,
        Off = 2
    }
}
