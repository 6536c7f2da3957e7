/*
 * Voice effects as [Flags] bits 1 to 16. OriginalVoice shares 0 with UnSupported, and MaleMagnetic
 * and FemaleSweet share the bits of Man and Femela.
 */
namespace evreNia.Contracts.Audio.Enum
{
    using System;

    [Flags]
    public enum EnumXearMagicVoice
    {
        UnSupported = 0,
        Dinosaur = 1,
        Duck = 2,
        Man = 4,
        Femela = 8,
        // 027 的拼写：原声即不变声
        OriginalVoice = UnSupported,
        MaleMagnetic = Man,
        FemaleSweet = Femela,
        Treble = 16
    }
}
