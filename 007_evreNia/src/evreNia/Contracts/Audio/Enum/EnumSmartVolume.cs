/*
 * Smart volume modes as [Flags] bits, so a supported-mode value can hold both (3); 0 means
 * unsupported.
 */
namespace evreNia.Contracts.Audio.Enum
{
    using System;

    [Flags]
    public enum EnumSmartVolume
    {
        UnSupported = 0,
        MusicMode = 1,
        SpeechMode = 2
    }
}
