/*
 * NvCard wraps one physical NVIDIA GPU handle and forwards each query or setting to a static
 * NVAPIInterface method, always passing that stored handle first. EnumNvCard gets the handles from
 * the interface and builds one NvCard per handle. The constructor reads the name and ID once.
 * Every property getter calls into the interface again on each read, so values are live rather
 * than cached. The handle is the only per-instance state. The class never checks that LoadNVAPI
 * succeeded before other calls are made, and UnloadNVAPI is only forwarded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace evreNia.NVAPI.CSharp
{
    public class NvCard
    {
        /// <summary>
        /// Returns the interface's load result unchanged; no loaded flag is kept here, so repeated
        /// calls simply forward again.
        /// </summary>
        public static bool LoadNVAPI()
        {
            return NVAPIInterface.LoadNvApi();
        }

        public static void UnloadNVAPI()
        {
            NVAPIInterface.UnloadNvApi();    
        }


        /// <summary>
        /// Static because it needs no GPU handle; the result is written into cardProductsType
        /// through ref, and the bool reports success.
        /// </summary>
        public static bool GetCardProductsType(int gpuGen, uint ssid, ref evreNia_CardProductsType cardProductsType)
        {
            return NVAPIInterface.GetCardProductsType(gpuGen, ssid, ref cardProductsType);
        }

        /// <summary>
        /// Yields an empty list when GetPhyGpuHandles returns false or reports a count of zero.
        /// Otherwise it takes the first gpuCount slots in order; for example, a count of 2 builds
        /// cards from gpuHandles[0] and gpuHandles[1].
        /// </summary>
        public static List<NvCard> EnumNvCard()
        {
            List<NvCard> ret = new List<NvCard>();
            uint gpuCount = 0;
            // Fixed 64-slot buffer the interface fills; gpuCount is set by the same call and
            // decides how many slots are read.
            IntPtr[] gpuHandles = new IntPtr[64];
            if(NVAPIInterface.GetPhyGpuHandles(gpuHandles, ref gpuCount))
            {
                for(uint i = 0; i < gpuCount; i++)
                {
                    ret.Add(new NvCard(gpuHandles[i]));
                }
            }

            return ret;
        }
        
        /// <summary>
        /// Name and ID are fetched once into 64-character builders. The bool results of GetGpuName
        /// and GetGpuId are not checked, so a failed read still stores whatever the builder holds.
        /// </summary>
        public NvCard(IntPtr gpuHandle)
        {
            StringBuilder name = new StringBuilder(64);
            NVAPIInterface.GetGpuName(gpuHandle, name);
            Name = name.ToString();

            StringBuilder id = new StringBuilder(64);
            NVAPIInterface.GetGpuId(gpuHandle, id);
            ID = id.ToString();

            GPUHandle = gpuHandle;
        }


        /// <summary>
        /// Only assigned in the constructor; every instance member below passes it as the first
        /// argument to the interface.
        /// </summary>
        public IntPtr GPUHandle { get; private set; }
        public string Name { get; }

        public string ID { get; }

        /// <summary>
        /// Address, register, register count, buffer and byte count go to the interface as given;
        /// nothing is checked here, such as nCount against pData.Length.
        /// </summary>
        public bool WriteToi2c(byte nAddr, byte nReg, int regCount, byte[] pData, uint nCount, evreNia_NV_I2C_SPEED speed = evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_DEFAULT)
        {
            return NVAPIInterface.WriteToi2c(GPUHandle, nAddr, nReg, regCount, pData, nCount, speed);
        }

        /// <summary>
        /// Uses the same argument order as WriteToi2c; pData is the caller's array handed straight
        /// to the interface.
        /// </summary>
        public bool ReadFromi2c(byte nAddr, byte nReg, int regCount, byte[] pData, uint nCount, evreNia_NV_I2C_SPEED speed = evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_DEFAULT)
        {
            return NVAPIInterface.ReadFromi2c(GPUHandle, nAddr, nReg, regCount, pData, nCount, speed);
        }

        public bool GetBoardInfoOEM(ref evreNia_BoardInfoOEM boardInfoOEM)
        {
            return NVAPIInterface.GetBoardInfoOEM(GPUHandle, ref boardInfoOEM);
        }

        /// <summary>
        /// Like the other struct-valued getters below, this one ignores the interface's bool
        /// result. A failed read returns the freshly constructed struct, or whatever the call left
        /// in it.
        /// </summary>
        public evreNia_PCIIdentifiers PCIIdentifiers
        {
            get
            {
                evreNia_PCIIdentifiers pciIdentifiers = new evreNia_PCIIdentifiers();
                NVAPIInterface.GetPCIIdentifiers(GPUHandle, ref pciIdentifiers);
                return pciIdentifiers;
            }
        }
 
        public evreNia_CardInfo CardInfo
        {
            get
            {
                evreNia_CardInfo cardInfo = new evreNia_CardInfo();
                NVAPIInterface.GetCardInfo(GPUHandle, ref cardInfo);
                return cardInfo;
            }
        }

        /// <summary>
        /// The delta is forwarded unchanged; VolPercentageDelta below is a separate get/set path
        /// through different interface calls.
        /// </summary>
        public bool SetVoltages(int delta)
        {
            return NVAPIInterface.SetVoltages(GPUHandle, delta);
        }

        public bool RestoreAll()
        {
            return NVAPIInterface.RestoreAll(GPUHandle);
        }

        public evreNia_NvCardUtilization NvCardUtilization
        {
            get
            {
                evreNia_NvCardUtilization utilization = new evreNia_NvCardUtilization();
                NVAPIInterface.DumpUtilization(GPUHandle, ref utilization);
                return utilization;
            }
        }
        
        /// <summary>
        /// Returns void, so the interface's result is discarded and a failed change cannot be
        /// detected here.
        /// </summary>
        public void ChangeTdpLimit(NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_ID policyId, byte bRemTdpLim)
        {
            NVAPIInterface.ChangeTdpLimit(GPUHandle, policyId, bRemTdpLim);
        }

        /// <summary>
        /// Static because it only computes from snapshots passed in, such as those from the
        /// PowerInfo and ThermalLimitInfo getters; the derived temperature comes back through ref
        /// temp.
        /// </summary>
        public static bool CalcLinkedPowerCap(evreNia_PowerInfo powerInfo, evreNia_ThermalLimitInfo thermalLimitInfo, float power, ref float temp)
        {
           return NVAPIInterface.CalcLinkedPowerCap(powerInfo, thermalLimitInfo, power, ref temp);
        }
        /// <summary>
        /// Works the opposite way to CalcLinkedPowerCap: a temperature goes in and the linked power
        /// value comes back through ref power.
        /// </summary>
        public static bool CalcLinkedTempCap(evreNia_PowerInfo powerInfo, evreNia_ThermalLimitInfo thermalLimitInfo, float temp, ref float power)
        {
            return NVAPIInterface.CalcLinkedTempCap(powerInfo, thermalLimitInfo, temp, ref power);
        }

        /// <summary>
        /// Starts at 0 and returns it unchanged if the interface does not write the value.
        /// </summary>
        public int CurrentVoltages
        {
            get
            {
                int currentVoltages = 0;
                NVAPIInterface.GetCurrentVoltages(GPUHandle, ref currentVoltages);
                return currentVoltages;
            }
        }

        public evreNia_MemoryInfo MemoryInfo
        {
            get
            {
                evreNia_MemoryInfo memoryInfo = new evreNia_MemoryInfo();
                NVAPIInterface.GetMemoryInfo(GPUHandle, ref memoryInfo);
                return memoryInfo;
            }
        }

        /// <summary>
        /// DefaultClock and OverClock differ only in the flag passed to GetNvClock: true here,
        /// false in OverClock.
        /// </summary>
        public evreNia_GpuAndMemoryClock DefaultClock
        {
            get
            {
                evreNia_GpuAndMemoryClock clock = new evreNia_GpuAndMemoryClock();
                NVAPIInterface.GetNvClock(GPUHandle, ref clock, true);
                return clock;
            }
        }

        public evreNia_GpuAndMemoryClock OverClock
        {
            get
            {
                evreNia_GpuAndMemoryClock clock = new evreNia_GpuAndMemoryClock();
                NVAPIInterface.GetNvClock(GPUHandle, ref clock, false);
                return clock;
            }
        }

        /// <summary>
        /// Same call as DefaultClock and OverClock, but with a bool result. The default of false
        /// matches OverClock.
        /// </summary>
        public bool GetNvClock(ref evreNia_GpuAndMemoryClock clocks, bool isDefaultClock = false)
        {
            return NVAPIInterface.GetNvClock(GPUHandle, ref clocks, isDefaultClock);
        }


        /// <summary>
        /// Calls a different interface method from GPUFrequencyLimit, though both fill the same
        /// evreNia_FrequenceLimit type.
        /// </summary>
        public evreNia_FrequenceLimit MemoryFrequencyyLimit
        {
            get
            {
                evreNia_FrequenceLimit limit = new evreNia_FrequenceLimit();
                NVAPIInterface.GetNvMemoryFrequencyLimit(GPUHandle, ref limit);
                return limit;
            }
        }
      
    
        public evreNia_FrequenceLimit GPUFrequencyLimit
        {
            get
            {
                evreNia_FrequenceLimit limit = new evreNia_FrequenceLimit();
                NVAPIInterface.GetNvGPUFrequencyLimit(GPUHandle, ref limit);
                return limit;
            }
        }

        public evreNia_NvInfo NvInfo
        {
            get
            {
                evreNia_NvInfo nvInfo = new evreNia_NvInfo();
                NVAPIInterface.GetNvInfo(GPUHandle, ref nvInfo);
                return nvInfo;
            }
        }

        /// <summary>
        /// The offset value is forwarded as given; no range is checked at this layer.
        /// </summary>
        public bool SetGpuOverClock(int gpuOverClock)
        {
            return NVAPIInterface.SetGpuOverClock(GPUHandle, gpuOverClock);
        }

        public bool SetMemOverClock(int memOverClock)
        {
            return NVAPIInterface.SetMemOverClock(GPUHandle, memOverClock);
        }

        /// <summary>
        /// Filled by GetFanInfo; FanInfoEx1 below uses GetFanInfo1 and a different struct type.
        /// </summary>
        public evreNia_FanInfo FanInfo
        {
            get
            {
                evreNia_FanInfo fanInfo = new evreNia_FanInfo();
                NVAPIInterface.GetFanInfo(GPUHandle, ref fanInfo);
                return fanInfo;
            }
        }

        /// <summary>
        /// level and fanMode are forwarded as plain ints; their meaning and range are left to the
        /// interface.
        /// </summary>
        public bool SetFanLevel(int level, int fanMode)
        {
            return NVAPIInterface.SetFanLevel(GPUHandle, level, fanMode);
        }

        public bool RestoreFan()
        {
            return NVAPIInterface.RestoreFan(GPUHandle); 
        }

        public evreNia_FanInfoEx1 FanInfoEx1
        {
            get
            {
                evreNia_FanInfoEx1 fanInfo = new evreNia_FanInfoEx1();
                NVAPIInterface.GetFanInfo1(GPUHandle, ref fanInfo);
                return fanInfo;
            }
        }

        /// <summary>
        /// Like SetFanLevel, but with a coolerId that picks which cooler the level applies to.
        /// </summary>
        public bool SetFanLevel1(int level, int fanMode,NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID coolerId)
        {
            return NVAPIInterface.SetFanLevel1(GPUHandle, level, fanMode, coolerId);
        }


        public bool RestoreFan1()
        {
            return NVAPIInterface.RestoreFan1(GPUHandle);
        }

        public evreNia_PowerInfo PowerInfo
        {
            get 
            {
                evreNia_PowerInfo powerInfo = new evreNia_PowerInfo();
                NVAPIInterface.GetPowerInfo(GPUHandle, ref powerInfo);
                return powerInfo;
            }
        }

        /// <summary>
        /// Separate from PowerInfo: it calls GetPowerInfo1 and returns a different struct type.
        /// </summary>
        public evreNia_PowerInfo1 PowerInfo1
        {
            get
            {
                evreNia_PowerInfo1 powerInfo = new evreNia_PowerInfo1();
                NVAPIInterface.GetPowerInfo1(GPUHandle, ref powerInfo);
                return powerInfo;
            }
        }

        /// <summary>
        /// policyId picks which power policy the float cap is applied to.
        /// </summary>
        public bool SetPowerCap(NV_GPU_CLIENT_POWER_POLICIES_POLICY_ID policyId, float power)
        {
            return NVAPIInterface.SetPowerCap(GPUHandle, policyId, power);
        }

        public evreNia_ThermalLimitInfo ThermalLimitInfo
        {
            get
            {
                evreNia_ThermalLimitInfo thermalLimitInfo = new evreNia_ThermalLimitInfo();
                NVAPIInterface.GetThermalLimitInfo(GPUHandle, ref thermalLimitInfo);
                return thermalLimitInfo;
            }
        }
    
        public evreNia_ThermalInfo ThermalInfo
        {
            get
            {
                evreNia_ThermalInfo thermalInfo = new evreNia_ThermalInfo();
                NVAPIInterface.GetThermalInfo(GPUHandle, ref thermalInfo);
                return thermalInfo;
            }
        }

        /// <summary>
        /// blpreferA defaults to true and is passed through unchanged.
        /// </summary>
        public bool SetThermalCap(NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_ID policyId, float temp, bool blpreferA = true)
        {
            return NVAPIInterface.SetThermalCap(GPUHandle, policyId, temp, blpreferA);
        }

        public evreNia_VolInfo VolInfo
        {
            get
            {
                evreNia_VolInfo volInfo = new evreNia_VolInfo();
                NVAPIInterface.GetVoltageInfo(GPUHandle, ref volInfo);
                return volInfo;
            }
        }

        /// <summary>
        /// The getter returns 0 if the interface does not write the value. The setter discards the
        /// interface's result, so a rejected write is silent; a later read asks the interface again
        /// and may not return the value just set.
        /// </summary>
        public int VolPercentageDelta
        {
            get 
            {
                int delta = 0;
                NVAPIInterface.GetVolPercentageDelta(GPUHandle, ref delta);
                return delta;
            }

            set
            {
                NVAPIInterface.SetVolPercentageDelta(GPUHandle, value);
            }
        }
        /// <summary>
        /// Reads through GetCurrentClock, a different interface call from GetNvClock and
        /// GetNvCardClock, though all three fill evreNia_GpuAndMemoryClock.
        /// </summary>
        public evreNia_GpuAndMemoryClock GpuAndMemoryClock
        {
            get
            {
                evreNia_GpuAndMemoryClock clock = new evreNia_GpuAndMemoryClock();
                NVAPIInterface.GetCurrentClock(GPUHandle, ref clock);
                return clock;
            }
        }

        public evreNia_BoardTempInfo BoardTempInfo
        {
            get
            {
                evreNia_BoardTempInfo boardTempInfo = new evreNia_BoardTempInfo();
                NVAPIInterface.GetBoardTempInfo(GPUHandle, ref boardTempInfo);
                return boardTempInfo;
            }
        }

        /// <summary>
        /// Defaults to the current-frequency clock type, so it can read current clocks with a bool
        /// result, unlike the GpuAndMemoryClock getter.
        /// </summary>
        public bool GetNvCardClock(ref evreNia_GpuAndMemoryClock clocks, NV_GPU_CLOCK_FREQUENCIES_CLOCK_TYPE type = NV_GPU_CLOCK_FREQUENCIES_CLOCK_TYPE.NV_GPU_CLOCK_FREQUENCIES_CURRENT_FREQ)
        {
            return NVAPIInterface.GetNvCardClock(GPUHandle, ref clocks, type);
        }


        /// <summary>
        /// Expression-bodied, so each read queries the interface again.
        /// </summary>
        public bool IsTCCMode => NVAPIInterface.IsTCCMode(GPUHandle);
        /// <summary>
        /// Returns void; the interface's result is dropped, and historyMaxAndMin keeps whatever the
        /// call left in it.
        /// </summary>
        public void GetNvCardHistoryInfoMaxAndMin(evreNia_HistoryInfoType type, ref evreNia_HistoryMaxAndMin historyMaxAndMin)
        {
            NVAPIInterface.GetNvCardHistoryInfoMaxAndMin(GPUHandle, type, ref historyMaxAndMin);
        }


        public bool GetFanArbiterInfo(ref evreNia_FanArbitersInfo fanArbitersInfo)
        {
            return NVAPIInterface.evreNia_NVAPI_GetFanArbiterInfo(GPUHandle, ref fanArbitersInfo);
        }


        /// <summary>
        /// fanIndex picks the fan; fanStopFeatureEnable is a uint flag passed through unchanged.
        /// </summary>
        public bool SetFanArbiterControl(uint fanIndex, uint fanStopFeatureEnable)
        {
            return NVAPIInterface.evreNia_NVAPI_SetFanArbiterControl(GPUHandle, fanIndex, fanStopFeatureEnable);
        }
        public bool GetFanCurveAdjInfo(ref evreNia_FansCurveAdjInfo fansCurveAdjInfo)
        {
            return NVAPIInterface.evreNia_GetFanCurveAdjInfo(GPUHandle, ref fansCurveAdjInfo);
        }

        /// <summary>
        /// The struct is taken by value and handed to the interface by ref.
        /// </summary>
        public bool SetFanCurve([In]evreNia_FanCurveAdjControl fanCurveAdjControl)
        {
            return NVAPIInterface.evreNia_SetFanCurve(GPUHandle, ref fanCurveAdjControl);
        }


        /// <summary>
        /// Forwards to a restore call separate from RestoreFan and RestoreFan1.
        /// </summary>
        public bool RestoreFanCurve()
        {
            return NVAPIInterface.evreNia_NVAPI_RestoreFanCurve(GPUHandle);
        }
        /// <summary>
        /// The target frequency in MHz is forwarded unchanged; GetGPUFrequencyLockInfo reads back
        /// the resulting lock state.
        /// </summary>
        public bool LockGPUFrequency(uint freqMHz)
        {
            return NVAPIInterface.evreNia_LockGPUFrequency(GPUHandle, freqMHz);
        }
        /// <summary>
        /// Memory counterpart of LockGPUFrequency; GetMemFrequencyLockInfo reads its state back.
        /// </summary>
        public bool LockMemFrequency(uint freqMHz)
        {
            return NVAPIInterface.evreNia_LockMemFrequency(GPUHandle, freqMHz);
        }

        public bool GetGPUFrequencyLockInfo(ref evreNia_FrequencyLockInfo frequencyLockInfo)
        {
            return NVAPIInterface.evreNia_GetGPUFrequencyLockInfo(GPUHandle, ref frequencyLockInfo);
        }

        public bool GetMemFrequencyLockInfo(ref evreNia_FrequencyLockInfo frequencyLockInfo)
        {
            return NVAPIInterface.evreNia_GetMemFrequencyLockInfo(GPUHandle, ref frequencyLockInfo);
        }

        public bool GetNVIllumZoneInfo(ref IllumZonesInfo illumZonesInfo)
        {
            return NVAPIInterface.evreNia_GetNVIllumZoneInfo(GPUHandle, ref illumZonesInfo);
        }

        /// <summary>
        /// colorCount is passed separately and is not compared with illumZoneColors.Length here.
        /// </summary>
        public bool SetNVIllumZoneColor([In] IllumZoneColor[] illumZoneColors, uint colorCount)
        {
            return NVAPIInterface.evreNia_SetNVIllumZoneColor(GPUHandle, illumZoneColors, colorCount);
        }

        public bool ResetNVIllumZoneInfo()
        {
            return NVAPIInterface.evreNia_ResetNVIllumZoneInfo(GPUHandle);
        }

        /// <summary>
        /// Falls back to 0 if the interface does not write the bus number.
        /// </summary>
        public uint BusId
        {
            get
            {
                uint busId = 0;
                NVAPIInterface.evreNia_NVAPI_GetBusId(GPUHandle, ref busId);
                return busId;
            }
        }

        public uint BusSlotId
        {
            get
            {
                uint busSlotId = 0;
                NVAPIInterface.evreNia_NVAPI_GetBusSlotId(GPUHandle, ref busSlotId);
                return busSlotId;
            }
        }

        /// <summary>
        /// Starts at NVAPI_GPU_BUS_TYPE_UNDEFINED, so that value is returned when the query does
        /// not write a result.
        /// </summary>
        public NV_GPU_BUS_TYPE BusType
        {
            get
            {
                NV_GPU_BUS_TYPE busType = NV_GPU_BUS_TYPE.NVAPI_GPU_BUS_TYPE_UNDEFINED;
                NVAPIInterface.evreNia_NVAPI_GetBusType(GPUHandle, ref busType);
                return busType;
            }
        }

        /// <summary>
        /// isWriteToEEPROM defaults to false; the flag is forwarded as given.
        /// </summary>
        public bool WriteToLED(evreNia_LedData ledData, bool isWriteToEEPROM = false)
        {
            return NVAPIInterface.WriteToLED(GPUHandle, ledData, isWriteToEEPROM);
        }

        /// <summary>
        /// ledData is filled through ref; the bool reports whether the read succeeded.
        /// </summary>
        public bool ReadFromLED(ref evreNia_LedData ledData)
        {
            return NVAPIInterface.ReadFromLED(GPUHandle, ref ledData);
        }
    }
}
