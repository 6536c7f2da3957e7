/*
 * Room sizes as [Flags] bits 1, 2 and 4, so Small|Big is 5; 0 means unsupported.
 */
namespace evreNia.Contracts.Audio.Enum
{
    using System;

    [Flags]
    public enum EnumSurroundHeadphoneRoomSize
    {
        UnSupported = 0,
        Small = 1,
        Medium = 2,
        Big = 4
    }
}
