/*
 * Update modes 0 to 6; Normal reuses NeedUpdate's 1, so the two cannot be told apart once stored.
 */
namespace evreNia.Contracts.UpdateDevice
{
    public enum evreNia_FWUpdateMode
    {
        NoUpdate,
        NeedUpdate,
        UserControl,
        DeviceVersionError,//描述设备固件版本异常
        // 033 版拼写
        Normal = NeedUpdate,
        Forced = 4,
        // 027 版拼写：差分包与整包升级
        evreNia_FWUpdateMode_Diff = 5,
        evreNia_FWUpdateMode_BIN = 6
    }
}
