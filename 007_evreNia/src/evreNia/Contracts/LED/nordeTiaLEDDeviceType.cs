/*
 * Device categories numbered 0 to 7; the _Count member equals 8, and the three names after it
 * alias existing values.
 */
namespace evreNia.Contracts.LED
{
    public enum nordeTiaLEDDeviceType
    {
        UnKnow,

        GCard,
        MBoard,
        DRAM,
        Audio,
        ControlBox,
        KeyBoard,
        USBLED,

        nordeTiaLEDDeviceType_Count,
        // 027 HardwareControl1 版拼写
        nordeTiaLEDDeviceType_MotherBoard = MBoard,
        nordeTiaLEDDeviceType_USBLED = USBLED,
        nordeTiaLEDDeviceType_nordeTiaController = ControlBox,
    }
}
