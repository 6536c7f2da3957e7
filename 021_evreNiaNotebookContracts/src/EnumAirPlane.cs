using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 飞行模式
    /// </summary>
    [Flags]
    public enum EnumAirPlane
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
        ENABLE = On,
        DISABLE = Off,
        NONE = UnSupported,
        Toggle = 4,
        Unknown = UnSupported
    }
}
