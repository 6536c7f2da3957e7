/*
 * Adapts one notebook model to the IS1Pro contract. It turns the app's enum-based requests into
 * calls on the S1Pro26 instance held in sdk, and keeps the user's choices in two JSON config
 * persisters. Load must run first: it sets the SKU flags from HardwareStaticInfo.PCName, builds
 * the power, OSD and persister objects, reads the EC version and starts the keyboard-brightness
 * watcher, and most other members use what it creates. Apply and GetNotebookState move whole state
 * objects through the per-feature setters and getters. AddCustomHotkey binds keys that cycle
 * system modes and show OSD prompts, and changes reach listeners through OnNotebookStateChanged
 * and OnLEDConfigChanged.
 */
using evreNia.Notebook.Common;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Mappings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;

namespace evreNia.S1Pro
{
    /// <summary>
    /// Many public members catch every exception and return a fallback value. For those members, a
    /// failing hardware call shows up as a default state rather than a throw.
    /// </summary>
    public class S1ProAPI : IS1Pro
    {
        /// <summary>
        /// The lock is static, so it is shared by every instance, and concurrent Load calls on
        /// separate instances run one after another.
        /// </summary>
        private static readonly object _lockObject = new object();

        #region device support/config
        /// <summary>
        /// Set by Load when PCName is in the ultrabook mapping list. It changes how GetKeyBri reads
        /// the hardware level and which key strings AddCustomHotkey binds.
        /// </summary>
        private bool Is26SKU = false;
        /// <summary>
        /// Set by Load when PCName is in the two-mode mapping list. It switches mode conversion to
        /// the E14 mapping, limits the offered modes to two and hides the keyboard LED and auto-off
        /// features.
        /// </summary>
        private bool IsTwoSysMode = false;
        // Common 通知
        private S1ProKeyboardBriWatcher _keyBriWatcher;
        // Common 电源相关
        private NotebookPowerControl _powerControl;
        /// <summary>
        /// Load sets this inside the ComInvoker callback, after the watcher has started, not as
        /// soon as the lock is taken.
        /// </summary>
        public bool Loaded { get => _loaded; set => _loaded = value; }
        public IPowerControl PowerControl => _powerControl;
        // Common OSD 提示
        private NotebookOSDControl _osdControl;
        public IOSDControl OSDControl => _osdControl;
        /// <summary>
        /// Must be assigned before Load, which reads PCName from it.
        /// </summary>
        public HardwareStaticInfo HardwareStaticInfo { get; set; }
        public event EventHandler<NotebookConfig> OnNotebookStateChanged;
        public event EventHandler<NotebookFanConfig> OnFanConfigChanged;
        public event EventHandler<INotebookLEDConfig> OnLEDConfigChanged;
        public event EventHandler<NotebookHwInfo> OnHardwareMonitorChanged;
        // Common 配置项
        private ConfigPersister<NotebookConfig> _configPersister;
        /// <summary>
        /// Holds keyboard brightness, auto-off state and auto-off duration, kept apart from the
        /// system and battery settings in _configPersister.
        /// </summary>
        private ConfigPersister<NotebookLEDConfig> _ledConfigPersister;
        private S1Pro26 sdk;
        /// <summary>
        /// Stays "Unknown" until Load reads the EC. While it is empty or "Unknown",
        /// GetSupportedLEDAutoOff and GetSupportedHardwareMonitor report None.
        /// </summary>
        private string _ecVersion = "Unknown";
        private bool _loaded;
        #endregion

        /// <summary>
        /// Builds its own S1Pro26 for the machine. The other constructor takes one from the caller.
        /// </summary>
        public S1ProAPI()
        {
            sdk = new S1Pro26();
        }

        /// <summary>
        /// Runs on the given ACPI WMI access instead of the machine's.
        /// </summary>
        public S1ProAPI(S1Pro26 sdk)
        {
            this.sdk = sdk;
        }

        /// <summary>
        /// Runs Dispose at finalization, which unsubscribes the handlers and releases the watcher,
        /// power control and persisters.
        /// </summary>
        ~S1ProAPI()
        {
            Dispose();
        }

        #region device config
        /// <summary>
        /// Reads the stored start-charge percentage. Get receives the field's getter and setter and
        /// 95 as the default, and .Value unwraps the nullable result.
        /// </summary>
        private uint GetInitCharge()
        {
            return _configPersister.Get<uint?>(
                c => c.InitCharge,
                (c, v) => c.InitCharge = v,
                95
                ).Value;
        }

        /// <summary>
        /// Stop-charge counterpart with a default of 100. The 95/100 pair matches what
        /// SetBatteryChargeMode records for Full mode.
        /// </summary>
        private uint GetStopCharge()
        {
            return _configPersister.Get<uint?>(
                c => c.StopCharge,
                (c, v) => c.StopCharge = v,
                100
                ).Value;
        }
        /// <summary>
        /// The result is stored in _ecVersion during Load. An exception here propagates out of
        /// Load.
        /// </summary>
        private string GetEC()
        {
            return sdk.GetEcVersion();
        }
        /// <summary>
        /// Admits one power-event handler at a time.
        /// </summary>
        private readonly SemaphoreSlim sleepResumeLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Holds the direction of the last SetKeyBri change: true for up, false for down, null for
        /// unknown. Every keyboard-brightness event resets it to null in its finally block.
        /// </summary>
        private bool? isLowToHigh = null;
        #endregion

        #region 事件处理
        /// <summary>
        /// Handles the watcher's brightness-change event. It reads the level back from hardware,
        /// stores it, shows the matching OSD prompt and raises OnLEDConfigChanged.
        /// </summary>
        private void OnKeyBriEventOccurred(object sender, KeyBriArgs e)
        {
            try
            {
                uint bri = GetKeyBri();
                // The value returned by this Get is not used. The call passes GetSupportedBriMax's
                // value (2) as the fallback, and the Update below then writes the real level.
                _ledConfigPersister.Get(
                    x => x.KeyboardBrightness,
                    (x, v) => x.KeyboardBrightness = v,
                    GetSupportedBriMax(EnumLEDModule.Keyboard)
                );
                _ledConfigPersister?.Update(c =>
                {
                    c.KeyboardBrightness = bri;
                });
                // Level 0 shows the off prompt, 1 the high prompt and 2 the middle prompt. Any
                // other level shows no prompt but is still stored and reported.
                switch (bri)
                {
                    case 0:
                        OSDControl.NotifyHotKeyPressed(EnumOSDType.KeyBacklightOff);
                        break;
                    case 1:
                        OSDControl.NotifyHotKeyPressed(EnumOSDType.KeyBacklightHigh);
                        break;
                    case 2:
                        OSDControl.NotifyHotKeyPressed(EnumOSDType.KeyBacklightMiddle);
                        break;
                }
                // A nonzero level is reported with the single-colour aura. Level 0 leaves the aura
                // field unset.
                if (bri > 0)
                {
                    OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig { KeyboardBrightness = bri, KeyboardAuraMode = EnumAura.AURA_Single });
                }
                else
                {
                    OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig { KeyboardBrightness = bri });
                }
            }
            catch (Exception) { }
            finally { isLowToHigh = null; }
        }
        private void OnPowerStateChanged(object sender, PowerChangedEventArgs e)
        {
            // Waits up to 30 seconds for the lock and drops the event if it cannot get it. Release
            // happens only in finally, after a successful Wait.
            if (!sleepResumeLock.Wait(30000)) return;
            try
            {
                switch (e.Event)
                {
                    case EnumPowerEvent.Suspend:
                        break;
                    case EnumPowerEvent.Resume:
                        break;
                }
            }
            catch (Exception) { }
            finally { sleepResumeLock.Release(); }
        }
        #endregion

        /// <summary>
        /// Initializes the device once per instance. Loaded is checked under the lock, so a second
        /// call after setup has finished returns at once.
        /// </summary>
        public void Load()
        {
            try
            {
                lock (_lockObject)
                {
                    if (Loaded) return;
                    // The two list checks are independent, so a PCName found in both lists sets
                    // both flags.
                    if (NotebookMappings.Emdoor26UltraBooks.Contains(this.HardwareStaticInfo.PCName))
                    {
                        Is26SKU = true;
                    }
                    if (NotebookMappings.Emdoor26TwoSysMode.Contains(this.HardwareStaticInfo.PCName))
                    {
                        IsTwoSysMode = true;
                    }
                    // 电源检测
                    _powerControl = new NotebookPowerControl();
                    // osdcontrol 开启 掌机状态检测
                    _osdControl = new NotebookOSDControl();
                    // Power events are routed to OnPowerStateChanged. Dispose removes this
                    // subscription.
                    _powerControl.OnPowerStateChanged += OnPowerStateChanged;
                    // 配置持久化
                    _configPersister = new ConfigPersister<NotebookConfig>("S1ProConfig.json", "Configs", 500);
                    // Each persister owns its own JSON file in the Configs folder.
                    _ledConfigPersister = new ConfigPersister<NotebookLEDConfig>("S1ProLEDConfig.json", "Configs", 500);

                    new S1Pro26();
                    // Reads the EC version before the watcher starts.
                    _ecVersion = GetEC();
                    // 快捷键
                    ComInvoker.Invoke(() =>
                    {
                        // KeyBri
                        _keyBriWatcher = new S1ProKeyboardBriWatcher();
                        _keyBriWatcher.EventOccurred += OnKeyBriEventOccurred;
                        // Loaded becomes true only after the watcher's handler is attached and
                        // Start has been called.
                        _keyBriWatcher.Start();
                        Loaded = true;
                    }, false);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Applies only the fields that are present. For Custom charge mode, a missing InitCharge
        /// or StopCharge becomes 0. For example, Custom with no InitCharge and StopCharge 80 gives
        /// (0, 80), and MapToDiscreteValue rejects 0, so neither hardware nor config changes.
        /// </summary>
        public void Apply(NotebookState state)
        {
            try
            {
                if (state == null) return;
                if (state.NotebookConfig is NotebookConfig config)
                {
                    if (config.BatteryChargeMode != null)
                    {
                        SetBatteryChargeMode(config.BatteryChargeMode.Value, config.InitCharge ?? 0, config.StopCharge ?? 0);
                    }
                }
                if (state.NotebookLEDConfig is NotebookLEDConfig ledconfig)
                {
                    if (ledconfig.KeyboardBrightness != null)
                    {
                        // The brightness is sent as given. SetKeyBri itself does not check it
                        // against GetSupportedBriMax.
                        SetKeyBri(ledconfig.KeyboardBrightness.Value);
                    }
                    if (ledconfig.KeyboardLEDAutoOff != null)
                    {
                        // Uses 30 seconds when no duration is given. That is the first duration
                        // GetSupportedLEDAutoOff offers.
                        SetLEDAutoOff(EnumLEDModule.Keyboard, ledconfig.KeyboardLEDAutoOff.Value, ledconfig.KeyboardAutoOffTimeSpan ?? TimeSpan.FromSeconds(30));
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds the capability set from the Get* helpers. If any helper throws, an empty
        /// NotebookCapabilities is returned instead.
        /// </summary>
        public NotebookCapabilities GetNotebookCapabilities()
        {
            try
            {
                var caps = new NotebookCapabilities
                {
                    SupportedSysMode = GetSupportedSysMode(),
                    SupportedKeyboardLEDAutoOff = GetSupportedLEDAutoOff(EnumLEDModule.Keyboard, out TimeSpan[] timeSpans),
                    SupportedKeyboardAutoOffTimeSpans = timeSpans
                };
                // Both values depend on IsTwoSysMode, which Load sets.
                GetSupportedLED(out EnumLEDModule module, out EnumAura aura);
                caps.SupportedLEDModule = module;
                caps.SupportedKeyboardAura = aura;
                caps.SupportedBatteryChargeMode = GetSupportedBatteryChargeMode();
                GetSupportedBatteryChargeLevels(out uint[] initCharges, out uint[] stopCOharges);
                caps.InitCharges = initCharges;
                caps.StopCharges = stopCOharges;
                caps.MaxKeyboardBrightness = GetSupportedBriMax(EnumLEDModule.Keyboard);
                caps.SupportedHardwareMonitorCapability = GetSupportedHardwareMonitor();
                // The hotkey capability flags are fixed and do not depend on the SKU or the EC
                // version.
                caps.SupportedCommonHotkeyCapability = EnumCommonHotkeyCapablity.SupportCommonHotkeyOSD | EnumCommonHotkeyCapablity.SupportFanModeHotkeyAction | EnumCommonHotkeyCapablity.SupportTouchpadHotkeyAction | EnumCommonHotkeyCapablity.SupportCpuOCHotkeyAction;
                return caps;
            }
            catch (Exception) { return new NotebookCapabilities(); }
        }

        /// <summary>
        /// Combines hardware readings with persisted settings. Any exception yields an empty
        /// NotebookState.
        /// </summary>
        public NotebookState GetNotebookState()
        {
            try
            {
                var sysmode = GetSysMode();
                // Performance and Balance are reported according to the power source. On AC,
                // Balance is shown as Performance, and on battery, Performance is shown as
                // Balance, which matches GetSupportedSysMode offering only one of them at a time.
                if (sysmode == EnumSysMode.Performance || sysmode == EnumSysMode.Balance)
                {
                    bool isAc = PowerMonitor.IsACStatus();
                    // 变更档位
                    if (isAc && sysmode == EnumSysMode.Balance)
                    {
                        sysmode = EnumSysMode.Performance;
                    }
                    else if (!isAc && sysmode == EnumSysMode.Performance)
                    {
                        sysmode = EnumSysMode.Balance;
                    }
                }
                // The charge mode and thresholds come from the persisted config, not from the
                // hardware.
                var batterycharge = GetBatteryChargeMode(out uint initCharge, out uint stopCharge);
                // The brightness comes from the hardware, and the aura is derived from it:
                // AURA_Off at 0, AURA_Single otherwise.
                var kb = GetKeyBri();
                var autooff = GetLEDAutoOff(EnumLEDModule.Keyboard, out TimeSpan timeSpan);
                return new NotebookState
                {
                    NotebookConfig = new NotebookConfig
                    {
                        SysMode = sysmode,
                        BatteryChargeMode = batterycharge,
                        InitCharge = initCharge,
                        StopCharge = stopCharge
                    },
                    NotebookLEDConfig = new NotebookLEDConfig
                    {
                        KeyboardBrightness = kb,
                        KeyboardAuraMode = kb > 0 ? EnumAura.AURA_Single : EnumAura.AURA_Off,
                        KeyboardAutoOffTimeSpan = timeSpan,
                        KeyboardLEDAutoOff = autooff
                    }
                };
            }
            catch (Exception) { return new NotebookState(); }
        }
        #region 9 系统模式
        #region 配置
        /// <summary>
        /// Has no try block, so sdk errors reach the caller. GetNotebookState catches them, but the
        /// fan-key action relies on its own catch.
        /// </summary>
        public EnumSysMode GetSysMode()
        {
            return
                IsTwoSysMode ?
                S1ProEnum.ConvertSysMode_E14((uint)sdk.GetPowerPlanMode()) :
                S1ProEnum.ConvertSysMode((uint)sdk.GetPowerPlanMode());
        }
        /// <summary>
        /// Writes the hardware first, then the config. If the sdk call throws, the stored SysMode
        /// stays unchanged.
        /// </summary>
        public void SetSysMode(EnumSysMode mode)
        {
            try
            {
                sdk.SetPowerPlanMode((int)(IsTwoSysMode ? S1ProEnum.ConvertSysMode_E14(mode) : S1ProEnum.ConvertSysMode(mode)));
                _configPersister.Update(c =>
                {
                    c.SysMode = mode;
                });
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Offers either Performance or Balance depending on AC status. Two-mode SKUs add only
        /// UserDivert, and the others add Custom and Quiet.
        /// </summary>
        public EnumSysMode GetSupportedSysMode()
        {
            if (IsTwoSysMode)
            {
                if (PowerMonitor.IsACStatus()) return EnumSysMode.Performance | EnumSysMode.UserDivert;
                return EnumSysMode.Balance | EnumSysMode.UserDivert;
            }
            if (PowerMonitor.IsACStatus()) return EnumSysMode.Performance | EnumSysMode.Custom | EnumSysMode.Quiet;
            return EnumSysMode.Balance | EnumSysMode.Custom | EnumSysMode.Quiet;
        }
        #endregion
        #endregion

        #region 1 电池充电阈值
        #region 配置
        /// <summary>
        /// The out values are set to 95/100 before the try, so callers still get them if reading
        /// fails.
        /// </summary>
        public EnumBatteryChargeMode GetBatteryChargeMode(out uint initCharge, out uint stopCharge)
        {
            initCharge = 95;
            stopCharge = 100;
            try
            {
                initCharge = GetInitCharge();
                stopCharge = GetStopCharge();
                var mode = _configPersister.Get(
                    c => c.BatteryChargeMode,
                    (c, v) => { c.BatteryChargeMode = v; },
                    EnumBatteryChargeMode.Full
                );
                return mode.Value;
            }
            catch (Exception) { return EnumBatteryChargeMode.Full; }
        }
        /// <summary>
        /// Accepts only 40 to 100 and converts it to tenths using Math.Round's default to-even
        /// rounding. For example, 75 becomes 8, 85 becomes 8 and 95 becomes 10. On rejection,
        /// output keeps the raw input.
        /// </summary>
        private bool MapToDiscreteValue(uint input, out uint output)
        {
            output = input;
            if (input < 40 || input > 100) return false;
            output = (uint)Math.Round((double)input / 10);
            return true;
        }
        /// <summary>
        /// Custom sends the given thresholds in tenths, Balance uses fixed 70/80, and any other
        /// mode turns the limit off. The percentages are recorded in the config only if the
        /// hardware calls complete.
        /// </summary>
        public void SetBatteryChargeMode(EnumBatteryChargeMode mode, uint initCharge = 0, uint stopCharge = 0)
        {
            try
            {
                if (mode == EnumBatteryChargeMode.Custom)
                {
                    // Swaps reversed thresholds so the start value is never above the stop value.
                    // For example, (80, 60) becomes (60, 80) and is sent as 6 and 8.
                    if (stopCharge < initCharge)
                    {
                        var v = initCharge;
                        initCharge = stopCharge;
                        stopCharge = v;
                    }
                    // If either threshold is outside 40 to 100, the method returns before any
                    // hardware or config write.
                    if (!MapToDiscreteValue(initCharge, out uint init) || !MapToDiscreteValue(stopCharge, out uint stop))
                    {
                        // 不打断，而是通过 配置项 捕获后统一提示
                        return;
                    }
                    sdk.SetInitCharge((int)init);
                    sdk.SetStopCharge((int)stop);
                }
                else if (mode == EnumBatteryChargeMode.Balance)
                {
                    // The percentages recorded here correspond to the 7 and 8 tenths sent to the
                    // sdk.
                    initCharge = 70; stopCharge = 80;
                    sdk.SetInitCharge(7);
                    sdk.SetStopCharge(8);
                }
                else
                {
                    // Full and any other non-Custom, non-Balance mode disable the charge limit and
                    // record 95/100.
                    initCharge = 95; stopCharge = 100;
                    sdk.DisableFlexiCharge();
                }
                // The config stores percentages, not the tenths sent to the sdk.
                _configPersister.Update(c =>
                {
                    c.BatteryChargeMode = mode;
                    c.InitCharge = initCharge;
                    c.StopCharge = stopCharge;
                });
            }
            catch (Exception) { }
        }

        public EnumBatteryChargeMode GetSupportedBatteryChargeMode()
        {
            return EnumBatteryChargeMode.Balance | EnumBatteryChargeMode.Custom | EnumBatteryChargeMode.Full;
        }

        /// <summary>
        /// All listed values are multiples of 10 within 40 to 100, so each one passes
        /// MapToDiscreteValue without rounding.
        /// </summary>
        public void GetSupportedBatteryChargeLevels(out uint[] initCharges, out uint[] stopCharges)
        {
            initCharges = new uint[] { 40, 50, 60, 70, 80, 90 };
            stopCharges = new uint[] { 50, 60, 70, 80, 90, 100 };
        }
        #endregion
        #endregion

        #region 9 风扇
        #region 配置
        public void SetFanMode(EnumFanMode mode) { }
        public EnumFanMode GetFanMode() { return EnumFanMode.None; }
        public EnumFanMode GetSupportedFanMode()
        {
            return EnumFanMode.None;
        }
        #endregion

        public uint SetFanSpeed(uint cpuSpeed, uint gpuSpeed)
        {
            return 0u;
        }

        /// <summary>
        /// Only one fan reading is available, so the GPU speed is always 0.
        /// </summary>
        public void GetFanSpeed(out uint cpuSpeed, out uint gpuSpeed)
        {
            cpuSpeed = (uint)sdk.GetFanSpeed();
            gpuSpeed = 0;
        }
        #region GetCurrentFanSpeed获取实时的RPM
        /// <summary>
        /// A null or omitted speed reads the fan speed.
        /// </summary>
        public uint GetGpuFanDuty(uint? speed = null)
        {
            if (speed == null) { speed = GetGpufanSpeed(); }
            return CalculateFanDuty((uint)speed);
        }
        /// <summary>
        /// A null or omitted speed reads the CPU fan speed.
        /// </summary>
        public uint GetCpuFanDuty(uint? speed = null)
        {
            if (speed == null) { speed = GetCpufanSpeed(); }
            return CalculateFanDuty((uint)speed);
        }
        /// <summary>
        /// Converts RPM to a percentage of 6200 rounded to the nearest whole number and capped at
        /// 100. For example, 3100 gives 50, and 7000 gives 112.9, which becomes 113 and is then
        /// capped to 100.
        /// </summary>
        private uint CalculateFanDuty(uint speed)
        {
            var result = ((double)speed / 6200 * 100);
            result = Math.Round((double)result / 1);
            if (result < 0)
                return 0;
            else if (result > 100)
                return 100;
            return (uint)result;
        }
        #endregion

        /// <summary>
        /// Casts the sdk reading to uint without a range check.
        /// </summary>
        public uint GetCPUTem()
        {
            return (uint)sdk.GetCpuTemperature();
        }
        public uint GetGPUTem()
        {
            return 0;
        }

        public uint GetCpufanSpeed()
        {
            return (uint)sdk.GetFanSpeed();
        }

        public uint GetGpufanSpeed()
        {
            return 0;
        }
        #endregion
        #region 17 灯珠
        /// <summary>
        /// Maps the state to the sdk sleep code. Enabled_AlwaysOn always gives 4. For other states,
        /// 30, 60 and 120 seconds give 1, 2 and 3, and any other duration leaves 4. BatteryOnly
        /// gives 4 while on AC.
        /// </summary>
        private uint GetLEDAutoOffMode(EnumLEDAutoOff state, TimeSpan timeSpan)
        {
            uint mode = 4;
            if (state == EnumLEDAutoOff.Enabled_AlwaysOn)
            {
                mode = 4;
            }
            else
            {
                if (timeSpan == TimeSpan.FromSeconds(30))
                {
                    mode = 1;
                }
                else if (timeSpan == TimeSpan.FromSeconds(60))
                {
                    mode = 2;
                }
                else if (timeSpan == TimeSpan.FromSeconds(120))
                {
                    mode = 3;
                }
                if (state == EnumLEDAutoOff.BatteryOnly && PowerMonitor.IsACStatus()) mode = 4;
            }
            return mode;
        }

        /// <summary>
        /// Persists before calling the sdk, so the stored setting is kept even if the hardware call
        /// throws. Modules other than Keyboard are ignored.
        /// </summary>
        public void SetLEDAutoOff(EnumLEDModule device, EnumLEDAutoOff state, TimeSpan timeSpan)
        {
            try
            {
                if (device == EnumLEDModule.Keyboard)
                {
                    _ledConfigPersister.Update(c =>
                    {
                        c.KeyboardLEDAutoOff = state;
                        c.KeyboardAutoOffTimeSpan = timeSpan;
                    });
                    sdk.SetKeyboardBacklightSleepMode((int)GetLEDAutoOffMode(state, timeSpan));
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reads only the persisted setting. For modules other than Keyboard, it returns
        /// Enabled_AlwaysOn with a 20-second span, while the stored keyboard default is 30 seconds.
        /// </summary>
        public EnumLEDAutoOff GetLEDAutoOff(EnumLEDModule device, out TimeSpan timeSpan)
        {
            timeSpan = TimeSpan.FromSeconds(20);
            EnumLEDAutoOff state = EnumLEDAutoOff.Enabled_AlwaysOn;
            try
            {
                if (device == EnumLEDModule.Keyboard)
                {
                    state = _ledConfigPersister.Get(
                        c => c.KeyboardLEDAutoOff,
                        (c, v) => c.KeyboardLEDAutoOff = v,
                        EnumLEDAutoOff.Enabled_AlwaysOn
                    ).Value;
                    timeSpan = _ledConfigPersister.Get(
                        c => c.KeyboardAutoOffTimeSpan,
                        (c, v) => c.KeyboardAutoOffTimeSpan = v,
                        TimeSpan.FromSeconds(30)
                    ).Value;
                }
            }
            catch (Exception) { return EnumLEDAutoOff.Enabled_AlwaysOn; }
            return state;
        }

        /// <summary>
        /// timeSpans stays null whenever None is returned.
        /// </summary>
        public EnumLEDAutoOff GetSupportedLEDAutoOff(EnumLEDModule device, out TimeSpan[] timeSpans)
        {
            timeSpans = null;
            try
            {
                if (device == EnumLEDModule.Keyboard)
                {
                    if (string.IsNullOrEmpty(_ecVersion) || _ecVersion == "Unknown")
                        return EnumLEDAutoOff.None;
                    if (IsTwoSysMode)
                    {
                        return EnumLEDAutoOff.None;
                    }
                    timeSpans = new TimeSpan[] { TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(120) };
                    return EnumLEDAutoOff.Disable_AlwaysOff | EnumLEDAutoOff.Enabled_AlwaysOn;
                }
                return EnumLEDAutoOff.None;
            }
            catch (Exception) { return EnumLEDAutoOff.None; }
        }

        /// <summary>
        /// Records the direction in isLowToHigh by comparing the new level with the stored
        /// brightness (default 2), raises OnLEDConfigChanged, then writes the hardware. It does not
        /// update the LED persister; OnKeyBriEventOccurred writes the stored brightness.
        /// </summary>
        public void SetKeyBri(uint bri)
        {
            try
            {
                uint? current = _ledConfigPersister.Get<uint?>(
                    c => c.KeyboardBrightness,
                    (c, v) => c.KeyboardBrightness = v,
                    2
                );
                // If the stored value is null, both lifted comparisons are false and isLowToHigh
                // keeps its previous value.
                if (current > bri) isLowToHigh = false;
                else if (current < bri) isLowToHigh = true;
                if (bri > 0)
                {
                    OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig { KeyboardBrightness = bri, KeyboardAuraMode = EnumAura.AURA_Single });
                }
                else
                {
                    OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig { KeyboardBrightness = bri });
                }
                sdk.SetKeyboardBacklight((int)bri);

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Non-26 SKUs have 1 subtracted from the sdk value, for example 3 becomes 2. On 26 SKUs
        /// the value is used as read. Any exception returns 2.
        /// </summary>
        public uint GetKeyBri()
        {
            try
            {
                if (!Is26SKU)
                {
                    return (uint)(sdk.GetKeyboardBacklight() - 1);
                }
                else
                {
                    return (uint)sdk.GetKeyboardBacklight();
                }
            }
            catch (Exception) { }
            return 2;
        }

        /// <summary>
        /// Two-mode SKUs report no LED module and the default aura. The others report the keyboard
        /// with off and single-colour modes.
        /// </summary>
        public void GetSupportedLED(out EnumLEDModule supportedModule, out EnumAura supportedMode)
        {
            if (IsTwoSysMode)
            {
                supportedModule = EnumLEDModule.None;
                supportedMode = default(EnumAura);
                return;
            }
            supportedModule = EnumLEDModule.Keyboard;
            supportedMode = EnumAura.AURA_Off | EnumAura.AURA_Single;
        }
        /// <summary>
        /// Fixed at 2 for every module, so brightness levels run from 0 to 2.
        /// </summary>
        public uint GetSupportedBriMax(EnumLEDModule module)
        {
            return 2;
        }

        #endregion

        #region 资源释放
        /// <summary>
        /// The null checks cover an instance whose Load never ran. Handlers are removed before each
        /// object is disposed, so no event reaches a disposed component.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // 通知移除
                if (_keyBriWatcher != null)
                {
                    _keyBriWatcher.EventOccurred -= OnKeyBriEventOccurred;
                    _keyBriWatcher.Dispose();
                }
                if (_powerControl != null)
                {
                    _powerControl.OnPowerStateChanged -= OnPowerStateChanged;
                    _powerControl.Dispose();
                }
                _configPersister?.Dispose();
                _ledConfigPersister?.Dispose();
            }
            catch (Exception) { }
        }
        #endregion

        #region COMMON API
        /// <summary>
        /// Hardware readings are offered only once an EC version has been read.
        /// </summary>
        public EnumHardwareMonitorCapability GetSupportedHardwareMonitor()
        {
            if (string.IsNullOrEmpty(_ecVersion) || _ecVersion == "Unknown")
                return EnumHardwareMonitorCapability.None;
            return EnumHardwareMonitorCapability.CpuFanSpeed | EnumHardwareMonitorCapability.CpuTemperature;
        }
        #endregion

        /// <summary>
        /// Registers the common OSD actions, then the SKU-specific mode and fan keys and the media
        /// prompts. 26 SKUs use Control combinations in place of the plain function keys.
        /// </summary>
        public void AddCustomHotkey(IHotkeyBuilder builder, Dictionary<EnumOSDType, List<Func<HotkeyContext, Task>>> customHotkey)
        {
            builder.AddCommonHotkeyActions(OSDControl);
            string modecode = "F23";
            string fankey = "F16";
            if (Is26SKU)
            {
                modecode = "Control + F17";
                fankey = "Control + F16";
            }
            foreach (var hotkey in customHotkey)
            {
                // FanMode_Off entries are skipped. Only FanMode_SmartQuiet entries are bound: the
                // mode key first shows the prompt, then runs the caller's actions. Other entries
                // are ignored.
                if (hotkey.Key == EnumOSDType.FanMode_Off) continue;
                if (hotkey.Key == EnumOSDType.FanMode_SmartQuiet)
                {
                    builder.AddAsyncAction(modecode, async ctx =>
                    {
                        OSDControl.NotifyHotKeyPressed(EnumOSDType.FanMode_SmartQuiet);
                    });
                    builder.AddAsyncActions(modecode, hotkey.Value);
                }
            }

            // The fan key steps to the next system mode on a background task, then saves it,
            // reports it and shows it on the OSD.
            builder.AddAsyncAction(fankey, async ctx =>
            {
                await Task.Run(async () =>
                {
                    try
                    {
                        var mode = GetSysMode();
                        var list = PowerMonitor.IsACStatus()
                            ? new List<EnumSysMode> { EnumSysMode.Performance, EnumSysMode.Custom, EnumSysMode.Quiet }
                            : new List<EnumSysMode> { EnumSysMode.Balance, EnumSysMode.Custom, EnumSysMode.Quiet };

                        if (IsTwoSysMode)
                        {
                            // Two-mode SKUs replace Custom and Quiet with UserDivert, giving
                            // [Performance or Balance, UserDivert].
                            list.RemoveRange(1, 2);
                            list.Add(EnumSysMode.UserDivert);
                        }

                        var curIndex = list.IndexOf(mode);
                        // A current mode that is not in the list leaves the mode unchanged.
                        if (curIndex == -1)
                        {
                            return;
                        }

                        // Wraps around the list. For example, on AC Quiet is at index 2, (2 + 1) %
                        // 3 = 0, and the next mode is Performance.
                        mode = list[(curIndex + 1) % (IsTwoSysMode ? 2 : 3)];
                        SetSysMode(mode);
                        OnNotebookStateChanged?.Invoke(this, new NotebookConfig { SysMode = mode });
                        OSDControl.NotifySysModeHotKeyPressed(mode);
                    }
                    catch (Exception) { }
                });
            });
            // common hotkey 对于S1PRO，暂停播放，上一曲，下一曲使用源生快捷键处理，这里只做对应的OSD提示
            builder.AddAsyncAction("MediaPlayPause", async ctx =>
            {
                // Only the OSD prompt is shown here. Playback itself is left to the native media
                // keys.
                OSDControl.NotifyHotKeyPressed(EnumOSDType.MediaPlay);
            });
            builder.AddAsyncAction("MediaPreviousTrack", async ctx =>
            {
                OSDControl.NotifyHotKeyPressed(EnumOSDType.MediaPrevious);
            });
            builder.AddAsyncAction("MediaNextTrack", async ctx =>
            {
                OSDControl.NotifyHotKeyPressed(EnumOSDType.MediaNext);
            });
        }
    }
}
