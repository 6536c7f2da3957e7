/*
 * Groups the saved notebook settings into the general, fan and LED parts held by NotebookState.
 * The general and fan parts use nullable enums and numbers so values can stay unset. The LED part
 * is typed as INotebookLEDConfig, so it can hold NotebookLEDConfig, MultiZone_LightBarConfig,
 * PerkeyLEDConfig or Quanta_26LEDConfig. NotebookLEDExConfig keeps extra LED settings as string
 * key-value pairs.
 */
using System;
using System.Collections.Generic;

namespace evreNia.Notebook.Contracts
{
    public class NotebookConfig
    {
        public EnumGPUMode? GPUMode { get; set; }

        public EnumSysMode? SysMode { get; set; }

        public EnumWinLock? WinLock { get; set; }

        public EnumWin_FnSwap? Win_FnSwap { get; set; }

        public EnumFnLock? Fn_Lock { get; set; }

        public EnumCamera? Camera { get; set; }

        public EnumAirPlane? AirPlane { get; set; }

        public EnumNVPower? NVPower { get; set; }

        public EnumBatteryChargeMode? BatteryChargeMode { get; set; }

        public uint? InitCharge { get; set; }

        public uint? StopCharge { get; set; }

        public EnumScreenRefreshRateMode? ScreenRefreshRate { get; set; }
    }

    public class NotebookFanConfig
    {
        public EnumFanMode? FanMode { get; set; }

        /// <summary>
        /// Null until assigned. The two current curve Ids default to Guid.Empty.
        /// </summary>
        public List<CustomFanCurveInfo> FanCurves { get; set; }

        public Guid CurCpuCurveId { get; set; }

        public Guid CurGpuCurveId { get; set; }
    }

    public class NotebookLEDConfig : INotebookLEDConfig, INotebookLEDAutoOffConfig
    {
        public EnumAura? KeyboardAuraMode { get; set; }

        public EnumLEDAutoOff? KeyboardLEDAutoOff { get; set; }

        public TimeSpan? KeyboardAutoOffTimeSpan { get; set; }

        public ColorInfo KeyboardLEDColor { get; set; }

        public uint? KeyboardBrightness { get; set; }

        public EnumAura? LogoAuraMode { get; set; }

        public EnumLEDAutoOff? LogoLEDAutoOff { get; set; }

        public TimeSpan? LogoAutoOffTimeSpan { get; set; }

        public ColorInfo LogoLEDColor { get; set; }

        public uint? LogoBrightness { get; set; }
    }

    public class NotebookLEDExConfig
    {
        /// <summary>
        /// Starts as an empty dictionary. Keys compare ordinally and case-sensitively, and calling
        /// Add with a duplicate key throws ArgumentException.
        /// </summary>
        public Dictionary<string, string> ConfigMapping { get; set; } = new Dictionary<string, string>();
    }

    public class NotebookState
    {
        public NotebookConfig NotebookConfig { get; set; }

        public NotebookFanConfig NotebookFanConfig { get; set; }

        /// <summary>
        /// Code that reads this must check the runtime type to reach the fields of a specific LED
        /// config.
        /// </summary>
        public INotebookLEDConfig NotebookLEDConfig { get; set; }
    }
}
