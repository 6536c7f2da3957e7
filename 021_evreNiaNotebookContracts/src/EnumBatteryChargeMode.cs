/*
 * Battery charge modes as bit flags: Normal 1, ChargeToMax 2, Custom 4. Many alias names share
 * these values, and a supported-mode set of 7 holds all three.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 电池充电模式
    /// </summary>
    [Flags]
    public enum EnumBatteryChargeMode
    {
        /// <summary>
        /// 不支持
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 充满为止
        /// </summary>
        ChargeToMax = 2,
        /// <summary>
        /// 区间
        /// </summary>
        Custom = 4,
        /// <summary>
        /// Every name from here is an alias. For example, Mymode_Self, UserDefined and CustomCharge
        /// are all 4, and Mymode_OFF is 0, the same as UnSupported.
        /// </summary>
        CUSTOM = Custom,
        NONE = UnSupported,
        Mymode_OFF = UnSupported,
        Mymode_ThreeYear = Normal,
        Mymode_Max = ChargeToMax,
        Mymode_Self = Custom,
        CustomCharge = Custom,
        FastCharge = ChargeToMax,
        BalanceCharge = Normal,
        UserDefined = Custom,
        none = UnSupported,
        合理充电 = ChargeToMax,
        优先续航 = Normal,
        Undefined = UnSupported,
        Balance = Normal,
        Full = ChargeToMax
    }
}
