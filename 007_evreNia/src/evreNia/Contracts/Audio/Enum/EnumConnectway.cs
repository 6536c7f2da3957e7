namespace evreNia.Contracts.Audio.Enum
{
    using System;

    /// <summary>
    /// Flags, so a device can report both USB and Bluetooth.
    /// </summary>
    [Flags]
    public enum EnumConnectway
    {
        Unknown = 0,
        USB = 1,
        Bluetooth = 2
    }
}
