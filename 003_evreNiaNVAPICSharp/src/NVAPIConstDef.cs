/*
 * Declares the size constants and enumerations shared by the native interop layer, plus three
 * sequential structs for lighting zones. The size constants feed MarshalAs SizeConst values, so
 * each struct's unmanaged layout, and with it the match with the native library, depends on them.
 * Enum values cross the boundary as 4-byte integers. IllumZoneColor nests inside IllumZoneInfo,
 * which repeats 32 times in IllumZonesInfo, the block filled by evreNia_GetNVIllumZoneInfo.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace evreNia.NVAPI.CSharp
{
    #region 常量定义
    public static class ConstDef
    {
        /// <summary>
        /// Used as the ByValTStr length for the evreNia_CardInfo names. With the default Ansi
        /// struct charset that is 64 bytes, so a longer managed string is cut to 63 characters plus
        /// the terminator.
        /// </summary>
        public const int SHORT_STRING_MAX = 64;
        public const int LONG_STRING_MAX = 256;
        public const int GENERIC_STRING_MAX = 4096;

        /// <summary>
        /// Equals NV_GPU_CLOCK_FREQUENCIES_CLOCK_TYPE_NUM below, which is the count of clock types
        /// 0 to 2.
        /// </summary>
        public const int NV_GPU_MAX_CLOCK_FREQUENCIES = 3;
        public const int NV_GPU_CLIENT_FAN_POLICIES_NUM_POLICIES_MAX = 4;
        public const int NV_GPU_CLIENT_FAN_ARBITERS_NUM_ARBITERS_MAX = 32;
        /// <summary>
        /// Number of curve points in evreNia_FanCurveAdjControl and evreNia_FanCurveAdjInfo.
        /// Changing it changes the unmanaged size of both structs by 12 bytes per point.
        /// </summary>
        public const int NV_GPU_CLIENT_FAN_POLICY_IIR_TJ_FIXED_DUAL_SLOPE_PWM_FAN_CURVE_PTS = 3;
        /// <summary>
        /// Fan array size for arbiter info; evreNia_FanInfoEx1 declares its own copy of this
        /// value, and the two must stay equal.
        /// </summary>
        public const int _MaxFanCount_ = 3;
        /// <summary>
        /// Gives IllumZonesInfo 32 zone slots of 24 bytes each.
        /// </summary>
        public const int NV_GPU_CLIENT_ILLUM_ZONE_NUM_ZONES_MAX = 32;

        public const int COLORFUL_VENDERID = 0x7377;
    }
    #endregion

    //nv 插卡类型
    public enum NV_GPU_BUS_TYPE
    {
        NVAPI_GPU_BUS_TYPE_UNDEFINED = 0,
        NVAPI_GPU_BUS_TYPE_PCI = 1,
        NVAPI_GPU_BUS_TYPE_AGP = 2,
        NVAPI_GPU_BUS_TYPE_PCI_EXPRESS = 3,
        NVAPI_GPU_BUS_TYPE_FPCI = 4,
        NVAPI_GPU_BUS_TYPE_AXI = 5,
    }

    //nv 风扇冷却器
    public enum NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID
    {
        /// <summary>
        /// Several names share the values 1 and 2, so Enum.ToString on a value may return any
        /// alias, and a switch cannot list two aliases of the same value.
        /// </summary>
        NV_GPU_CLIENT_FAN_COOLERS_COOLER_NONE = 0,
        NV_GPU_CLIENT_FAN_COOLERS_COOLER_GPU_0 = 1,
        NV_GPU_CLIENT_FAN_COOLERS_COOLER_GPU_1 = 2,
        NVAPI_GPU_FAN_COOLERS_COOLER_ID_PRIMARY = NV_GPU_CLIENT_FAN_COOLERS_COOLER_GPU_0,
        NVAPI_GPU_FAN_COOLERS_COOLER_ID_SECONDARY = NV_GPU_CLIENT_FAN_COOLERS_COOLER_GPU_1,
        NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID_1 = NV_GPU_CLIENT_FAN_COOLERS_COOLER_GPU_0,
        NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID_2 = NV_GPU_CLIENT_FAN_COOLERS_COOLER_GPU_1,
        NV_GPU_COOLER_ID_1 = NV_GPU_CLIENT_FAN_COOLERS_COOLER_GPU_0,
    }

    //nv 风扇策略id
    public enum NV_GPU_CLIENT_FAN_POLICIES_POLICY_ID
    {
        NV_GPU_CLIENT_FAN_POLICIES_POLICY_NONE = 0,
        NV_GPU_CLIENT_FAN_POLICIES_POLICY_GPU = 1,
        NV_GPU_CLIENT_FAN_POLICIES_POLICY_GPU_1 = 2,
    }

    //nv 照明区域位置
    public enum NV_GPU_CLIENT_ILLUM_ZONE_LOCATION
    {
        /// <summary>
        /// The values are sparse (0, 8, 12, 32). Casting any other integer that arrives from the
        /// native side gives an unnamed enum value rather than an error.
        /// </summary>
        NV_GPU_CLIENT_ILLUM_ZONE_LOCATION_GPU_TOP_0 = 0,
        NV_GPU_CLIENT_ILLUM_ZONE_LOCATION_GPU_FRONT_0 = 8,
        NV_GPU_CLIENT_ILLUM_ZONE_LOCATION_GPU_BACK_0 = 12,
        NV_GPU_CLIENT_ILLUM_ZONE_LOCATION_SLI_TOP_0 = 32
    }

    //nv 照明区域类型
    public enum NV_GPU_CLIENT_ILLUM_ZONE_TYPE
    {
        NV_GPU_CLIENT_ILLUM_ZONE_TYPE_INVALID = 0,
        NV_GPU_CLIENT_ILLUM_ZONE_TYPE_RGB = 1,
        NV_GPU_CLIENT_ILLUM_ZONE_TYPE_COLOR_FIXED = 2,
        NV_GPU_CLIENT_ILLUM_ZONE_TYPE_RGBW = 3,
        NV_GPU_CLIENT_ILLUM_ZONE_TYPE_SINGLE_COLOR = 4,
    }

    //nv 功耗策略id
    public enum NV_GPU_CLIENT_POWER_POLICIES_POLICY_ID
    {
        NV_GPU_CLIENT_POWER_POLICIES_POLICY_TOTAL_GPU_POWER = 0,
    }

    //nv 温度策略id
    public enum NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_ID
    {
        NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_GPS = 0,
        NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_ACOUSTIC = 1,
    }

    //nv 频率类型
    public enum NV_GPU_CLOCK_FREQUENCIES_CLOCK_TYPE
    {
        NV_GPU_CLOCK_FREQUENCIES_CURRENT_FREQ = 0,
        NV_GPU_CLOCK_FREQUENCIES_BASE_CLOCK = 1,
        NV_GPU_CLOCK_FREQUENCIES_BOOST_CLOCK = 2,
        /// <summary>
        /// Not a clock type but the count of the three before it. It must stay last and equal to
        /// that count.
        /// </summary>
        NV_GPU_CLOCK_FREQUENCIES_CLOCK_TYPE_NUM = 3,
    }
    
    //照明区域颜色
    [StructLayout(LayoutKind.Sequential)]
    public struct IllumZoneColor
    {
        /// <summary>
        /// Five single-byte fields with no padding, so an array of n colors takes 5n bytes
        /// natively.
        /// </summary>
        public byte R;
        public byte G;
        public byte B;
        public byte Brightness;  //Write 0xFF in most cases
        public byte White;
    }

    //照明区域元数据
    [StructLayout(LayoutKind.Sequential)]
    public struct IllumZoneInfo
    {
        /// <summary>
        /// Four 4-byte fields plus the 5-byte color make 21 bytes, padded to 24 for 4-byte
        /// alignment.
        /// </summary>
        public UInt32 IllumDeviceIdx;
        public UInt32 ProvIdx;    //兼容老的照明区域，基本用不到
        public NV_GPU_CLIENT_ILLUM_ZONE_TYPE Type;
        public NV_GPU_CLIENT_ILLUM_ZONE_LOCATION Location;
        public IllumZoneColor Color;
    }

    //照明区域元数据集合
    [StructLayout(LayoutKind.Sequential)]
    public struct IllumZonesInfo
    {
        /// <summary>
        /// The array always marshals as 32 entries, whatever Count holds, giving 4 + 32 × 24 = 772
        /// bytes in all.
        /// </summary>
        public UInt32 Count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ConstDef.NV_GPU_CLIENT_ILLUM_ZONE_NUM_ZONES_MAX)]
        public IllumZoneInfo[] ZoneInfos; //32
    }
}
