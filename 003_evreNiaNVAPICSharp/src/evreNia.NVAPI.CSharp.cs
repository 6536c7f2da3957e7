/*
 * Declares the enums and plain data structs that carry GPU, LED, memory, power, thermal, voltage
 * and I2C values across a native interop boundary; there are no methods. None of the structs
 * declares a StructLayout, so C# gives them sequential layout, which makes field order and field
 * types the binary contract with the native side. Inline fixed-size buffers are set with MarshalAs
 * attributes, so each struct has a constant native size.
 */
using System;

namespace evreNia.NVAPI.CSharp
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Members take implicit values 0 to 4 in declaration order, so inserting or reordering a
    /// member changes the numbers the native side receives.
    /// </summary>
    public enum evreNia_LEDMode
    {
        LM_Static,
        LM_Breathe,
        LM_Circle,
        LM_Sleep,
        LM_Gradient
    }

    /// <summary>
    /// Values are explicit and leave gaps, so 1 and 2 belong to no member; None is -1, outside the
    /// range of the real values.
    /// </summary>
    public enum evreNia_LED_IC_VERSION
    {
        None = -1,
        LED1 = 0,
        LED1_1 = 3,
        LED2 = 4
    }

    public struct evreNia_LedData
    {
        /// <summary>
        /// ByValArray embeds seven elements directly inside the native struct instead of a pointer,
        /// so the managed array is copied into that fixed block when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public evreNia_Color[] colors;

        public uint colorCount;
        public evreNia_LEDMode ledMode;
        public int brightness;
        public int speed;
        public int version;
    }



    public struct evreNia_MemoryInfo
    {
        public uint Used;
        public uint totalMemory;
        public uint currentAvailableMemory;
        public uint AvailableMemory;
    }

    /// <summary>
    /// Several names alias one number, for example NV_I2C_SPEED_33, I2C_SPEED_33KHZ and
    /// NVAPI_I2C_SPEED_33KHZ are all 3, and Enum.ToString on such a value may return any of them,
    /// so compare numerically rather than by name.
    /// </summary>
    public enum evreNia_NV_I2C_SPEED
    {
        NVAPI_I2C_SPEED_DEFAULT = 0,
        NVAPI_I2C_SPEED_3KHZ = 1,
        NVAPI_I2C_SPEED_10KHZ = 2,
        NVAPI_I2C_SPEED_33KHZ = 3,
        NVAPI_I2C_SPEED_100KHZ = 4,
        NVAPI_I2C_SPEED_200KHZ = 5,
        NVAPI_I2C_SPEED_400KHZ = 6,
        NV_I2C_SPEED_10 = NVAPI_I2C_SPEED_10KHZ,
        NV_I2C_SPEED_33 = NVAPI_I2C_SPEED_33KHZ,
        NV_I2C_SPEED_64 = 7,
        NV_I2C_SPEED_100 = NVAPI_I2C_SPEED_100KHZ,
        I2C_SPEED_33KHZ = NVAPI_I2C_SPEED_33KHZ,
        I2C_SPEED_100KHZ = NVAPI_I2C_SPEED_100KHZ,
        I2C_SPEED_200KHZ = NVAPI_I2C_SPEED_200KHZ,
        I2C_SPEED_400KHZ = NVAPI_I2C_SPEED_400KHZ,
        NVAPI_I2C_SPEED_600KHZ = 8,
        NVAPI_I2C_SPEED_700KHZ = 9,
        NVAPI_I2C_SPEED_850KHZ = 10,
    }

    public struct evreNia_NvCardUtilization
    {
        public uint GPULoad;
        public uint MemoryControllerLoad;
        public uint VideoEngineLoad;
        public uint BusInterFaceLoad;
    }

    public struct evreNia_NvInfo
    {
        /// <summary>
        /// Each ByValTStr field is a 64-character inline buffer; longer strings are truncated when
        /// marshalled, and one character is taken by the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string GPUName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string MemorySize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string BusWidth;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string MemoryType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string BandWidth;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string GPUBaseClock;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string MemoryBaseClock;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string GPUOverClock;
        /// <summary>
        /// These two ints sit between the string buffers, so their position fixes the offsets of
        /// MemoryOverClock and every later field.
        /// </summary>
        public int GpuFreClockChangedValue;
        public int MemFreClockChangedValue;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string MemoryOverClock;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string DriverVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string BIOSVersion;
    }

    // ReSharper disable once InconsistentNaming
    public struct evreNia_PCIIdentifiers
    {
        public uint DeviceID;
        public uint subSystemId;
        public uint pRevisionId;
        public uint pExtDeviceId;
    }

    public struct evreNia_PowerInfo
    {
        public float powerLimitMin;
        public float powerLimitMax;
        public float powerLimitDefault;
        public float powerLimitCurrent;
        public float powerCurrent;
        public NV_GPU_CLIENT_POWER_POLICIES_POLICY_ID policyId;
        /// <summary>
        /// A bool field without MarshalAs marshals as a 4-byte Win32 BOOL, not as one byte.
        /// </summary>
        public bool isSupport;
    }

    public struct evreNia_PowerInfo1
    {
        public float powerLimitMinP;
        public float powerLimitMaxP;
        public float powerLimitDefaultP;
        public float powerLimitCurrentP;
        public float powerCurrentP;
        public float powerLimitMinmW;
        public float powerLimitMaxmW;
        public float powerLimitDefaultmW;
        public float powerLimitCurrentmW;
        public float powerCurrentmW;
        public NV_GPU_CLIENT_POWER_POLICIES_POLICY_ID policyId;
        public bool isSupport;
    }

    // ReSharper disable once InconsistentNaming
    public struct evreNia_ThermalLimitInfo
    {
        public int thermalLimitMin;

        public int thermalLimitMax;

        public int thermalLimitDefault;

        public int thermalLimitCurrent;

        /// <summary>
        /// Declared as a byte, so it occupies one byte in the native struct rather than the four a
        /// bool field would take.
        /// </summary>
        public byte preferAcoustics;

        public NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_ID policy;
        public bool isSupport;
    }

    public struct evreNia_ThermalInfo
    {
        // ReSharper disable once InconsistentNaming
        public int thermalMin;

        // ReSharper disable once InconsistentNaming
        public int thermalMax;

        // ReSharper disable once InconsistentNaming
        public int thermalCurrent;
    }
    

    public struct evreNia_VolInfo
    {
        public UInt32 maxVol;
        public UInt32 minVol;
        public UInt32 baseVol;
        public UInt32 defaultVol;

        public UInt32 targetVol;
        /// <summary>
        /// Marshals as a 4-byte Win32 BOOL, like the other isSupport fields.
        /// </summary>
        public bool isSupport;
    }
}
