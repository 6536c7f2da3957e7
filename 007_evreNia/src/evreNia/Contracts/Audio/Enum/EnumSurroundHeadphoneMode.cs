/*
 * Surround modes as [Flags] bits, so a capability value can OR both (3); 0 means unsupported.
 */
namespace evreNia.Contracts.Audio.Enum
{
    using System;

    [Flags]
    public enum EnumSurroundHeadphoneMode
    {
        UnSupported = 0,
        Music_GamingMode = 1,
        MovieMode = 2
    }
}
