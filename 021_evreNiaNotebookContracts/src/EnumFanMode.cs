using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 风扇模式
    /// </summary>
    [Flags]
    public enum EnumFanMode
    {
        /// <summary>
        /// 不支持
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 普通
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 最大模式
        /// </summary>
        Max = 2,
        /// <summary>
        /// 自定义
        /// </summary>
        Custom = 4,
        Auto = Normal,
        NULL = UnSupported,
        Maximum = Max,
        Overclock = Max,
        CustomAdvanced = Custom,
        CustomSpeed = Custom,
        BIOSControl = Normal,
        None = UnSupported,
        Standard = Normal,
        FullSpeed = Max,
        Undefined = UnSupported
    }
}
