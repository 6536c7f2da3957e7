/*
 * Connection kinds as [Flags] bits, with Unknown as 0. The two extra names reuse the USB and
 * Bluetooth values, so text conversion may print either name.
 */
namespace evreNia.Contracts.Audio.Enum
{
    using System;

    [Flags]
    public enum EnumConnectway
    {
        Unknown = 0,
        USB = 1,
        Bluetooth = 2,
        // 027 的拼写：驱动连接即 USB，无线即蓝牙
        驱动 = USB,
        Wireless = Bluetooth
    }
}
