/*
 * Bit flags for keyboard light auto-off states: On 1, Off 2, OnlyDC 4, plus many aliases.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 灭灯控制
    /// </summary>
    [Flags]
    public enum EnumLEDAutoOff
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
        /// <summary>
        /// 电池供电时开启
        /// </summary>
        OnlyDC = 4,
        None = UnSupported,
        DCMode = OnlyDC,
        IdleMode = Off,
        Never = Off,
        Default = On,
        AlwaysOff = Off,
        AutoOff = On,
        NoChange = Off,
        /// <summary>
        /// Aliases keep only the value: AllOff and Custom are both 1, like On.
        /// </summary>
        AllOff = On,
        Custom = On,
        Unknown = UnSupported,
        Enable = On,
        Desktop = Off,
        none = UnSupported,
        BatteryOnly = OnlyDC,
        /// <summary>
        /// Disable_AlwaysOff is 1, the same as On, and Enabled_AlwaysOn is 2, the same as Off. Code
        /// compares the values, not the names.
        /// </summary>
        Disable_AlwaysOff = On,
        Enabled_AlwaysOn = Off
    }
}
