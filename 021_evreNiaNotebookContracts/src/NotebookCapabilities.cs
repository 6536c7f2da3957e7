/*
 * Lists which features the current model supports, with one member per feature, so other code can
 * check support before offering or applying a setting. Most members are enum values. InitCharges
 * and StopCharges hold arrays of charge values, the color arrays list selectable ColorInfo
 * entries, and the maximum brightness members give upper limits. LEDExCapabilities holds one of
 * the extended LED capability classes, or null.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 用于描述当前机型支持的功能
    /// </summary>
    public class NotebookCapabilities
    {
        public EnumFanMode SupportedFanMode { get; set; }

        public EnumGPUMode SupportedGPUMode { get; set; }

        public EnumSysMode SupportedSysMode { get; set; }

        public EnumWinLock SupportedWinLock { get; set; }

        public EnumWin_FnSwap SupportedWin_FnSwap { get; set; }

        public EnumFnLock SupportedFnLock { get; set; }

        public EnumCamera SupportedCamera { get; set; }

        public EnumAirPlane SupportedAirPlane { get; set; }

        public EnumLEDModule SupportedLEDModule { get; set; }

        public EnumBatteryChargeMode SupportedBatteryChargeMode { get; set; }

        public uint[] InitCharges { get; set; }

        public uint[] StopCharges { get; set; }

        public EnumLEDAutoOff SupportedKeyboardLEDAutoOff { get; set; }

        public EnumLEDAutoOff SupportedLogoLEDAutoOff { get; set; }

        public TimeSpan[] SupportedKeyboardAutoOffTimeSpans { get; set; }

        public ColorInfo[] SupportedKeyboardColors { get; set; }

        public ColorInfo[] SupportedLogoColors { get; set; }

        public EnumAura SupportedKeyboardAura { get; set; }

        public EnumAura SupportedLogoAura { get; set; }

        public uint MaxKeyboardBrightness { get; set; }

        public uint MaxLogoBrightness { get; set; }

        /// <summary>
        /// This member and SupportedCommonHotkeyCapability are public fields rather than
        /// properties, so code that reflects over properties alone will not see them.
        /// </summary>
        public EnumHardwareMonitorCapability SupportedHardwareMonitorCapability;

        public bool IsSupportWaterCooling_26 { get; set; }

        public EnumCommonHotkeyCapablity SupportedCommonHotkeyCapability;

        /// <summary>
        /// Null until assigned. Otherwise it holds an ILEDExCapabilities implementation such as
        /// MultiZone_LightBarLEDCapabilities, PerkeyLEDCapabilities or Quanta_26LEDCapabilities.
        /// </summary>
        public ILEDExCapabilities LEDExCapabilities { get; set; }

        public EnumNVPower SupportedNVPower { get; set; }
    }
}
