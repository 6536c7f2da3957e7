/*
 * Byte-sized modes; Auto takes 0xFF, the top byte value, set apart from 0 to 2.
 */
namespace torveNex.App.ViewModels.HardwareControl1.Device.MBoard
{
    public enum uEXPOMode : byte
    {
        Disable = 0,            //关闭
        Enable = 1,             //iGame默认
        Manual = 2,             //主动设置
        Auto = 0xFF             //自动超频
    };
}
