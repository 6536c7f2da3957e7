using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 扫描频率模式
    /// </summary>
    [Flags]
    public enum EnumScreenRefreshRateMode
    {
        /// <summary>
        /// 不支持
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 固定
        /// </summary>
        Fixed = 1,
        /// <summary>
        /// 自适应
        /// </summary>
        Adaptive = 2,
        Manual = Fixed,
        PowerSupplyFixed = Fixed,
        PowerSupplyAdaptive = Adaptive,
    }
}
