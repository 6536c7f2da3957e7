/*
 * Controls one family of notebooks through WMI calls and an MCU interface: performance mode, fan
 * mode, GPU mode, battery charge limits, the Windows key lock, and the keyboard and ambient LEDs.
 * Load must run before anything else; it builds the power and OSD controls, three JSON-backed
 * config persisters and the WMI environment, then starts either a polling loop or the hotkey and
 * keyboard-hook watchers. Apply pushes a NotebookState onto hardware and persisters, and
 * GetNotebookState rebuilds one from hardware reads and persisted values. Hotkeys, keyboard-light
 * keys, polling and sleep/resume write changes to the persisters and raise the On…Changed events.
 * WMI calls share one static lock, and custom fan curves run in a SoftwareFanController that
 * UpdateBuffer feeds.
 */
using Central;
using Central.MCU;
using evreNia.Notebook.Common;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Mappings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using static Central.Win32;

namespace evreNia.N15_25
{
    /// <summary>
    /// Holds per-instance hardware state, but serializes its hardware calls through a static lock
    /// shared by every instance.
    /// </summary>
    public class N15_25API : IN15_25API
    {
        /// <summary>
        /// Raises keyboard-light status and value events; Load creates it in both of its branches,
        /// directly or through RegisterHotKeyWatcher.
        /// </summary>
        private KeyboardHook _keyboardLEDWatcher;
        /// <summary>
        /// Created only when system-mode polling is off; its WMI events carry performance and fan
        /// state that OnHotKeyWMIChanged compares against the persisted values.
        /// </summary>
        private MonitorHotKeyWmiWatcher _hotKeyWatcher;
        private NotebookPowerControl _powerControl;
        private NotebookOSDControl _osdControl;
        private ConfigPersister<NotebookConfig> _configPersister;
        private ConfigPersister<NotebookFanConfig> _fanConfigPersister;
        private ConfigPersister<NotebookLEDConfig> _ledConfigPersister;
        private bool _isDGPU;
        /// <summary>
        /// Static, so every instance shares it; it guards Load as well as the WMI wrappers, and
        /// Monitor re-entrancy lets the fan controller callbacks lock again inside SetFanFullMode
        /// and FanControlOpen.
        /// </summary>
        private static readonly object _lockObject = new object();
        /// <summary>
        /// Built once per type; the first entry is the fallback wherever a keyboard color is
        /// missing.
        /// </summary>
        private static readonly ColorInfo[] N15_25KeyboardColorInfos = CreateN15_25KeyboardColorInfos();
        private static readonly ColorInfo[] N15_25AmbientColorInfos = CreateN15_25AmbientColorInfos();
        /// <summary>
        /// Non-null only while custom fan curves are being driven; FullSpeed and Standard dispose
        /// it, and Custom or SetCustomFan create it on demand.
        /// </summary>
        private SoftwareFanController _softwareFanController;

        /// <summary>
        /// Snapshot of the keyboard light taken at Load and on light-off, used to restore aura and
        /// brightness when the light is switched back on.
        /// </summary>
        private ColorInfo _lastKeyboardColor;
        private EnumAura _lastAura;
        private uint _lastKeyboardBri = 100;
        /// <summary>
        /// The polling loop's cancellation source and task; sleep clears both, so resume can tell
        /// the loop has to be restarted.
        /// </summary>
        private CancellationTokenSource _pollingSysModeCts;
        private Task _pollingSysModeTask;
        private bool _isPollingSysMode;
        /// <summary>
        /// Delay between polling passes in milliseconds, taken from the common config with 500 as
        /// the default.
        /// </summary>
        private int _pollingSysModeInterval;
        /// <summary>
        /// Set on sleep when the fan was in Custom mode, and consumed on resume to bring custom
        /// control back.
        /// </summary>
        private bool isCustomBeforeSleep;
        /// <summary>
        /// Lets only one sleep or resume handler run at a time.
        /// </summary>
        private readonly SemaphoreSlim sleepResumeLock = new(1, 1);
        /// <summary>
        /// Raised and cleared by the fan controller's second and third callbacks; while raised, the
        /// polling loop leaves the controller alone.
        /// </summary>
        private bool _isCustomFanSafeMode;

        public bool Loaded { get; set; }
        public IPowerControl PowerControl => _powerControl;
        public IOSDControl OSDControl => _osdControl;
        public HardwareStaticInfo HardwareStaticInfo { get; set; }

        #region 事件声明
        public event EventHandler<NotebookConfig> OnNotebookStateChanged;
        public event EventHandler<NotebookFanConfig> OnFanConfigChanged;
        public event EventHandler<INotebookLEDConfig> OnLEDConfigChanged;
        public event EventHandler<NotebookHwInfo> OnHardwareMonitorChanged;
        #endregion

        public N15_25API()
        {

        }

        /// <summary>
        /// Runs the same cleanup as an explicit Dispose call.
        /// </summary>
        ~N15_25API()
        {
            Dispose();
        }

        /// <summary>
        /// For any command other than 0x00 or 0x01, first sends 0x01 with the same color and level,
        /// then the requested command. For example, command 0x03 becomes 0x01 followed by 0x03.
        /// Every call ends by asking the MCU to save the light status.
        /// </summary>
        private void LightSwitch(uint region, byte device_Command, byte R, byte G, byte B, byte L)
        {
            if (device_Command != 0x00 && device_Command != 0x01)
                MCUControl.LightSwitch(region, 0x01, R, G, B, L);
            MCUControl.LightSwitch(region, device_Command, R, G, B, L);
            SaveLightStatus();
        }

        /// <summary>
        /// Region 0 is switched off unconditionally. Region 1 is switched off only when ambient
        /// LEDs are supported. GetSupportedLED throws when HardwareStaticInfo is null, and that
        /// exception is swallowed here after region 0 is already off.
        /// </summary>
        private void TurnOffLEDOnSleep()
        {
            try
            {
                MCUControl.LightSwitch(0, (byte)EnumLEDMode.OFF, 0x00, 0x00, 0x00, 0x00);
                GetSupportedLED(out var light_Device, out var light_Mode);
                if (light_Device.HasFlag(EnumLEDModule.Ambient))
                    MCUControl.LightSwitch(1, (byte)EnumLEDMode.OFF, 0x00, 0x00, 0x00, 0x00);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Each private WMI wrapper takes the static lock so that fan, USB and setup calls never
        /// overlap another WMI call from this class.
        /// </summary>
        private uint FanControlOpen(bool flag)
        {
            lock (_lockObject)
            {
                return Wmi.FanControlOpen(flag);
            }
        }

        private uint SetFanFullMode(bool flag)
        {
            lock (_lockObject)
            {
                return Wmi.SetFanFullMode(flag);
            }
        }

        private uint GetFanFullMode()
        {
            lock (_lockObject)
            {
                return Wmi.GetFanFullMode();
            }
        }

        private uint SetUSBCharging(bool flag)
        {
            lock (_lockObject)
            {
                return Wmi.SetUSBCharging(flag);
            }
        }

        private uint GetUSBCharging()
        {
            lock (_lockObject)
            {
                return Wmi.GetUSBCharging();
            }
        }

        private uint SetAirplaneMode()
        {
            lock (_lockObject)
            {
                return Wmi.SetAirplaneMode();
            }
        }

        private void RestoreSetup()
        {
            lock (_lockObject)
            {
                Wmi.RestoreSetup();
            }
        }

        /// <summary>
        /// Applies each part only when present, in this order: config, fan, LEDs, then a polling
        /// restart. An exception anywhere skips the remaining parts without any report.
        /// </summary>
        public void Apply(NotebookState state)
        {
            try
            {
                if (state == null) return;
                if (state.NotebookConfig != null)
                {
                    var x = state.NotebookConfig;
                    if (x.WinLock != null)
                        SetWinLock(x.WinLock.Value);
                    // A missing InitCharge or StopCharge is passed as 0; only UserDefined sends
                    // these values to hardware, and every mode persists them.
                    if (x.BatteryChargeMode != null)
                        SetBatteryChargeMode(x.BatteryChargeMode.Value, x.InitCharge ?? 0, x.StopCharge ?? 0);
                }

                if (state.NotebookFanConfig != null)
                {
                    if (state.NotebookFanConfig.FanMode is { } fanMode)
                    {
                        // A stored IsSessionEndWithCustomFan flag overrides the requested mode
                        // with Custom once. The flag is cleared and listeners are told about the
                        // forced mode before it is applied.
                        if (Const.CommonConfig.Value.Get(c => c.IsSessionEndWithCustomFan, (c, v) => c.IsSessionEndWithCustomFan = v, false))
                        {
                            fanMode = EnumFanMode.Custom;

                            Const.CommonConfig.Value.Set<bool>((c, v) => c.IsSessionEndWithCustomFan = v, false);

                            OnFanConfigChanged?.Invoke(this, new NotebookFanConfig { FanMode = fanMode });
                        }
                        // SetFanMode also persists the mode; for Custom it starts the controller
                        // from the persisted selected curves.
                        SetFanMode(fanMode);
                        // Both curves must be found by id; otherwise the controller keeps the
                        // curves SetFanModeCustom loaded.
                        if (fanMode == EnumFanMode.Custom && state.NotebookFanConfig.FanCurves != null)
                        {
                            CustomFanCurveInfo cpuFanInfo = state.NotebookFanConfig.FanCurves.Find(x => x.Id == state.NotebookFanConfig.CurCpuCurveId);
                            CustomFanCurveInfo gpuFanInfo = state.NotebookFanConfig.FanCurves.Find(x => x.Id == state.NotebookFanConfig.CurGpuCurveId);
                            // SetCustomFan updates the running controller's curves, or creates and
                            // starts a new one if none exists.
                            if (cpuFanInfo != null && gpuFanInfo != null)
                            {
                                SetCustomFan(new List<CustomFanCurveInfo>() {
                                    cpuFanInfo, gpuFanInfo
                                });
                            }
                        }
                    }

                }

                // A group is written only when at least one of its three fields is set; missing
                // fields default to Breath, the first table color and brightness 100.
                if (state.NotebookLEDConfig is NotebookLEDConfig ledConfig)
                {
                    if (ledConfig.KeyboardAuraMode != null || ledConfig.KeyboardLEDColor != null || ledConfig.KeyboardBrightness != null)
                    {
                        var enumAura = ledConfig.KeyboardAuraMode ?? EnumAura.Breath;
                        var color = ledConfig.KeyboardLEDColor ?? GetN15_25KeyboardColorInfos().First();
                        var bri = ledConfig.KeyboardBrightness ?? 100;
                        SetSimpleColorLED(EnumLEDModule.Keyboard, enumAura, bri, color);
                    }

                    if (ledConfig.LogoAuraMode != null || ledConfig.LogoLEDColor != null || ledConfig.LogoBrightness != null)
                    {
                        var enumAura = ledConfig.LogoAuraMode ?? EnumAura.Breath;
                        var color = ledConfig.LogoLEDColor ?? GetN15_25AmbientColorInfos().First();
                        var bri = ledConfig.LogoBrightness ?? 100;
                        SetSimpleColorLED(EnumLEDModule.Ambient, enumAura, bri, color);
                    }
                    // A missing time span defaults to 20 seconds, which is only persisted.
                    if (ledConfig.KeyboardLEDAutoOff != null)
                    {
                        SetLEDAutoOff(EnumLEDModule.Keyboard, ledConfig.KeyboardLEDAutoOff.Value, ledConfig.KeyboardAutoOffTimeSpan != null ? ledConfig.KeyboardAutoOffTimeSpan.Value : TimeSpan.FromSeconds(20));
                    }
                }

                // Null arguments make the polling restart read the current system and fan modes as
                // its baselines.
                if (_isPollingSysMode)
                {
                    StartSysModePolling(null, null);
                }
            }
            catch (Exception ex)
            {
                return;
            }
        }

        /// <summary>
        /// Any exception returns an empty capability set; a null HardwareStaticInfo also ends here,
        /// because GetSupportedLED throws.
        /// </summary>
        public NotebookCapabilities GetNotebookCapabilities()
        {
            try
            {
                var o = new NotebookCapabilities
                {
                    SupportedSysMode = GetSupportedSysMode(),
                    SupportedFanMode = GetSupportedFanMode(),
                    SupportedGPUMode = GetSupportedGPUMode(),
                    SupportedWinLock = GetSupportedWinLock()
                };

                GetSupportedLED(out var libModule, out var libMode);
                o.SupportedLEDModule = libModule;
                o.SupportedKeyboardAura = libMode;
                // The keyboard and the logo report the same set of aura modes.
                o.SupportedLogoAura = libMode;

                o.SupportedBatteryChargeMode = GetSupportedBatteryChargeMode();
                GetSupportedBatteryChargeLevels(out uint[] initCharges, out uint[] stopCharges);
                o.InitCharges = initCharges;
                o.StopCharges = stopCharges;

                o.SupportedKeyboardLEDAutoOff = GetSupportedLEDAutoOff(EnumLEDModule.Keyboard, out TimeSpan[] timeSpans);
                o.SupportedKeyboardAutoOffTimeSpans = timeSpans;
                o.MaxKeyboardBrightness = GetSupportedBriMax(EnumLEDModule.Keyboard);
                o.SupportedKeyboardColors = GetN15_25KeyboardColorInfos();

                o.MaxLogoBrightness = GetSupportedBriMax(EnumLEDModule.Ambient);
                o.SupportedLogoColors = GetN15_25AmbientColorInfos();

                o.SupportedHardwareMonitorCapability = GetSupportedHardwareMonitor();
                o.SupportedCommonHotkeyCapability = EnumCommonHotkeyCapablity.FanMode | EnumCommonHotkeyCapablity.KeyboardLight | EnumCommonHotkeyCapablity.SysMode | EnumCommonHotkeyCapablity.MediaControl;
                return o;
            }
            catch (Exception ex)
            {
                return new NotebookCapabilities();
            }
        }

        /// <summary>
        /// System, GPU and fan modes come from WMI and keyboard brightness from the MCU; the
        /// Windows-key lock, charge settings, colors, auras and logo brightness come from the
        /// persisters. Any failure returns an empty state.
        /// </summary>
        public NotebookState GetNotebookState()
        {
            try
            {
                var sysMode = GetSysMode();
                var gpuMode = GetGPUMode();
                // Caches the GPU mode read on each state query.
                _cachedGPUMode = gpuMode;
                var winLock = GetWinLock();
                var batteryChargeMode = GetBatteryChargeMode(out uint initCharge, out uint stopCharge);
                var fanMode = GetFanMode();
                var keyboardLightAura = GetSimpleColorLED(EnumLEDModule.Keyboard, out uint keyboardBrightness, out var keyboardColor);
                var keyboardLightLEDAutoOff = GetLEDAutoOff(EnumLEDModule.Keyboard, out var ledAutoOffTimeSpan);
                var logoLightAura = GetSimpleColorLED(EnumLEDModule.Ambient, out uint logoBrightness, out var logoColor);
                var state = new NotebookState
                {
                    NotebookConfig = new NotebookConfig
                    {
                        SysMode = sysMode,
                        GPUMode = gpuMode,
                        WinLock = winLock,
                        BatteryChargeMode = batteryChargeMode,
                        InitCharge = initCharge,
                        StopCharge = stopCharge
                    },
                    NotebookFanConfig = new NotebookFanConfig { FanMode = fanMode },
                    NotebookLEDConfig = new NotebookLEDConfig
                    {
                        KeyboardLEDColor = keyboardColor,
                        KeyboardAuraMode = keyboardLightAura,
                        KeyboardBrightness = keyboardBrightness,
                        KeyboardLEDAutoOff = keyboardLightLEDAutoOff,
                        KeyboardAutoOffTimeSpan = ledAutoOffTimeSpan,

                        LogoLEDColor = logoColor,

                        LogoAuraMode = logoLightAura,
                        LogoBrightness = logoBrightness,
                    }
                };

                return state;
            }
            catch (Exception ex)
            {
                return new NotebookState();
            }
        }

        /// <summary>
        /// Picks the restart routine by a substring of the SSID hex string, testing the cases in
        /// the order written. 810C is matched case-insensitively. An SSID matching no case, or an
        /// empty one, leaves the machine running.
        /// </summary>
        private void RestartComputer(string ssid)
        {
            if (!string.IsNullOrEmpty(ssid))
            {
                if (ssid.Contains("8102"))
                {
                    Win32.RestartComputer(@"evreNia\Notebook\NotebookSDK\N15_25\FPT\FPTW64_8102.exe");
                }
                else if (ssid.Contains("8105"))
                {
                    Win32.RestartComputer(@"evreNia\Notebook\NotebookSDK\N15_25\FPT\FPTW64_8105.exe");
                }
                else if (ssid.ToUpper().Contains("810C") || ssid.Contains("8111"))
                {
                    // Forces an immediate restart: -f closes applications, -r restarts, and -t 0
                    // removes the delay.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "shutdown.exe",
                        Arguments = "-f -r -t 0",
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    });
                }
                else if (ssid.Contains("8106"))
                {
                    Win32.RestartComputer(@"evreNia\Notebook\NotebookSDK\N15_25\FPT\FPTW64.exe");
                }
                else if (ssid.Contains("8113"))
                {
                    Win32.RestartComputer(@"evreNia\Notebook\NotebookSDK\N15_25\FPT\FPTW64_8113.exe");
                }
            }
        }

        /// <summary>
        /// Eleven entries, each a name and two colors; the LED calls send the entry's SDKColor to
        /// the MCU.
        /// </summary>
        private static ColorInfo[] CreateN15_25KeyboardColorInfos() => new ColorInfo[]
        {
            new ColorInfo("Default Blue", Color.FromArgb(255, 113, 226, 209), Color.FromArgb(255, 113, 226, 209)),
            new ColorInfo("White", Color.White, Color.FromArgb(255, 255, 201, 164)),
            new ColorInfo("Red", Color.Red, Color.Red),
            new ColorInfo("Orange", Color.Orange, Color.FromArgb(255, 255, 35, 0)),
            new ColorInfo("Yellow", Color.Yellow, Color.FromArgb(255, 255, 166, 0)),
            new ColorInfo("YellowGreen",Color.FromArgb(255, 173, 255, 47), Color.FromArgb(255, 194, 255, 0)),
            new ColorInfo("Green", Color.FromArgb(255, 0, 200, 0), Color.Green),
            new ColorInfo("Blue", Color.Blue, Color.Blue),
            new ColorInfo("Violet",Color.Violet, Color.FromArgb(255, 255, 20, 255)),
            new ColorInfo("Purple",Color.Purple, Color.Purple),
            new ColorInfo("Pink",Color.FromArgb(255, 255, 20, 147),Color.FromArgb(255, 255, 0, 50)),
        };

        private ColorInfo[] GetN15_25KeyboardColorInfos()
        {
            return N15_25KeyboardColorInfos;
        }

        /// <summary>
        /// Same names and order as the keyboard table, with some second colors different.
        /// </summary>
        private static ColorInfo[] CreateN15_25AmbientColorInfos() => new ColorInfo[]
        {
            new ColorInfo("Default Blue", Color.FromArgb(255, 113, 226, 209), Color.FromArgb(255, 65, 215, 90)),
            new ColorInfo("White", Color.White, Color.FromArgb(255, 255, 255, 90)),
            new ColorInfo("Red", Color.Red, Color.Red),
            new ColorInfo("Orange", Color.Orange, Color.FromArgb(255, 255, 85, 0)),
            new ColorInfo("Yellow", Color.Yellow, Color.FromArgb(255, 255, 255, 0)),
            new ColorInfo("YellowGreen",Color.FromArgb(255, 173, 255, 47), Color.FromArgb(255, 194, 255, 0)),
            new ColorInfo("Green", Color.FromArgb(255, 0, 200, 0), Color.Green),
            new ColorInfo("Blue", Color.Blue, Color.Blue),
            new ColorInfo("Violet",Color.Violet, Color.FromArgb(255, 255, 20, 255)),
            new ColorInfo("Purple",Color.Purple, Color.Purple),
            new ColorInfo("Pink",Color.FromArgb(255, 255, 20, 147),Color.FromArgb(255, 255, 0, 50))
        };

        private ColorInfo[] GetN15_25AmbientColorInfos()
        {
            return N15_25AmbientColorInfos;
        }

        private void SaveLightStatus() => MCUControl.SaveLightStatus();

        private void SetLightDefault() => MCUControl.SetLightDefault();

        /// <summary>
        /// Reuses an existing WMI watcher but always builds a new keyboard hook; returns false if
        /// any step throws.
        /// </summary>
        private bool RegisterHotKeyWatcher()
        {
            try
            {
                if (_hotKeyWatcher == null)
                    _hotKeyWatcher = new MonitorHotKeyWmiWatcher();
                _hotKeyWatcher.HotKeyWMIChanged += OnHotKeyWMIChanged;
                _hotKeyWatcher.StartWatching();

                _keyboardLEDWatcher = new KeyboardHook();
                _keyboardLEDWatcher.KeyLightStatusChanged += OnKeyLightStatusChanged;
                _keyboardLEDWatcher.KeyLightValueChanged += OnKeyLightValueChanged;
                _keyboardLEDWatcher.StartHook();
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Forwards the on/off flag to the MCU, then saves the light status there.
        /// </summary>
        public void AutoCloselight(bool open)
        {
            MCUControl.AutoCloselight(open);
            SaveLightStatus();
        }

        /// <summary>
        /// Builds the fan mode from the event with FullSpeed taking precedence over Custom, which
        /// takes precedence over Standard. For example, IsFanControl and FanFullMode both true give
        /// FullSpeed. Both modes are compared with persisted values rather than hardware reads.
        /// </summary>
        private void OnHotKeyWMIChanged(object sender, MonitorHotKeyWMIEvent e)
        {
            var curFanMode = EnumFanMode.Standard;
            if (e.IsFanControl)
                curFanMode = EnumFanMode.Custom;
            if (e.FanFullMode)
                curFanMode = EnumFanMode.FullSpeed;
            EnumSysMode curSysMode = N15_25Enum.ConvertSysMode(e.Performance);
            var preSysMode = _configPersister.Get(c => c.SysMode, (c, v) => c.SysMode = v, EnumSysMode.Balance);
            var preFanMode = _fanConfigPersister.Get(c => c.FanMode, (c, v) => c.FanMode = v, EnumFanMode.Standard);

            // On a change, the OSD shows the new system mode, listeners are notified and the
            // persister is updated, in that order.
            if (preSysMode != curSysMode)
            {
                OSDControl.NotifySysModeHotKeyPressed(curSysMode);
                OnNotebookStateChanged?.Invoke(this, new NotebookConfig
                {
                    SysMode = curSysMode
                });
                _configPersister.Update(x => x.SysMode = curSysMode);
            }

            if (preFanMode != curFanMode)
            {
                // A move to a non-Custom mode calls SetFanMode only while a software controller
                // exists, so the controller is disposed and hardware reset; otherwise the firmware
                // change stands as is.
                if (curFanMode != EnumFanMode.Custom)
                {
                    if (_softwareFanController != null)
                        SetFanMode(curFanMode);
                }

                // Custom shows the FanNormal OSD as well; only FullSpeed gets its own one.
                OSDControl.NotifyHotKeyPressed(curFanMode == EnumFanMode.FullSpeed ? EnumOSDType.FanFullSpeed : EnumOSDType.FanNormal, null);
                OnFanConfigChanged?.Invoke(this, new NotebookFanConfig { FanMode = curFanMode });
                _fanConfigPersister.Update(x => x.FanMode = curFanMode);
            }
        }

        /// <summary>
        /// When the MCU reports the light off, the current aura and MCU brightness are saved before
        /// Static and 0 are persisted. When it is on again, the saved values come back, with Static
        /// replaced by Breath and 0 by 100, so a restore never lands on a dark state. Failures are
        /// swallowed.
        /// </summary>
        private void OnKeyLightStatusChanged()
        {
            try
            {
                var status = GetKeyBriStatus();
                var aura = EnumAura.Breath;
                uint bri = 100;
                if (!status)
                {
                    aura = GetSimpleColorLED(EnumLEDModule.Keyboard, out bri, out var color);
                    _lastAura = aura;
                    _lastKeyboardBri = bri;
                    aura = EnumAura.Static;
                    bri = 0;
                    _ledConfigPersister.Update(c =>
                    {
                        c.KeyboardAuraMode = aura;
                        c.KeyboardBrightness = 0;
                    });
                }
                else
                {
                    aura = _lastAura;
                    bri = _lastKeyboardBri;
                    if (aura == EnumAura.Static)
                        aura = EnumAura.Breath;
                    if (bri == 0)
                        bri = 100;
                    _ledConfigPersister.Update(c =>
                    {
                        c.KeyboardAuraMode = aura;
                        c.KeyboardBrightness = bri;
                    });
                }

                OSDControl.NotifyHotKeyPressed(status ? EnumOSDType.KeyboardLightMax : EnumOSDType.KeyboardLightMin, null);
                OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig
                {
                    KeyboardAuraMode = aura,
                    KeyboardBrightness = bri,
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Compares the persisted brightness with the new MCU reading to pick the OSD. For example,
        /// 0 to 40 shows Max, 40 to 0 shows Min, 40 to 70 shows Up and 70 to 40 shows Down. Equal
        /// non-zero values count as Up.
        /// </summary>
        private void OnKeyLightValueChanged()
        {
            var pre = _ledConfigPersister.Config.KeyboardBrightness ?? 0;

            var curStatus = GetSimpleColorLED(EnumLEDModule.Keyboard, out uint keyboardBrightness, out var keyboardColor);
            _ledConfigPersister?.Update(c => { c.KeyboardBrightness = keyboardBrightness; });

            // pre is unsigned, so the second test is met whenever the new brightness is 0,
            // including 0 to 0.
            if (pre == 0 && keyboardBrightness > 0)
                OSDControl.NotifyHotKeyPressed(EnumOSDType.KeyboardLightMax, null);
            else if (pre >= 0 && keyboardBrightness <= 0)
                OSDControl.NotifyHotKeyPressed(EnumOSDType.KeyboardLightMin, null);
            else
                OSDControl.NotifyHotKeyPressed(pre <= keyboardBrightness ? EnumOSDType.KeyboardLightUp : EnumOSDType.KeyboardLightDown, null);

            OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig
            {
                KeyboardBrightness = keyboardBrightness,
                KeyboardAuraMode = keyboardBrightness > 0 ? curStatus : EnumAura.Static,
            });

            _lastKeyboardBri = keyboardBrightness;
        }

        /// <summary>
        /// 电源状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPowerStateChanged(object sender, PowerChangedEventArgs e)
        {
            // Waits up to 30 seconds for a running handler; if it does not finish in time, this
            // event is dropped, and the return before try means nothing is released.
            if (!sleepResumeLock.Wait(30000))
                return;
            try
            {
                // On resume, re-sends both LED regions from the persisted aura and color. Keyboard
                // brightness comes from the MCU and the logo brightness from the persister.
                if (e.Event == EnumPowerEvent.Resume)
                {
                    var sw = Stopwatch.StartNew();
                    EnumAura curKeyAura = GetSimpleColorLED(EnumLEDModule.Keyboard, out uint curKeyBri, out var curKeyColor);
                    SetSimpleColorLED(EnumLEDModule.Keyboard, curKeyAura, curKeyBri, curKeyColor);
                    GetSupportedLED(out var light_Device, out var light_Mode);
                    if (light_Device.HasFlag(EnumLEDModule.Ambient))
                    {
                        curKeyAura = GetSimpleColorLED(EnumLEDModule.Ambient, out curKeyBri, out curKeyColor);
                        SetSimpleColorLED(EnumLEDModule.Ambient, curKeyAura, curKeyBri, curKeyColor);
                    }
                    
                    var curFanMode = GetFanMode();
                    // Custom is restored only when it was active before sleep and the hardware
                    // does not already report it; the flag is cleared either way.
                    if (isCustomBeforeSleep && curFanMode != EnumFanMode.Custom)
                    {
                        isCustomBeforeSleep = false;
                        curFanMode = EnumFanMode.Custom;
                        SetFanMode(EnumFanMode.Custom);
                        SetFanModeCustom();
                    }
                    isCustomBeforeSleep = false;

                    _fanConfigPersister.Update(c => c.FanMode = curFanMode);

                    OnFanConfigChanged?.Invoke(this, new NotebookFanConfig { FanMode = curFanMode });

                    // Re-applies the system mode the hardware reports, so the WMI setting is
                    // written again after wake.
                    var curSysMode = GetSysMode();
                    SetSysMode(curSysMode);
                    // The sleep branch nulled the task, so a polling instance restarts here with
                    // the modes just read as baselines.
                    if (_isPollingSysMode && _pollingSysModeTask == null)
                        StartSysModePolling(curSysMode, curFanMode);
                }
                else if (e.Event == EnumPowerEvent.Sleep)
                {
                    // Stops polling first, so the loop cannot report the LED and fan changes made
                    // for sleep.
                    var sw = Stopwatch.StartNew();
                    if (_pollingSysModeCts != null)
                    {
                        _pollingSysModeCts.Cancel();
                        _pollingSysModeCts.Dispose();
                        _pollingSysModeCts = null;
                        _pollingSysModeCts = null;
                        _pollingSysModeTask = null;
                    }
                    TurnOffLEDOnSleep();
                    // The switch to Standard disposes the controller and persists Standard; resume
                    // restores Custom from isCustomBeforeSleep.
                    if (GetFanMode() == EnumFanMode.Custom)
                    {
                        isCustomBeforeSleep = true;
                        SetFanMode(EnumFanMode.Standard);
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                sleepResumeLock.Release();
            }
        }

        private uint GetKeyBrightness() => MCUControl.GetKeyBrightness();

        private bool GetKeyBriStatus() => MCUControl.KeyLightStatus();

        public uint GetGpuFanDuty(uint? speed = null)
        {
            // A null or omitted speed reads the fan from hardware.
            speed ??= GetGpufanSpeed();
            return CalculateFanDuty(speed.Value);
        }

        public uint GetCpuFanDuty(uint? speed = null)
        {
            speed ??= GetCpufanSpeed();
            return CalculateFanDuty(speed.Value);
        }

        /// <summary>
        /// Maps RPM to percent against a 5500 RPM top, rounded and capped. For example, 2750 gives
        /// 50, and 6000 gives 109.09, which rounds to 109 and is capped at 100.
        /// </summary>
        public uint CalculateFanDuty(uint speed)
        {
            double fanDuty = (double)speed / 5500 * 100;
            fanDuty = Math.Round(fanDuty);
            if (fanDuty < 0)
                return 0;
            else if (fanDuty > 100)
                return 100;
            return (uint)fanDuty;
        }

        /// <summary>
        /// Converts a percentage back to RPM on the same 5500 scale. For example, 40 gives 2200 and
        /// 120 gives 6600, capped to 5500. A result of 0 returns 100 instead.
        /// </summary>
        public uint CalculateFanSpeed(uint duty)
        {
            uint speed = (uint)Math.Round((double)duty / 100 * 5500);
            if (speed <= 0)
                return 100;
            if (speed > 5500)
                return 5500;
            return speed;
        }

        public uint GetKeyBri()
        {
            return GetKeyBrightness();
        }

        /// <summary>
        /// Keeps the persisted aura and color and only changes brightness. The 0–100 value is
        /// scaled to 0–255 by integer math, so 50 gives 127 and 100 gives 255.
        /// </summary>
        public void SetKeyBri(uint bri)
        {
            var enumAura = _ledConfigPersister.Get(c => c.KeyboardAuraMode, (c, v) => c.KeyboardAuraMode = v, EnumAura.Breath).Value;
            var color = _ledConfigPersister.Get(c => c.KeyboardLEDColor, (c, v) => c.KeyboardLEDColor = v, GetN15_25KeyboardColorInfos().First());
            byte curMode = N15_25Enum.ConvertLEDMode(enumAura);

            _lastKeyboardBri = bri;
            _ledConfigPersister.Update(c => { c.KeyboardBrightness = bri; });
            byte l = (byte)(bri * 255 / 100);
            LightSwitch(0, curMode, color.SDKColor.R, color.SDKColor.G, color.SDKColor.B, l);
        }

        /// <summary>
        /// Returns early once Loaded is set, all under the static lock; Loaded is set last, so a
        /// failed load can be retried. HardwareStaticInfo must be set beforehand because its PCName
        /// is read here. Exceptions propagate to the caller.
        /// </summary>
        public void Load()
        {
            try
            {
                lock (_lockObject)
                {
                    if (Loaded)
                        return;
                    // Drops any earlier power control and persisters before new ones are created.
                    DisposePowerControlAndPersisters();
                    _powerControl = new NotebookPowerControl();
                    _osdControl = new NotebookOSDControl();
                    _powerControl.OnPowerStateChanged += OnPowerStateChanged;

                    // Each config lives in its own JSON file in the Configs folder.
                    _configPersister = new ConfigPersister<NotebookConfig>("N15_25Config.json", "Configs", 500);
                    _fanConfigPersister = new ConfigPersister<NotebookFanConfig>("N15_25FanConfig.json", "Configs", 500);
                    _ledConfigPersister = new ConfigPersister<NotebookLEDConfig>("N15_25LEDConfig.json", "Configs", 500);

                    Wmi.InitializeEnvironment();

                    _isDGPU = GetGPUMode() == EnumGPUMode.dGPU;

                    var matchKey = NotebookMappings.MatchKey(HardwareStaticInfo.PCName);
                    var isPollingModel = !string.IsNullOrEmpty(NotebookMappings.BYDPollingSysMode.FirstOrDefault(key => key.Equals(matchKey)));

                    // Polling needs both a model listed in BYDPollingSysMode and the common config
                    // flag, which defaults to on.
                    _isPollingSysMode = isPollingModel && Const.CommonConfig.Value.Get(c => c.IsPollingSysMode, (c, v) => c.IsPollingSysMode = v, true);
                    _pollingSysModeInterval = Const.CommonConfig.Value.Get(c => c.PollingSysModeInterval, (c, v) => c.PollingSysModeInterval = v, 500);

                    // In polling mode only the keyboard hook is installed, because the loop itself
                    // detects system and fan mode changes; otherwise the WMI hotkey watcher is
                    // registered as well.
                    if (_isPollingSysMode)
                    {
                        ComInvoker.Invoke(() =>
                        {
                            _keyboardLEDWatcher = new KeyboardHook();
                            _keyboardLEDWatcher.KeyLightStatusChanged += OnKeyLightStatusChanged;
                            _keyboardLEDWatcher.KeyLightValueChanged += OnKeyLightValueChanged;
                            _keyboardLEDWatcher.StartHook();
                        }, true);
                    }
                    else
                    {
                        ComInvoker.Invoke(() =>
                        {
                            RegisterHotKeyWatcher();
                        }, true);
                    }

                    // 初始化记录灯效
                    var enumAura = GetSimpleColorLED(EnumLEDModule.Keyboard, out uint bri, out var color);
                    _lastKeyboardColor = color;
                    _lastAura = enumAura;
                    _lastKeyboardBri = bri;

                    Loaded = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns Balance if the WMI read or the conversion throws.
        /// </summary>
        public EnumSysMode GetSysMode()
        {
            try
            {
                uint performance;
                lock (_lockObject)
                {
                    performance = Central.Wmi.GetPerformanceMode();
                }
                return N15_25Enum.ConvertSysMode(performance);
            }
            catch (Exception ex)
            {
                return EnumSysMode.Balance;
            }
        }

        /// <summary>
        /// Nothing is persisted here. While polling runs, the loop's baseline moves to the new
        /// mode, so this change is not reported again as a hotkey press.
        /// </summary>
        public void SetSysMode(EnumSysMode mode)
        {
            try
            {
                lock (_lockObject)
                {
                    Central.Wmi.SetPerformanceMode((int)N15_25Enum.ConvertSysMode(mode));
                }
                if (_pollingSysModeTask != null)
                {
                    _lastPolledSysMode = mode;
                }
            }
            catch (Exception ex)
            {
            }
        }

        public EnumSysMode GetSupportedSysMode()
        {
            try
            {
                return EnumSysMode.Silent | EnumSysMode.Balance | EnumSysMode.Turbo;
            }
            catch (Exception ex)
            {
                return EnumSysMode.none;
            }
        }

        /// <summary>
        /// Reads persisted values only, not hardware. The out values are 70 and 80 until replaced,
        /// and they keep those values when none is returned.
        /// </summary>
        public EnumBatteryChargeMode GetBatteryChargeMode(out uint initCharge, out uint stopCharge)
        {
            initCharge = 70;
            stopCharge = 80;

            try
            {
                var mode = _configPersister.Get(c => c.BatteryChargeMode, (c, v) => c.BatteryChargeMode = v, EnumBatteryChargeMode.FastCharge).Value;
                initCharge = _configPersister.Get<uint?>(c => c.InitCharge, (c, v) => c.InitCharge = v, 70).Value;
                stopCharge = _configPersister.Get<uint?>(c => c.StopCharge, (c, v) => c.StopCharge = v, 80).Value;
                return mode;
            }
            catch (Exception ex)
            {
                return EnumBatteryChargeMode.none;
            }
        }

        /// <summary>
        /// FastCharge only turns optimization off and leaves the limits. BalanceCharge forces 70
        /// and 80 whatever was passed. UserDefined sends the arguments cast to byte. Any other mode
        /// makes no WMI call, but every mode is persisted afterwards outside the lock.
        /// </summary>
        public void SetBatteryChargeMode(EnumBatteryChargeMode mode, uint initCharge = 0, uint stopCharge = 0)
        {
            try
            {
                lock (_lockObject)
                {
                    if (mode == EnumBatteryChargeMode.FastCharge)
                    {
                        Central.Wmi.ChargingOptimize(false);
                    }
                    else if (mode == EnumBatteryChargeMode.BalanceCharge)
                    {
                        Central.Wmi.ChargingOptimize(true);
                        Central.Wmi.SetBatteryMin(70);
                        Central.Wmi.SetBatteryMax(80);
                        initCharge = 70;
                        stopCharge = 80;
                    }
                    else if (mode == EnumBatteryChargeMode.UserDefined)
                    {
                        Central.Wmi.ChargingOptimize(true);
                        Central.Wmi.SetBatteryMin((byte)initCharge);
                        Central.Wmi.SetBatteryMax((byte)stopCharge);
                    }
                }
                _configPersister.Update(c =>
                {
                    c.BatteryChargeMode = mode;
                    c.InitCharge = initCharge;
                    c.StopCharge = stopCharge;
                });
            }
            catch (Exception ex)
            {
            }
        }

        public EnumBatteryChargeMode GetSupportedBatteryChargeMode()
        {
            return EnumBatteryChargeMode.FastCharge | EnumBatteryChargeMode.BalanceCharge | EnumBatteryChargeMode.UserDefined;
        }

        public void GetSupportedBatteryChargeLevels(out uint[] initCharges, out uint[] stopCharges)
        {
            // Six levels each; every stop level is the matching start level plus 10.
            initCharges = new uint[] { 40, 50, 60, 70, 80, 90 };
            stopCharges = new uint[] { 50, 60, 70, 80, 90, 100 };
        }

        public void GetFanSpeed(out uint cpuFanSpeed, out uint gpuFanSpeed)
        {
            cpuFanSpeed = GetCpufanSpeed();
            gpuFanSpeed = GetGpufanSpeed();
        }

        /// <summary>
        /// Returns 0 if the WMI call throws.
        /// </summary>
        public uint SetFanSpeed(uint cpuFanSpeed, uint gpuFanSpeed)
        {
            try
            {
                lock (_lockObject)
                {
                    return Central.Wmi.SetFanSpeed(cpuFanSpeed, gpuFanSpeed);
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// The full-speed flag is checked first, so FullSpeed wins even when fan control is also
        /// open. Any failure reads as Standard.
        /// </summary>
        public EnumFanMode GetFanMode()
        {
            try
            {
                if (GetFanFullMode() == 1)
                {
                    return EnumFanMode.FullSpeed;
                }

                var isOpen = false;
                lock (_lockObject)
                {
                    isOpen = Central.Wmi.GetFanControlStatus();
                }

                if (isOpen) return EnumFanMode.Custom;

                return EnumFanMode.Standard;
            }
            catch (Exception ex)
            {
                return EnumFanMode.Standard;
            }
        }

        /// <summary>
        /// FullSpeed closes software fan control before enabling full speed. Any mode other than
        /// FullSpeed and Custom disables full speed and then closes control. Both dispose the
        /// controller. The mode is persisted only if no call threw.
        /// </summary>
        public void SetFanMode(EnumFanMode mode)
        {
            try
            {
                if (mode == EnumFanMode.FullSpeed)
                {
                    _softwareFanController?.Dispose();
                    _softwareFanController = null;
                    FanControlOpen(false);
                    SetFanFullMode(true);
                }
                else if (mode == EnumFanMode.Custom)
                {
                    SetFanModeCustom();
                }
                else
                {
                    _softwareFanController?.Dispose();
                    _softwareFanController = null;

                    SetFanFullMode(false);
                    FanControlOpen(false);
                }

                _fanConfigPersister.Update(c => c.FanMode = mode);

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Looks up the selected curves by position, index 0 for the CPU and index 1 for the GPU,
        /// each also filtered by region. An unmatched id leaves a null entry in the list. An
        /// existing controller is reused, and Start runs in both cases.
        /// </summary>
        private void SetFanModeCustom()
        {
            if (_softwareFanController == null)
            {
                var curves = GetCustomFanCurves(out var selectedId);
                var cpu = curves.FirstOrDefault(x => x.Id == selectedId[0] && x.Region == EnumFanControlRegion.CPU);
                var gpu = curves.FirstOrDefault(x => x.Id == selectedId[1] && x.Region == EnumFanControlRegion.GPU);
                curves = new List<CustomFanCurveInfo>() { cpu, gpu };

                _softwareFanController = CreateController(curves);
            }
            _softwareFanController.Start();
        }

        /// <summary>
        /// The first callback gets rows of region and duty and sends both fans' RPM in one call.
        /// For example, rows CPU 40 and GPU 60 give SetFanSpeed(2200, 3300). A region without a row
        /// is sent as 0.
        /// </summary>
        private SoftwareFanController CreateController(List<CustomFanCurveInfo> curves)
        {
            return new SoftwareFanController(speeds =>
            {
                uint cpu = 0;
                uint gpu = 0;
                for (int i = 0; i < speeds.GetLength(0); i++)
                {
                    var region = (EnumFanControlRegion)speeds[i, 0];
                    if (region == EnumFanControlRegion.CPU)
                        cpu = CalculateFanSpeed((uint)speeds[i, 1]);
                    else if (region == EnumFanControlRegion.GPU)
                        gpu = CalculateFanSpeed((uint)speeds[i, 1]);
                }
                SetFanSpeed(cpu, gpu);
            }, () =>
            {
                // Closes software fan control and marks safe mode, which the polling loop checks
                // before touching the controller.
                lock (_lockObject)
                {
                    SetFanFullMode(false);
                    FanControlOpen(false);
                }
                _isCustomFanSafeMode = true;
            }, () =>
            {
                // Reopens software fan control with full speed off, then clears safe mode.
                lock (_lockObject)
                {
                    SetFanFullMode(false);
                    FanControlOpen(true);
                }
                _isCustomFanSafeMode = false;
            }, curves);
        }


        public EnumFanMode GetSupportedFanMode()
        {
            return EnumFanMode.Standard | EnumFanMode.Custom | EnumFanMode.FullSpeed;
        }

        /// <summary>
        /// The GPU mode cache defaults to Hybrid until GetNotebookState writes it.
        /// </summary>
        private EnumGPUMode _cachedGPUMode = EnumGPUMode.Hybrid;
        /// <summary>
        /// Baselines the polling loop compares against; StartSysModePolling sets them and
        /// SetSysMode moves the system-mode one.
        /// </summary>
        private EnumSysMode _lastPolledSysMode = EnumSysMode.Balance;
        private EnumFanMode _lastPolledFanMode = EnumFanMode.Standard;

        /// <summary>
        /// Returns Hybrid if the WMI read or the conversion throws.
        /// </summary>
        public EnumGPUMode GetGPUMode()
        {
            try
            {
                uint curGPUMode;
                lock (_lockObject)
                {
                    curGPUMode = Wmi.GetGPUMode();
                }
                return N15_25Enum.ConvertGPUMode(curGPUMode);
            }
            catch (Exception ex)
            {
                return EnumGPUMode.Hybrid;
            }
        }

        /// <summary>
        /// The SSID is formatted as upper-case hex and decides which WMI call sets the GPU mode.
        /// The SSIDs matched here are then restarted through RestartComputer, outside the lock, and
        /// the new mode is never read back. An SSID matching no case sets nothing and triggers no
        /// restart.
        /// </summary>
        public void SetGPUMode(EnumGPUMode mode)
        {
            try
            {
                string ssid;
                lock (_lockObject)
                {
                    int gpu_type = N15_25Enum.ConvertGPUMode(mode);
                    ssid = Wmi.GetSSID().ToString("X");
                    if (!string.IsNullOrEmpty(ssid))
                    {
                        if (ssid.Contains("8102") || ssid.Contains("8106") || ssid.ToUpper().Contains("810C") || ssid.Contains("8105") || ssid.Contains("8113"))
                        {
                            Wmi.SetGPUMode(gpu_type);
                        }
                        else if (ssid.Contains("8111"))
                        {
                            Wmi.SetGPUModeSmi(gpu_type);
                        }
                    }
                }
                RestartComputer(ssid);
            }
            catch (Exception ex)
            {
            }
        }

        public EnumGPUMode GetSupportedGPUMode()
        {
            try
            {
                // Without hardware info, only Hybrid is offered.
                if (HardwareStaticInfo == null)
                {
                    return EnumGPUMode.Hybrid;
                }

                var matchKey = NotebookMappings.MatchKey(HardwareStaticInfo.PCName);
                // Models listed in BYDHideiGPU do not offer the iGPU mode.
                var notSupports = NotebookMappings.BYDHideiGPU.FirstOrDefault(key => key.Equals(matchKey));
                return !string.IsNullOrEmpty(notSupports) ? EnumGPUMode.Hybrid | EnumGPUMode.dGPU : EnumGPUMode.Hybrid | EnumGPUMode.dGPU | EnumGPUMode.iGPU;
            }
            catch (Exception ex)
            {
                return EnumGPUMode.Hybrid;
            }
        }

        /// <summary>
        /// Persists before calling Win32, so the stored value stays even if the call throws.
        /// </summary>
        public void SetWinLock(EnumWinLock flag)
        {
            try
            {
                _configPersister.Update(c => c.WinLock = flag);
                Central.Win32.SetWinkeyLock(flag == EnumWinLock.Lock);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Read from the persister only; a failure reads as Unlock.
        /// </summary>
        public EnumWinLock GetWinLock()
        {
            try
            {
                var flag = _configPersister.Get(c => c.WinLock, (c, v) => c.WinLock = v, EnumWinLock.Unlock);
                return flag.Value;
            }
            catch (Exception ex)
            {
                return EnumWinLock.Unlock;
            }
        }

        public EnumWinLock GetSupportedWinLock()
        {
            return EnumWinLock.Lock | EnumWinLock.Unlock;
        }

        /// <summary>
        /// Keyboard brightness is read live from the MCU; the keyboard color and aura, and
        /// everything for the ambient LED, come from the persister. Any other module returns
        /// Breath, a null color and 100. After an exception, the values read so far are kept.
        /// </summary>
        public EnumAura GetSimpleColorLED(EnumLEDModule module, out uint bri, out ColorInfo color)
        {
            var enumAura = EnumAura.Breath;
            color = null;
            bri = 100;
            try
            {
                if (module == EnumLEDModule.Keyboard)
                {
                    color = _ledConfigPersister.Get(c => c.KeyboardLEDColor, (c, v) => c.KeyboardLEDColor = v, GetN15_25KeyboardColorInfos().First());
                    enumAura = _ledConfigPersister.Get(c => c.KeyboardAuraMode, (c, v) => c.KeyboardAuraMode = v, enumAura).Value;
                    bri = GetKeyBri();
                }
                else if (module == EnumLEDModule.Ambient)
                {
                    color = _ledConfigPersister.Get(c => c.LogoLEDColor, (c, v) => c.LogoLEDColor = v, GetN15_25AmbientColorInfos().First());
                    enumAura = _ledConfigPersister.Get(c => c.LogoAuraMode, (c, v) => c.LogoAuraMode = v, enumAura).Value;
                    bri = _ledConfigPersister.Get<uint?>(c => c.LogoBrightness, (c, v) => c.LogoBrightness = v, 100).Value;
                }
            }
            catch (Exception ex)
            {
            }
            return enumAura;
        }

        /// <summary>
        /// Persists first, then drives region 0 for the keyboard or region 1 for the ambient LED;
        /// any other module returns before either step. A null color becomes the first table entry.
        /// Brightness is scaled to 0–255, so 30 gives 76.
        /// </summary>
        public void SetSimpleColorLED(EnumLEDModule module, EnumAura enumAura, uint bri, ColorInfo color)
        {
            try
            {
                uint n = 0;
                if (module == EnumLEDModule.Keyboard)
                {
                    n = 0;
                    color ??= GetN15_25KeyboardColorInfos().First();
                    _ledConfigPersister.Update(c =>
                    {
                        c.KeyboardLEDColor = color;
                        c.KeyboardAuraMode = enumAura;
                        c.KeyboardBrightness = bri;
                    });
                }
                else if (module == EnumLEDModule.Ambient)
                {
                    n = 1;
                    color ??= GetN15_25AmbientColorInfos().First();
                    _ledConfigPersister.Update(c =>
                    {
                        c.LogoLEDColor = color;
                        c.LogoAuraMode = enumAura;
                        c.LogoBrightness = bri;
                    });
                }
                else return;
                var mode = N15_25Enum.ConvertLEDMode(enumAura);
                byte bri1 = (byte)(bri * 255 / 100);
                LightSwitch(n, mode, color.SDKColor.R, color.SDKColor.G, color.SDKColor.B, bri1);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Throws when HardwareStaticInfo is null; models absent from BYDHideAmbientLED report both
        /// modules.
        /// </summary>
        public void GetSupportedLED(out EnumLEDModule supportedDevice, out EnumAura supportedMode)
        {
            if (HardwareStaticInfo == null)
            {
                throw new ArgumentNullException(nameof(HardwareStaticInfo));
            }

            var matchKey = NotebookMappings.MatchKey(HardwareStaticInfo.PCName);
            var notSupports = NotebookMappings.BYDHideAmbientLED.FirstOrDefault(key => key.Equals(matchKey));
            // Models listed in BYDHideAmbientLED report the keyboard light only.
            supportedDevice = !string.IsNullOrEmpty(notSupports) ? EnumLEDModule.Keyboard : EnumLEDModule.Keyboard | EnumLEDModule.Ambient;
            supportedMode = EnumAura.Breath | EnumAura.Static | EnumAura.ColorRingBreath | EnumAura.RainbowBreath;
        }

        /// <summary>
        /// Any module other than Keyboard gets the ambient table.
        /// </summary>
        public ColorInfo[] GetSupportedColorInfos(EnumLEDModule device)
        {
            ColorInfo[] colors;
            if (device == EnumLEDModule.Keyboard)
                colors = GetN15_25KeyboardColorInfos();
            else
                colors = GetN15_25AmbientColorInfos();
            return colors;
        }

        /// <summary>
        /// Every module reports 100 as its top brightness, matching the 0–100 scaling in SetKeyBri
        /// and SetSimpleColorLED.
        /// </summary>
        public uint GetSupportedBriMax(EnumLEDModule device)
        {
            return 100;
        }

        public void SetLEDAutoOff(EnumLEDModule device, EnumLEDAutoOff state, TimeSpan timeSpan)
        {
            try
            {
                // Automatic keyboard light-off is currently supported...
                if (device == EnumLEDModule.Keyboard)
                {
                    // Only Enable turns auto-off on, and any other state sends false. The time
                    // span is only persisted, because the MCU call takes just the flag.
                    AutoCloselight(state == EnumLEDAutoOff.Enable);
                    _ledConfigPersister.Update(c => { c.KeyboardLEDAutoOff = state; c.KeyboardAutoOffTimeSpan = timeSpan; });
                }
                return;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The out time span is always 20 seconds; for the keyboard, only the mode comes from the
        /// persister.
        /// </summary>
        public EnumLEDAutoOff GetLEDAutoOff(EnumLEDModule device, out TimeSpan timeSpan)
        {
            timeSpan = TimeSpan.FromSeconds(20);
            EnumLEDAutoOff autoOff = EnumLEDAutoOff.Desktop;
            try
            {
                if (device == EnumLEDModule.Keyboard)
                {
                    autoOff = _ledConfigPersister.Get(c => c.KeyboardLEDAutoOff, (c, v) => c.KeyboardLEDAutoOff = v, EnumLEDAutoOff.Desktop).Value;
                }
            }
            catch (Exception ex)
            {
                return EnumLEDAutoOff.Desktop;
            }
            return autoOff;
        }

        /// <summary>
        /// The keyboard supports Enable and Desktop and gives no list of time spans; other modules
        /// return none.
        /// </summary>
        public EnumLEDAutoOff GetSupportedLEDAutoOff(EnumLEDModule device, out TimeSpan[] timeSpans)
        {
            timeSpans = null;
            try
            {
                if (device == EnumLEDModule.Keyboard)
                {
                    timeSpans = null;
                    return EnumLEDAutoOff.Enable | EnumLEDAutoOff.Desktop;
                }
                return EnumLEDAutoOff.none;
            }
            catch (Exception ex)
            {
                return EnumLEDAutoOff.none;
            }
        }

        /// <summary>
        /// Temperature and fan-speed reads return 0 on failure, which looks the same as a real zero
        /// reading.
        /// </summary>
        public uint GetCPUTem()
        {
            try
            {
                lock (_lockObject)
                {
                    return Central.Wmi.GetCPUTem();
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public uint GetGPUTem()
        {
            try
            {
                lock (_lockObject)
                {
                    return Central.Wmi.GetGPUTem();
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public uint GetCpufanSpeed()
        {
            try
            {
                lock (_lockObject)
                {
                    return Central.Wmi.GetCpufanSpeed();
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public uint GetGpufanSpeed()
        {
            try
            {
                lock (_lockObject)
                {
                    return Central.Wmi.GetGpufanSpeed();
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Each cleanup stage has its own try, so a failure in one does not skip the rest. The
        /// order is polling, fan controller, watchers, then power control and persisters. Nulls are
        /// checked throughout, so a finalizer run after an explicit call does not fail on missing
        /// objects.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_pollingSysModeCts != null)
                {
                    _pollingSysModeCts.Cancel();
                    _pollingSysModeCts.Dispose();
                    _pollingSysModeCts = null;
                }
            }
            catch
            {
            }

            try
            {
                _softwareFanController?.Dispose();
                _softwareFanController = null;
            }
            catch (Exception ex)
            {
            }

            try
            {
                if (_keyboardLEDWatcher != null)
                {
                    _keyboardLEDWatcher.KeyLightStatusChanged -= OnKeyLightStatusChanged;
                    _keyboardLEDWatcher.KeyLightValueChanged -= OnKeyLightValueChanged;
                    _keyboardLEDWatcher.Dispose();
                }

                if (_hotKeyWatcher != null)
                {
                    _hotKeyWatcher.HotKeyWMIChanged -= OnHotKeyWMIChanged;
                    _hotKeyWatcher.StopWatching();
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                DisposePowerControlAndPersisters();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Unhooks and disposes the power events and the config persisters; Load calls it too, so
        /// a reload leaves no earlier ones behind.
        /// </summary>
        private void DisposePowerControlAndPersisters()
        {
            if (_powerControl != null)
            {
                _powerControl.OnPowerStateChanged -= OnPowerStateChanged;
                _powerControl.Dispose();
            }
            _configPersister?.Dispose();
            _ledConfigPersister?.Dispose();
            _fanConfigPersister?.Dispose();
        }

        /// <summary>
        /// In iGPU mode only CPU temperature and CPU fan monitoring are reported; every other mode
        /// reports all.
        /// </summary>
        public EnumHardwareMonitorCapability GetSupportedHardwareMonitor()
        {
            var gpuMode = GetGPUMode();
            if (gpuMode == EnumGPUMode.iGPU)
            {
                return EnumHardwareMonitorCapability.CPUTemperatureMoniter
                    | EnumHardwareMonitorCapability.CPUFanMoniter;
            }
            else
                return EnumHardwareMonitorCapability.All;
        }

        /// <summary>
        /// Common actions are registered first. FnStar gets nothing. M1 binds F16 to an OSD
        /// notification followed by the caller's actions. Other keys in the dictionary are ignored,
        /// and the media keys only show their OSD.
        /// </summary>
        public void AddCustomHotkey(IHotkeyBuilder builder, Dictionary<EnumOSDType, List<Func<HotkeyContext, Task>>> customHotkey)
        {
            builder.AddCommonHotkeyActions(OSDControl);
            foreach (var item in customHotkey)
            {
                switch (item.Key)
                {
                    case EnumOSDType.FnStar:
                        break;
                    case EnumOSDType.M1:
                        builder.AddAsyncAction("F16", async (context) =>
                        {
                            OSDControl.NotifyHotKeyPressed(EnumOSDType.M1, null);
                        });
                        builder.AddAsyncActions("F16", item.Value);
                        break;
                }
            }

            builder.AddAsyncAction("MediaPlayPause", async (context) =>
            {
                OSDControl.NotifyHotKeyPressed(EnumOSDType.MediaPlayPause, null);
            });
            builder.AddAsyncAction("MediaPreviousTrack", async (context) =>
            {
                OSDControl.NotifyHotKeyPressed(EnumOSDType.MediaPrevTrack, null);
            });
            builder.AddAsyncAction("MediaNextTrack", async (context) =>
            {
                OSDControl.NotifyHotKeyPressed(EnumOSDType.MediaNextTrack, null);
            });
        }

        /// <summary>
        /// Sensor values are forwarded to the running controller and dropped when none exists.
        /// </summary>
        public void UpdateBuffer(params uint[] sensorInfos)
        {
            _softwareFanController?.UpdateSensor(sensorInfos);
        }

        /// <summary>
        /// Curve storage and the selected ids live in the fan persister.
        /// </summary>
        public void SaveCustomFanCurves(List<CustomFanCurveInfo> curves, List<Guid> curSelected)
        {
            _fanConfigPersister.SaveCustomFanCurves(curves, curSelected);
        }

        public List<CustomFanCurveInfo> GetCustomFanCurves(out List<Guid> curSelected)
        {
            return _fanConfigPersister.GetCustomFanCurves(out curSelected);
        }

        public List<CustomFanCurveInfo> GetDefaultConfigs()
        {
            return _fanConfigPersister.GetDefaultConfigs();
        }

        /// <summary>
        /// Creates and starts a controller even when the fan mode is not Custom, and does not
        /// persist any mode; it always returns true.
        /// </summary>
        public bool SetCustomFan(List<CustomFanCurveInfo> curves)
        {
            if (_softwareFanController != null)
            {
                _softwareFanController.UpdateCurves(curves);
            }
            else
            {
                _softwareFanController = CreateController(curves);
                _softwareFanController.Start();
            }
            return true;
        }

        /// <summary>
        /// Any earlier loop is cancelled and replaced. The baselines come from the arguments, or
        /// from hardware when they are null. Each pass reports changed system and fan modes, then
        /// waits _pollingSysModeInterval milliseconds.
        /// </summary>
        private void StartSysModePolling(EnumSysMode? curSysMode, EnumFanMode? curFanMode)
        {
            if (_pollingSysModeCts != null)
            {
                _pollingSysModeCts.Cancel();
                _pollingSysModeCts.Dispose();
                _pollingSysModeCts = null;
            }

            _pollingSysModeCts = new CancellationTokenSource();
            _lastPolledSysMode = curSysMode == null ? GetSysMode() : curSysMode.Value;
            _lastPolledFanMode = curFanMode == null ? GetFanMode() : curFanMode.Value;
            var token = _pollingSysModeCts.Token;
            _pollingSysModeTask = Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        var currentMode = GetSysMode();
                        // A system-mode change gets the OSD, the event and persistence, the same
                        // steps the WMI hotkey path uses.
                        if (currentMode != _lastPolledSysMode)
                        {
                            _lastPolledSysMode = currentMode;
                            OSDControl.NotifySysModeHotKeyPressed(currentMode);
                            OnNotebookStateChanged?.Invoke(this, new NotebookConfig { SysMode = currentMode });
                            _configPersister.Update(x => x.SysMode = currentMode);
                        }

                        var currentFanMode = GetFanMode();
                        if (_lastPolledFanMode != currentFanMode)
                        {
                            // The baseline moves before any handling, so a change skipped in safe
                            // mode is not reported on later passes.
                            _lastPolledFanMode = currentFanMode;
                            if (currentFanMode != EnumFanMode.Custom)
                            {
                                // A running controller is disposed through SetFanMode only outside
                                // safe mode; in safe mode the pass is cut short and the next one
                                // starts after a delay.
                                if (_softwareFanController != null)
                                {
                                    // 判定是否软件风扇安全模式
                                    if (!_isCustomFanSafeMode)
                                        SetFanMode(currentFanMode);
                                    else
                                    {
                                        await Task.Delay(_pollingSysModeInterval, token);
                                        continue;
                                    }
                                }
                            }

                            // A move into Custom raises the event and persists, but shows no OSD.
                            if (currentFanMode != EnumFanMode.Custom)
                                OSDControl.NotifyHotKeyPressed(currentFanMode == EnumFanMode.FullSpeed ? EnumOSDType.FanFullSpeed : EnumOSDType.FanNormal, null);

                            OnFanConfigChanged?.Invoke(this, new NotebookFanConfig { FanMode = currentFanMode });
                            _fanConfigPersister.Update(x => x.FanMode = currentFanMode);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    // Cancelling the token makes this delay throw outside the try, which ends the
                    // task.
                    await Task.Delay(_pollingSysModeInterval, token);
                }
            }, token);
        }
    }
}
