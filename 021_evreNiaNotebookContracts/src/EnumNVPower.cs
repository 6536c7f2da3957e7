using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// NV Power
    /// </summary>
    [Flags]
    public enum EnumNVPower
    {
        /// <summary>
        /// 不支持
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 开启
        /// </summary>
        On = 1,
        /// <summary>
        /// 关闭
        /// </summary>
        Off = 2,
        High = On,
        Low = Off,
        None = UnSupported,
        NVPowerOn = On,
        NVPowerOff = Off
    }

}
