/*
 * Control box command codes, named in Chinese; values jump from 2 to 136.
 */
namespace evreNia.Contracts.LED.nordeTiaLEDDevices
{
    public enum nordeTiaControlBox_Origin_CMD
    {
        常亮 = 1,
        彩虹流动 = 2,
        自定义 = 136,// 0x88
        设置通道灯珠数 = 137, //0x89
        外接同步 = 240,// 0xF0
        引脚矫正 = 241,// 0xF1
    }
}
