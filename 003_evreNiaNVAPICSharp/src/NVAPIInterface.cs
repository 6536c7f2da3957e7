/*
 * Binds the functions exported by the evreNia.NVAPI native library through P/Invoke, one static
 * extern per entry point, and keeps no state of its own. GPU handles are IntPtr values of the kind
 * GetPhyGpuHandles writes into its array, and they are passed first to most calls. Data moves in
 * the structs and enums declared in the other two files. Read calls take them by ref so the native
 * side can fill them, while write calls take scalars or by-value structs. Most functions return
 * bool, but several return void and give no failure signal. No attribute sets CharSet or
 * CallingConvention, so ANSI strings and the default Winapi convention apply throughout.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace evreNia.NVAPI.CSharp
{
    internal class NVAPIInterface
    {
        /// <summary>
        /// GetPhyGpuHandles receives an array supplied by the caller. This constant is a limit the
        /// caller can allocate that array from.
        /// </summary>
        public const UInt32 MAX_PHYSICAL_GPUS = 64;
        /// <summary>
        /// Repeats the literal written in every DllImport attribute below. Changing this value
        /// alone rebinds nothing.
        /// </summary>
        public const string DllPath = @".\evreNia\evreNia.NVAPI.dll";

        #region nvapi接口
        /// <summary>
        /// The class records nothing about loading, so the caller must keep this result and decide
        /// whether later calls make sense.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_Load")]
        public static extern bool LoadNvApi();

        /// <summary>
        /// Returns void, so a failed unload cannot be detected here.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_Unload")]
        public static extern void UnloadNvApi();

        /// <summary>
        /// IntPtr[] is blittable, so the array is pinned and the native side writes handles
        /// straight into it. count is passed by ref, letting the native side read a value and write
        /// one back.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetPhyGpuHandles")]
        public static extern bool GetPhyGpuHandles(IntPtr[] physicalGPUs, ref UInt32 count);

        /// <summary>
        /// No buffer length is passed. The marshaler hands over a buffer sized to the
        /// StringBuilder's Capacity and copies the ANSI text back, so the caller must allocate
        /// enough capacity beforehand.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetGpuName")]
        public static extern bool GetGpuName(IntPtr hGpu, StringBuilder gpuName);

        /// <summary>
        /// Same capacity rule as GetGpuName.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetGpuId")]
        public static extern bool GetGpuId(IntPtr hGpu, StringBuilder gpuId);

        /// <summary>
        /// ledData is passed by value, so the native side gets a copy and nothing it changes comes
        /// back. isWriteToEEPROM is filled in as false at the call site when omitted.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_WriteToLED")]
        public static extern bool WriteToLED(IntPtr hGpu, evreNia_LedData ledData, bool isWriteToEEPROM = false);

        /// <summary>
        /// Passed by ref, so the struct is both sent and filled back.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_ReadFromLED")]
        public static extern bool ReadFromLED(IntPtr hGpu, ref evreNia_LedData ledData);

        /// <summary>
        /// pData is a blittable byte array pinned for the call. The native side learns the length
        /// only from nCount, which should not exceed pData.Length. speed defaults to
        /// NVAPI_I2C_SPEED_DEFAULT when omitted.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_WriteToi2c")]
        public static extern bool WriteToi2c(IntPtr hGpu, byte nAddr, byte nReg, int regCount, byte[] pData, UInt32 nCount, evreNia_NV_I2C_SPEED speed = evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_DEFAULT);

        /// <summary>
        /// Same shape as WriteToi2c. Because the array is pinned rather than copied, bytes the
        /// native side writes land directly in pData.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_ReadFromi2c")]
        public static extern bool ReadFromi2c(IntPtr hGpu, byte nAddr, byte nReg, int regCount, byte[] pData, UInt32 nCount, evreNia_NV_I2C_SPEED speed = evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_DEFAULT);

        /// <summary>
        /// Fills the 544-byte evreNia_BoardInfoOEM, which is made only of byte fields and has no
        /// padding.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetBoardInfoOEM")]
        public static extern bool GetBoardInfoOEM(IntPtr hGpu, ref evreNia_BoardInfoOEM boardInfoOEM);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetPCIIdentifiers")]
        public static extern bool GetPCIIdentifiers(IntPtr hGpu, ref evreNia_PCIIdentifiers pciIdentifiers);

        /// <summary>
        /// Fills the 152-byte evreNia_CardInfo, including the two fixed 64-byte name buffers.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetCardInfo")]
        public static extern bool GetCardInfo(IntPtr hGpu, ref evreNia_CardInfo cardInfo);

        /// <summary>
        /// Takes no handle. ssid has the same unsigned 32-bit type as evreNia_CardInfo.subSystemId,
        /// and the result comes back through the ref struct.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetCardProductsType")]
        public static extern bool GetCardProductsType(int gpuGen, uint ssid, ref evreNia_CardProductsType cardProductsType);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_RestoreAll")]
        public static extern bool RestoreAll(IntPtr hGpu);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_DumpUtilization")]
        public static extern bool DumpUtilization(IntPtr hGpu, ref evreNia_NvCardUtilization cardUtilization);

        /// <summary>
        /// Returns void, so there is no sign of whether the change took effect. The policy id uses
        /// the thermal-policy enum, not the power-policy one.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_ChangeTdpLimit")]
        public static extern void ChangeTdpLimit(IntPtr hGpu, NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_ID policyId, int bRemTdpLim);

        #endregion

        /// <summary>
        /// Needs no GPU handle. It takes by-value copies of the power and thermal-limit structs,
        /// the same types GetPowerInfo and GetThermalLimitInfo fill, and returns its result in
        /// temp.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_CalcLinkedPowerCap")]
        public static extern bool CalcLinkedPowerCap(evreNia_PowerInfo powerInfo, evreNia_ThermalLimitInfo thermalLimitInfo, float power, ref float temp);

        /// <summary>
        /// Mirror of CalcLinkedPowerCap: temp is the input and power receives the result.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_CalcLinkedTempCap")]
        public static extern bool CalcLinkedTempCap(evreNia_PowerInfo powerInfo, evreNia_ThermalLimitInfo thermalLimitInfo, float temp, ref float power);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetMemoryInfo")]
        public static extern bool GetMemoryInfo(IntPtr hGpu, ref evreNia_MemoryInfo memoryInfo);

        /// <summary>
        /// Void return. If the native side writes nothing, nvInfo keeps whatever the caller put in,
        /// so initialize it before the call.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetNvInfo")]
        public static extern void GetNvInfo(IntPtr hGpu, ref evreNia_NvInfo nvInfo);

        /// <summary>
        /// Single-cooler family, used together with SetFanLevel and RestoreFan. The struct is 44
        /// bytes.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetFanInfo")]
        public static extern bool GetFanInfo(IntPtr hGpu, ref evreNia_FanInfo fanInfo);

        /// <summary>
        /// fanMode uses the same encoding as evreNia_FanInfo.fanMode: 0 is automatic, 1 is custom.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_SetFanLevel")]
        public static extern bool SetFanLevel(IntPtr hGpu, int level, int fanMode);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_RestoreFan")]
        public static extern bool RestoreFan(IntPtr hGpu);

        /// <summary>
        /// The "1" variants handle multiple coolers through evreNia_FanInfoEx1; which family
        /// applies is reported in its fanType.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetFanInfo1")]
        public static extern bool GetFanInfo1(IntPtr hGpu, ref evreNia_FanInfoEx1 fanInfoEx1);

        /// <summary>
        /// Same level and mode as SetFanLevel, with coolerId selecting the target. PRIMARY, ID_1
        /// and COOLER_ID_1 are all 1, the same cooler as GPU_0.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_SetFanLevel1")]
        public static extern bool SetFanLevel1(IntPtr hGpu, int level, int fanMode, NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID coolerId);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_RestoreFan1")]
        public static extern bool RestoreFan1(IntPtr hGpu);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetPowerInfo")]
        public static extern bool GetPowerInfo(IntPtr hGpu, ref evreNia_PowerInfo powerInfo);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetPowerInfo1")]
        public static extern bool GetPowerInfo1(IntPtr hGpu, ref evreNia_PowerInfo1 powerInfo);

        /// <summary>
        /// policyId comes from NV_GPU_CLIENT_POWER_POLICIES_POLICY_ID, whose only member is 0.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_SetPowerCap")]
        public static extern bool SetPowerCap(IntPtr hGpu, NV_GPU_CLIENT_POWER_POLICIES_POLICY_ID policyId, float power);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetThermalLimitInfo")]
        public static extern bool GetThermalLimitInfo(IntPtr hGpu, ref evreNia_ThermalLimitInfo thermalLimitInfo);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetThermalInfo")]
        public static extern bool GetThermalInfo(IntPtr hGpu, ref evreNia_ThermalInfo thermalInfo);

        /// <summary>
        /// blpreferA is a bool parameter and marshals as a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_SetThermalCap")]
        public static extern bool SetThermalCap(IntPtr hGpu, NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_ID policyId, float temp, bool blpreferA);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_SetVoltages")]
        public static extern bool SetVoltages(IntPtr hGpu, int delta);

        /// <summary>
        /// The voltage comes back through the ref int. The bool return reports success.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetCurrentVoltages")]
        public static extern bool GetCurrentVoltages(IntPtr hGpu, ref int curVoltages);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetVoltageInfo")]
        public static extern bool GetVoltageInfo(IntPtr hGpu, ref evreNia_VolInfo volInfo);

        /// <summary>
        /// Percentage counterpart of SetVoltages. GetVolPercentageDelta reads the value back
        /// through a ref int.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_SetVolPercentageDelta")]
        public static extern bool SetVolPercentageDelta(IntPtr hGpu, int pctDelta);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetVolPercentageDelta")]
        public static extern bool GetVolPercentageDelta(IntPtr hGpu, ref int pctDelta);

        /// <summary>
        /// Void return, so the same initialization rule as GetNvInfo applies to boardTempInfo.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetBoardTempInfo")]
        public static extern void GetBoardTempInfo(IntPtr hGpu, ref evreNia_BoardTempInfo boardTempInfo);

        /// <summary>
        /// isDefaultClock marshals as a 4-byte BOOL. The same 12-byte clock struct also serves
        /// GetCurrentClock and GetNvCardClock.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetNvClock")]
        public static extern bool GetNvClock(IntPtr hGpu, ref evreNia_GpuAndMemoryClock clocks, bool isDefaultClock);

        /// <summary>
        /// Memory and GPU limits share evreNia_FrequenceLimit, whose isSupported flag travels with
        /// the three int frequencies.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetNvMemoryFrequencyLimit")]
        public static extern bool GetNvMemoryFrequencyLimit(IntPtr hGpu,ref evreNia_FrequenceLimit frequenceLimit);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetNvGPUFrequencyLimit")]
        public static extern bool GetNvGPUFrequencyLimit(IntPtr hGpu,ref evreNia_FrequenceLimit frequenceLimit);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_SetGpuOverClock")]
        public static extern bool SetGpuOverClock(IntPtr hGpu, int gpuOverClock);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_SetMemOverClock")]
        public static extern bool SetMemOverClock(IntPtr hGpu, int memOverClock);

        /// <summary>
        /// Void return. clocks keeps its prior contents if the native side writes nothing.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetCurrentClock")]
        public static extern void GetCurrentClock(IntPtr hGpu, ref evreNia_GpuAndMemoryClock clocks);

        /// <summary>
        /// type selects one of the three clock kinds. CLOCK_TYPE_NUM (3) is the count of kinds, not
        /// a kind.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetNvCardClock")]
        public static extern bool GetNvCardClock(IntPtr hGpu, ref evreNia_GpuAndMemoryClock clocks, NV_GPU_CLOCK_FREQUENCIES_CLOCK_TYPE type);

        /// <summary>
        /// Takes only the handle and answers directly through the bool return.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_IsTCCMode")]
        public static extern bool IsTCCMode(IntPtr hGpu);

        /// <summary>
        /// The entry point lacks the evreNia_NVAPI_ prefix used elsewhere, and renaming it to
        /// match would break the binding. Returns void.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "GetNvCardHistoryInfoMaxAndMin")]
        public static extern void GetNvCardHistoryInfoMaxAndMin(IntPtr hGpu, evreNia_HistoryInfoType type, ref evreNia_HistoryMaxAndMin historyMaxAndMin);

        /// <summary>
        /// The C# name drops the trailing 1 of the entry point, so trace it to the native export by
        /// EntryPoint, not by method name. The struct it fills holds three arbiter slots.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetFanArbiterInfo1")]
        public static extern bool evreNia_NVAPI_GetFanArbiterInfo(IntPtr hGpu, ref evreNia_FanArbitersInfo fanArbitersInfo);

        /// <summary>
        /// fanStopFeatureEnable is a UInt32 here, while evreNia_FanArbiterInfo reports the same
        /// setting as a bool.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_SetFanArbiterControl")]
        public static extern bool evreNia_NVAPI_SetFanArbiterControl(IntPtr hGpu, UInt32 fanIndex, UInt32 fanStopFeatureEnable);

        /// <summary>
        /// Fills four curve-adjust entries, 200 bytes in all, whatever count ends up holding.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_GetFanCurveAdjInfo")]
        public static extern bool evreNia_GetFanCurveAdjInfo(IntPtr hGpu, ref evreNia_FansCurveAdjInfo fansCurveAdjInfo);

        /// <summary>
        /// Passed by ref, so the native side can also write back into the 40-byte control block.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_SetFanCurve")]
        public static extern bool evreNia_SetFanCurve(IntPtr hGpu,ref evreNia_FanCurveAdjControl fanCurveAdjControl);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_RestoreFanCurve")]
        public static extern bool evreNia_NVAPI_RestoreFanCurve(IntPtr hGpu);

        /// <summary>
        /// freqMHz is unsigned here, while evreNia_FrequencyLockInfo reports frequencies as signed
        /// Int32.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_LockGPUFrequency")]
        public static extern bool evreNia_LockGPUFrequency(IntPtr hGpu, UInt32 freqMHz);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_LockMemFrequency")]
        public static extern bool evreNia_LockMemFrequency(IntPtr hGpu, UInt32 freqMHz);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_GetGPUFrequencyLockInfo")]
        public static extern bool evreNia_GetGPUFrequencyLockInfo(IntPtr hGpu, ref evreNia_FrequencyLockInfo frequencyLockInfo);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_GetMemFrequencyLockInfo")]
        public static extern bool evreNia_GetMemFrequencyLockInfo(IntPtr hGpu, ref evreNia_FrequencyLockInfo frequencyLockInfo);

        /// <summary>
        /// Takes only the handle and reports success through the bool return.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_ResetNVIllumZoneInfo")]
        public static extern bool evreNia_ResetNVIllumZoneInfo(IntPtr hGpu);

        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_GetNVIllumZoneInfo")]
        public static extern bool evreNia_GetNVIllumZoneInfo(IntPtr hGpu, ref IllumZonesInfo illumZonesInfo);

        /// <summary>
        /// [In] marks the array as input only. colorCount, passed separately, is the only length
        /// the native side receives, and each color is 5 bytes.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_SetNVIllumZoneColor")]
        public static extern bool evreNia_SetNVIllumZoneColor(IntPtr hGpu, [In] IllumZoneColor[] illumZoneColor, UInt32 colorCount);

        /// <summary>
        /// The bus and slot values come back through ref UInt32 rather than as return values. The
        /// bool reports success.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetBusId")]
        public static extern bool evreNia_NVAPI_GetBusId(IntPtr hGpu, ref UInt32 pBusId);
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetBusSlotId")]
        public static extern bool evreNia_NVAPI_GetBusSlotId(IntPtr hGpu, ref UInt32 pBusId);
        /// <summary>
        /// NV_GPU_BUS_TYPE marshals as a 4-byte int. A value outside 0 to 5 still arrives as an
        /// unnamed enum value.
        /// </summary>
        [DllImport(@".\evreNia\evreNia.NVAPI.dll", EntryPoint = "evreNia_NVAPI_GetBusType")]
        public static extern bool evreNia_NVAPI_GetBusType(IntPtr hGpu, ref NV_GPU_BUS_TYPE pBusType);
    }
}
