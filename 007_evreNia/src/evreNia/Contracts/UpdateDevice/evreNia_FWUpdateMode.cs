namespace evreNia.Contracts.UpdateDevice
{
    /// <summary>
    /// NoUpdate is 0, so a default-initialized info means no update.
    /// </summary>
    public enum evreNia_FWUpdateMode
    {
        NoUpdate,
        NeedUpdate,
        UserControl,
        DeviceVersionError,//描述设备固件版本异常
        // 033 版拼写
        Normal = NeedUpdate,
        Forced = 4,
    }
}
