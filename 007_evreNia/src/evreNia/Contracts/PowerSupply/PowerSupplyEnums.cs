/*
 * Defines the fan modes, whose member values are the raw bytes sent by PackSetFanMode, and the
 * certificate levels that device-info frames are mapped onto.
 */
namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 电源风扇控制模式枚举
    /// </summary>
    public enum EnumPowerSupplyFanMode
    {
        /// <summary>自动智能调速模式</summary>
        Auto = 0,
        
        /// <summary>睡眠/静音节能模式</summary>
        Sleep = 8,

        /// <summary>待机/零转速模式</summary>
        ZeroRpm = 255,
        
        /// <summary>常速满载模式</summary>
        Normal = 2,
        
        /// <summary>中速平衡模式</summary>
        Medium = 3,
        
        /// <summary>全速高强性能模式</summary>
        HighPerformance = 4,

        /// <summary>自定义性能模式</summary>
        Custom = 19
    }

    /// <summary>
    /// 电源安规与能效等级认证枚举
    /// </summary>
    public enum EnumPowerSupplyCertificate
    {
        /// <summary>
        /// ParseCertificateLevel returns None for a NUL byte and Unknown (6) for any unrecognised
        /// character, so numeric comparisons place Unknown above Titanium.
        /// </summary>
        None = 0,
        Bronze = 1,
        Silver = 2,
        Gold = 3,
        Platinum = 4,
        Titanium = 5,
        Unknown = 6
    }

}
