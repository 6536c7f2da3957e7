/*
 * Drives a notebook's hardware through the Wmi sdk object: system performance mode, GPU mode,
 * battery charge limits, fan control, keyboard backlight and temperature and fan readings, all
 * exposed through the notebook contract interfaces. Load must run first. It builds the power and
 * OSD controls, three config persisters and, once, the sdk, keyboard hook and performance-mode
 * watcher, and most other members assume these exist. Settings go to both hardware and persisters,
 * and the system, battery and fan mode getters answer from the persisted config rather than the
 * hardware. Every call on the sdk after construction runs under one static lock. Changes that
 * start in hardware arrive through the hook, the watcher and power events. They are persisted,
 * shown on the OSD and raised again as this class's events. Custom fan mode is run by a
 * SoftwareFanController, whose curve duties are converted here into RPM writes.
 */
using Central.Wmi;
using evreNia.Notebook.Common;
using static evreNia.Notebook.Common.Const;
using evreNia.Notebook.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace evreNia.N14
{
    public class N14API : INotebookAPI, IBatteryChargeControl, ICustomFanControlBySoftware, ICustomHotkey, IGPUControl, IHardwareMonitorControl, ISysModeControl, IWhiteLEDControl
    {
        /// <summary>
        /// Created once, inside Load; while it is non-null, Load skips the block that creates it
        /// together with the keyboard hook and the watcher.
        /// </summary>
        private Wmi sdk;
        private KeyboardHook keyboardHook;
        private MonitorPModeWatcher pModeWatcher;
        private NotebookPowerControl _powerControl;
        private NotebookOSDControl _osdControl;
        private ConfigPersister<NotebookConfig> _configPersister;
        private ConfigPersister<NotebookFanConfig> _fanConfigPersister;
        private ConfigPersister<NotebookLEDConfig> _ledConfigPersister;
        /// <summary>
        /// Static, so every instance of this class shares the same lock. Monitor locks are
        /// re-entrant, which lets methods such as SetBatteryChargeMode and SetFanCustom call other
        /// locking helpers while they already hold it.
        /// </summary>
        private static readonly object _lockObject = new object();

        /// <summary>
        /// Set at the end of a successful Load and checked there, so later calls return early.
        /// </summary>
        public bool Loaded { get; set; }

        public IPowerControl PowerControl => _powerControl;

        public IOSDControl OSDControl => _osdControl;

        /// <summary>
        /// Nothing in this class assigns it; only its PCName is read, to decide whether the
        /// keyboard-brightness special case applies.
        /// </summary>
        public HardwareStaticInfo HardwareStaticInfo { get; set; }

        /// <summary>
        /// Each event carries only the fields that changed, and the other properties of the config
        /// object are left unset.
        /// </summary>
        public event EventHandler<NotebookConfig>? OnNotebookStateChanged;

        public event EventHandler<NotebookFanConfig>? OnFanConfigChanged;

        public event EventHandler<INotebookLEDConfig>? OnLEDConfigChanged;

        public event EventHandler<NotebookHwInfo>? OnHardwareMonitorChanged;
        /// <summary>
        /// Exists only after SetCustomFan or SetFanModeCustom has built it. Switching to Max or
        /// Auto disposes it and sets it back to null, and HandleN14_24FanCustomSetKeyBri and
        /// UpdateBuffer check whether it is null.
        /// </summary>
        private SoftwareFanController? _softwareFanController;
        /// <summary>
        /// Set only in Load, from the GPU mode read at that moment; GetSupportedSysMode drops Quiet
        /// while it is true.
        /// </summary>
        private bool _isDGPU;
        /// <summary>
        /// Single-permit gate, so suspend and resume handling never run at the same time; a handler
        /// that cannot get the permit within 30 seconds does nothing.
        /// </summary>
        private readonly SemaphoreSlim sleepResumeLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Set by the SuspendResume branch when the fan was in Custom, then read and cleared by the
        /// ResumeSuspend branch.
        /// </summary>
        private bool isCustomBeforeSleep;

        public N14API()
        {
        }

        /// <summary>
        /// The finalizer runs the same teardown as Dispose.
        /// </summary>
        ~N14API()
        {
            this.Dispose();
        }

        /// <summary>
        /// Runs on the thread pool after a 50 ms delay. It reads the new hardware brightness and
        /// compares it with the value persisted before, to choose the OSD. It then persists the new
        /// value and raises OnLEDConfigChanged. Any exception is swallowed.
        /// </summary>
        private void OnKeyLightValueChanged()
        {
            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(50);
                    var b = _ledConfigPersister.Config.KeyboardBrightness ?? 0;
                    var bri = GetKeyBri();
                    _ledConfigPersister?.Update(c => c.KeyboardBrightness = bri);
                    // Examples of the OSD choice: going from 0 to 50 shows RGBBrightnessUp, 50 to
                    // 0 shows RGBBrightnessDown, 30 to 60 shows KeyboardBrightnessUp and 60 to 30
                    // shows KeyboardBrightnessDown. An unchanged nonzero value counts as up.
                    if (b == 0 && bri > 0)
                        OSDControl.NotifyHotKeyPressed(EnumOSDType.RGBBrightnessUp);
                    else if (b >= 0 && bri <= 0)
                        OSDControl.NotifyHotKeyPressed(EnumOSDType.RGBBrightnessDown);
                    else
                        OSDControl.NotifyHotKeyPressed(b <= bri ? EnumOSDType.KeyboardBrightnessUp : EnumOSDType.KeyboardBrightnessDown);
                    // The aura follows the brightness: any value above zero is reported as Static
                    // and zero as RGBKeyboardOff, the same rule GetNotebookState uses.
                    OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig
                    {
                        KeyboardBrightness = bri,
                        KeyboardAuraMode = bri > 0 ? EnumAura.Static : EnumAura.RGBKeyboardOff,
                    });
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Handles a performance-mode report from the watcher. prevSysMode is the persisted mode,
        /// read before anything is written, so the OSD appears only when the mode really changes.
        /// </summary>
        private void OnPModeChanged(object sender, MonitorPModeEvent e)
        {
            try
            {
                var curSysMode = e.Performance.ConvertSysMode();
                var prevSysMode = this.GetSysMode();
                // Quiet is not offered in dGPU mode, so a Quiet report is replaced by Balance and
                // written back to the hardware; SetSysMode also persists it.
                if (this.GetGPUMode() == EnumGPUMode.dGPU && curSysMode == EnumSysMode.Quiet)
                {
                    curSysMode = EnumSysMode.Balance;
                    this.SetSysMode(curSysMode);
                }
                if (prevSysMode != curSysMode)
                {
                    OSDControl.NotifySysModeHotKeyPressed(curSysMode);
                }
                // Persisted and raised even when the mode is unchanged, so listeners see every
                // report from the watcher.
                this._configPersister.Update(c => c.SysMode = curSysMode);
                OnNotebookStateChanged?.Invoke(this, new NotebookConfig
                {
                    SysMode = curSysMode,
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Restores fan, keyboard and system-mode state around sleep. Before suspend, Custom fan
        /// mode is traded for Auto; on resume, Custom is brought back and the persisted brightness
        /// and system mode are written to the hardware again.
        /// </summary>
        private void OnPowerStateChanged(object sender, PowerChangedEventArgs e)
        {
            // Returning before the try means Release is never called for a permit that was not
            // taken.
            if (!sleepResumeLock.Wait(30000))
                return;
            try
            {
                switch (e.Event)
                {
                    case EnumPowerEvent.ResumeSuspend:
                        {
                            // The keyboard brightness comes from the persisted LED config, with
                            // 100 as the default passed to Get, and is written back to the
                            // hardware.
                            var b = _ledConfigPersister.Get<uint?>(c => c.KeyboardBrightness, (c, v) => c.KeyboardBrightness = v, 100)!.Value;
                            this.SetKeyBri(b);
                            var curFanMode = GetFanMode();
                            // If Custom was active before suspend and the mode now differs, Custom
                            // is entered again and the software controller is started. The flag is
                            // cleared in every path.
                            if (isCustomBeforeSleep && curFanMode != EnumFanMode.Custom)
                            {
                                isCustomBeforeSleep = false;
                                SetFanMode(EnumFanMode.Custom);
                                curFanMode = EnumFanMode.Custom;
                                SetFanModeCustom();
                            }
                            isCustomBeforeSleep = false;
                            _fanConfigPersister.Update(c => c.FanMode = curFanMode);
                            OnFanConfigChanged?.Invoke(this, new NotebookFanConfig
                            {
                                FanMode = curFanMode
                            });
                            // Writes the persisted system mode to the hardware again.
                            this.SetSysMode(this.GetSysMode());
                        }
                        break;

                    case EnumPowerEvent.SuspendResume:
                        // SetFanMode(Auto) disposes the software controller, releases fan control
                        // and persists Auto. On resume, GetFanMode therefore reads Auto, and the
                        // restore branch runs.
                        if (GetFanMode() == EnumFanMode.Custom)
                        {
                            isCustomBeforeSleep = true;
                            SetFanMode(EnumFanMode.Auto);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                sleepResumeLock.Release();
            }
        }

        private void SetMaxFan()
        {
            // Full speed is a fixed 7000 RPM for both fans, the same ceiling that
            // CalculateFanSpeed clamps to.
            this.SetFanCustom(7000, 7000);
        }

        /// <summary>
        /// Takes software fan control and writes both speeds in one hold of the lock; SetFanSpeed
        /// enters the same lock again.
        /// </summary>
        private void SetFanCustom(uint cpuSpeed, uint gpuSpeed)
        {
            lock (_lockObject)
            {
                sdk.FanControl(true);
                this.SetFanSpeed(cpuSpeed, gpuSpeed);
            }
        }

        /// <summary>
        /// Hands the fans back to hardware control; the FanControl result is discarded.
        /// </summary>
        private void SetAutoFan()
        {
            lock (_lockObject)
            {
                sdk.FanControl(false);
            }
        }

        private void SetPowerStart(int start)
        {
            lock (_lockObject)
            {
                // The int is cast to byte in an unchecked context, so only its low eight bits
                // reach the sdk: 70 stays 70, and 300 becomes 44.
                sdk.SetBatteryMin((byte)start);
            }
        }

        private void SetPowerStop(int stop)
        {
            lock (_lockObject)
            {
                // Same byte cast as SetPowerStart: 80 stays 80, and 356 becomes 100.
                sdk.SetBatteryMax((byte)stop);
            }
        }

        /// <summary>
        /// Does nothing once Loaded is true. The power control, OSD control and persisters are
        /// built before the sdk check. The sdk, keyboard hook and watcher are created only while
        /// sdk is null, inside ComInvoker.Invoke. Loaded becomes true only after the GPU mode has
        /// been read through the new sdk. Exceptions reach the caller instead of being swallowed.
        /// </summary>
        public void Load()
        {
            try
            {
                lock(_lockObject)
                {
                    if (Loaded)
                        return;
                    _powerControl = new NotebookPowerControl();
                    _osdControl = new NotebookOSDControl();
                    _powerControl.OnPowerStateChanged += OnPowerStateChanged;
                    // Separate stores for general, fan and LED settings; Dispose disposes each
                    // one.
                    _configPersister = new ConfigPersister<NotebookConfig>("N14Config.json");
                    _fanConfigPersister = new ConfigPersister<NotebookFanConfig>("N14FanConfig.json");
                    _ledConfigPersister = new ConfigPersister<NotebookLEDConfig>("N14LEDConfig.json");
                    if (sdk != null)
                        return;
                    ComInvoker.Invoke(new Action(() =>
                    {
                        sdk = new Wmi();
                        keyboardHook = new KeyboardHook();
                        // The hook and watcher handlers write to the persisters, so they depend on
                        // the persisters created above.
                        keyboardHook.KeyLightValueChanged += OnKeyLightValueChanged;
                        keyboardHook.StartHook();
                        pModeWatcher = new MonitorPModeWatcher();
                        pModeWatcher.PModeChanged += OnPModeChanged;
                        pModeWatcher.StartWatching();
                    }));
                    // The first sdk query; it needs the object just built inside the Invoke call.
                    _isDGPU = this.GetGPUMode() == EnumGPUMode.dGPU;
                    Loaded = true;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reads the performance mode straight from the hardware, unlike GetSysMode, which answers
        /// from the persisted config.
        /// </summary>
        public EnumSysMode GetPrefMode()
        {
            EnumSysMode mode;
            lock (_lockObject)
            {
                mode = this.sdk.GetPerformanceMode().ConvertSysMode();
            }

            return mode;
        }

        /// <summary>
        /// Writes to the hardware without persisting, so GetSysMode keeps returning the stored
        /// value.
        /// </summary>
        public void SetPrefMode(EnumSysMode mode)
        {
            lock (_lockObject)
            {
                this.sdk.SetPerformanceMode((int)mode.ConvertSysMode());
            }
        }

        /// <summary>
        /// Applies the new GPU mode and then asks for a restart while still holding the lock, so
        /// callers should expect the session to end.
        /// </summary>
        public void SetGPUMode(EnumGPUMode mode)
        {
            lock (_lockObject)
            {
                this.sdk.SetGPUMode(mode.ConvertGPUMode());
                Win32 win32 = new Win32();
                win32.RestartComputer();
            }
        }

        public EnumGPUMode GetGPUMode()
        {
            EnumGPUMode mode;
            lock (_lockObject)
            {
                mode = this.sdk.GetGPUMode().ConvertGPUMode();
            }

            return mode;
        }

        public uint GetCPUFanSpeed()
        {
            uint speed;
            lock (_lockObject)
            {
                speed = this.sdk.GetCpufanSpeed();
            }

            return speed;
        }

        public uint GetGPUFanSpeed()
        {
            uint speed;
            lock (_lockObject)
            {
                speed = this.sdk.GetGpufanSpeed();
            }

            return speed;
        }

        /// <summary>
        /// Passes the flag to ChargingOptimize; see SetBatteryChargeMode for which modes pass true
        /// and which pass false.
        /// </summary>
        private void SetChargingMode(bool state)
        {
            lock (_lockObject)
            {
                sdk.ChargingOptimize(state);
            }
        }

        private void RestartComputer()
        {
            Win32 win32 = new Win32();
            win32.RestartComputer();
        }

        /// <summary>
        /// Tears down in three independent try blocks, so a failure in one stage does not skip the
        /// rest. The software fan controller goes first, then the keyboard hook and watcher, then
        /// the power control and the persisters. Each handler is detached before its source is
        /// disposed or stopped.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _softwareFanController?.Dispose();
                _softwareFanController = null;
            }
            catch (Exception)
            {
            }
            try
            {
                if (keyboardHook != null)
                {
                    keyboardHook.KeyLightValueChanged -= OnKeyLightValueChanged;
                    keyboardHook.Dispose();
                }
                if (pModeWatcher != null)
                {
                    pModeWatcher.PModeChanged -= OnPModeChanged;
                    pModeWatcher.StopWatching();
                }
            }
            catch (Exception)
            {
            }
            try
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
            catch (Exception)
            {

            }


        }

        /// <summary>
        /// Raw hardware read with no error handling; GetKeyBri wraps it and turns failures into 0.
        /// </summary>
        private uint GetKeyLight()
        {
            uint bri;
            lock (_lockObject)
            {
                bri = this.sdk.GetKeyBrightness();
            }

            return bri;
        }

        /// <summary>
        /// Applies a saved state in this order: system mode, battery, fan, LED. A null section or
        /// null field is skipped. An exception silently stops the steps that remain.
        /// </summary>
        public void Apply(NotebookState state)
        {
            try
            {
                if (state == null)
                {
                    return;
                }
                if (state.NotebookConfig != null)
                {
                    if (state.NotebookConfig.SysMode.HasValue)
                    {
                        this.SetSysMode(state.NotebookConfig.SysMode.Value);
                    }

                    if (state.NotebookConfig.BatteryChargeMode.HasValue)
                    {
                        var batMode = state.NotebookConfig.BatteryChargeMode.Value;
                        // Custom is applied only when both limits are present; otherwise the
                        // charge mode is left as it was. Other modes are passed without limits and
                        // so are persisted with 0 and 0.
                        if (batMode == EnumBatteryChargeMode.Custom)
                        {
                            if (state.NotebookConfig.InitCharge.HasValue && state.NotebookConfig.StopCharge.HasValue)
                            {
                                this.SetBatteryChargeMode(batMode, state.NotebookConfig.InitCharge.Value, state.NotebookConfig.StopCharge.Value);
                            }
                        }
                        else
                        {
                            this.SetBatteryChargeMode(batMode);
                        }

                    }
                }

                if (state.NotebookFanConfig != null)
                {
                    if (state.NotebookFanConfig.FanMode.HasValue)
                    {
                        var fanMode = state.NotebookFanConfig.FanMode.Value;
                        // A one-shot flag in CommonConfig forces Custom whatever the saved mode
                        // is. The flag is cleared at once, and listeners hear of the override
                        // before the mode is applied.
                        if (CommonConfig.Value.Get<bool>(c => c.IsSessionEndWithCustomFan, (c, v) => c.IsSessionEndWithCustomFan = v, false))
                        {
                            fanMode = EnumFanMode.Custom;
                            CommonConfig.Value.Set<bool>((c, v) => c.IsSessionEndWithCustomFan = v, false);
                            OnFanConfigChanged?.Invoke(this, new NotebookFanConfig
                            {
                                FanMode = fanMode
                            });
                        }
                        SetFanMode(fanMode);
                        // Curves are looked up by the saved CPU and GPU curve ids. Only when both
                        // are found does SetCustomFan replace the curves that SetFanModeCustom
                        // loaded from the fan persister.
                        if (fanMode == EnumFanMode.Custom
                            && state.NotebookFanConfig.FanCurves != null)
                        {
                            var c1 = state.NotebookFanConfig.FanCurves.Find(x => x.Id == state.NotebookFanConfig.CurCpuCurveId);
                            var c2 = state.NotebookFanConfig.FanCurves.Find(x => x.Id == state.NotebookFanConfig.CurGpuCurveId);
                            if (c1 != null && c2 != null)
                            {
                                this.SetCustomFan(new List<CustomFanCurveInfo> { c1, c2 });
                            }
                        }
                    }
                }

                if (state.NotebookLEDConfig != null)
                {
                    var led = state.NotebookLEDConfig;
                    if (led.KeyboardBrightness.HasValue)
                    {
                        this.SetKeyBri(led.KeyboardBrightness.Value);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Collects the capability set from the Supported helpers; any exception returns a
        /// default-constructed NotebookCapabilities.
        /// </summary>
        public NotebookCapabilities GetNotebookCapabilities()
        {
            try
            {
                var capacity = new NotebookCapabilities();
                capacity.SupportedSysMode = this.GetSupportedSysMode();
                capacity.SupportedFanMode = this.GetSupportedFanMode();
                capacity.SupportedGPUMode = this.GetSupportedGPUMode();
                this.GetSupportedLED(out var module, out var mode);
                capacity.SupportedLEDModule = module;
                capacity.SupportedKeyboardAura = mode;
                capacity.SupportedBatteryChargeMode = this.GetSupportedBatteryChargeMode();
                this.GetSupportedBatteryChargeLevels(out var initCharges, out var stopCharges);
                capacity.InitCharges = initCharges;
                capacity.StopCharges = stopCharges;
                capacity.MaxKeyboardBrightness = this.GetSupportedBriMax(EnumLEDModule.Keyboard);
                capacity.SupportedHardwareMonitorCapability = GetSupportedHardwareMonitor();
                capacity.SupportedCommonHotkeyCapability = EnumCommonHotkeyCapablity.All;
                return capacity;
            }
            catch (Exception)
            {
                return new NotebookCapabilities();
            }
        }

        /// <summary>
        /// Combines several sources. GPU mode comes from the hardware, while system, battery and
        /// fan modes come from the persisted config. Keyboard brightness is read from the hardware,
        /// but the persisted value (default 100) replaces it whenever they differ, so the persisted
        /// value is the one reported.
        /// </summary>
        public NotebookState GetNotebookState()
        {
            try
            {
                var mode = this.GetSysMode();
                var gpuMode = GetGPUMode();
                // In dGPU mode Quiet is reported as Balance, as in OnPModeChanged, but nothing is
                // written back here.
                if (gpuMode == EnumGPUMode.dGPU
                    && mode == EnumSysMode.Quiet)
                {
                    mode = EnumSysMode.Balance;
                }
                var chargeMode = GetBatteryChargeMode(out var initCharge, out var stopCharge);
                var fanMode = GetFanMode();
                var bri = GetKeyBri();
                var bri2 = _ledConfigPersister.Get<uint?>(c => c.KeyboardBrightness, (c, v) => c.KeyboardBrightness = v, 100)!.Value;
                if (bri != bri2)
                    bri = bri2;
                return new NotebookState
                {
                    NotebookConfig = new NotebookConfig
                    {
                        SysMode = mode,
                        GPUMode = gpuMode,
                        BatteryChargeMode = chargeMode,
                        InitCharge = initCharge,
                        StopCharge = stopCharge,
                    },
                    NotebookFanConfig = new NotebookFanConfig
                    {
                        FanMode = fanMode
                    },
                    NotebookLEDConfig = new NotebookLEDConfig()
                    {
                        KeyboardBrightness = bri,
                        KeyboardAuraMode = bri > 0 ? EnumAura.Static : EnumAura.RGBKeyboardOff,
                    }

                };
            }
            catch (Exception)
            {
                return new NotebookState();
            }
        }

        /// <summary>
        /// Answers from the persisted config, not the hardware. Balance is both the default passed
        /// to Get and the value returned on any exception.
        /// </summary>
        public EnumSysMode GetSysMode()
        {
            try
            {
                var mode = _configPersister.Get(c => c.SysMode, (c, v) => c.SysMode = v, EnumSysMode.Balance);
                return mode!.Value;
            }
            catch (Exception)
            {
            }
            return EnumSysMode.Balance;
        }

        /// <summary>
        /// Persists first and writes to the hardware second, so the stored mode changes even if the
        /// sdk call then throws; that exception is swallowed.
        /// </summary>
        public void SetSysMode(EnumSysMode mode)
        {
            try
            {
                this._configPersister.Update(c => c.SysMode = mode);
                var performanceMode = mode.ConvertSysMode();
                lock (_lockObject)
                {
                    sdk.SetPerformanceMode((int)performanceMode);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Quiet is left out when Load found dGPU mode; the modes are combined as flags with
        /// bitwise OR.
        /// </summary>
        public EnumSysMode GetSupportedSysMode()
        {
            if (_isDGPU)
                return EnumSysMode.Balance | EnumSysMode.Performance;
            return EnumSysMode.Quiet | EnumSysMode.Balance | EnumSysMode.Performance;
        }

        /// <summary>
        /// 合理充电 only turns charging optimisation off. 优先续航 turns it on with fixed limits of 70 and
        /// 80. Custom turns it on with the caller's limits. Any other mode makes no sdk call. After
        /// the sdk calls succeed, the mode and the limits passed in are persisted, so 优先续航 is
        /// stored with 0 and 0 unless limits are given.
        /// </summary>
        public void SetBatteryChargeMode(EnumBatteryChargeMode mode, uint initCharge = 0, uint stopCharge = 0)
        {
            try
            {
                lock (_lockObject)
                {
                    if (mode == EnumBatteryChargeMode.合理充电)
                    {
                        this.SetChargingMode(false);
                    }
                    else if (mode == EnumBatteryChargeMode.优先续航)
                    {
                        this.SetChargingMode(true);
                        this.SetPowerStart(70);
                        this.SetPowerStop(80);
                    }
                    else if (mode == EnumBatteryChargeMode.Custom)
                    {
                        this.SetChargingMode(true);
                        this.SetPowerStart((int)initCharge);
                        this.SetPowerStop((int)stopCharge);
                    }
                }
                _configPersister.Update(c =>
                {
                    c.BatteryChargeMode = mode;
                    c.InitCharge = initCharge;
                    c.StopCharge = stopCharge;
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The out values are set to 70 and 80 before the try, so callers still get them when
        /// reading fails and Undefined is returned. Otherwise the mode and both limits come from
        /// the persisted config, with 合理充电, 70 and 80 as defaults.
        /// </summary>
        public EnumBatteryChargeMode GetBatteryChargeMode(out uint initCharge, out uint stopCharge)
        {
            initCharge = 70;
            stopCharge = 80;
            try
            {
                var batMode = _configPersister.Get(c => c.BatteryChargeMode, (c, v) => c.BatteryChargeMode = v, EnumBatteryChargeMode.合理充电);
                var mode = batMode!.Value;
                initCharge = _configPersister.Get<uint?>(c => c.InitCharge, (c, v) => c.InitCharge = v, 70)!.Value;
                stopCharge = _configPersister.Get<uint?>(c => c.StopCharge, (c, v) => c.StopCharge = v, 80)!.Value;
                return mode;
            }
            catch (Exception)
            {
                return EnumBatteryChargeMode.Undefined;
            }
        }

        public EnumBatteryChargeMode GetSupportedBatteryChargeMode()
        {
            return EnumBatteryChargeMode.合理充电 | EnumBatteryChargeMode.优先续航 | EnumBatteryChargeMode.Custom;
        }

        /// <summary>
        /// Fixed option lists in steps of 10: start levels from 40 to 90 and stop levels from 50 to
        /// 100.
        /// </summary>
        public void GetSupportedBatteryChargeLevels(out uint[] initCharges, out uint[] stopCharges)
        {
            initCharges = new uint[]
           {
                40,
                50,
                60,
                70,
                80,
                90
           };
            stopCharges = new uint[]
            {
                50,
                60,
                70,
                80,
                90,
                100
            };
        }

        /// <summary>
        /// Max and Auto dispose the software controller and drop it before the sdk call; Custom
        /// creates the controller if needed and starts it. The mode is persisted and
        /// OnFanConfigChanged is raised for any value, including one that matches no branch, unless
        /// an exception occurs first.
        /// </summary>
        public void SetFanMode(EnumFanMode mode)
        {
            try
            {
                if (mode == EnumFanMode.Max)
                {
                    _softwareFanController?.Dispose();
                    _softwareFanController = null;

                    this.SetMaxFan();
                }
                else if (mode == EnumFanMode.Auto)
                {
                    _softwareFanController?.Dispose();
                    _softwareFanController = null;
                    this.SetAutoFan();
                }
                else if (mode == EnumFanMode.Custom)
                {
                    SetFanModeCustom();
                }
                _fanConfigPersister.Update(c => c.FanMode = mode);
                OnFanConfigChanged?.Invoke(this, new NotebookFanConfig
                {
                    FanMode = mode,
                });
            }
            catch (Exception)
            {
            }
        }

        public EnumFanMode GetFanMode()
        {
            try
            {
                // A stored null reads as Auto, and so does any exception.
                return _fanConfigPersister.Get(c => c.FanMode ?? EnumFanMode.Auto, (c, v) => c.FanMode = v, EnumFanMode.Auto)!;
            }
            catch (Exception)
            {
                return EnumFanMode.Auto;
            }
        }

        public EnumFanMode GetSupportedFanMode()
        {
            return EnumFanMode.Max | EnumFanMode.Auto | EnumFanMode.Custom;
        }

        /// <summary>
        /// Returns the result of the sdk's FanControl call, which SetFanCustom and SetAutoFan
        /// discard.
        /// </summary>
        private uint FanControlOpen(bool flag)
        {
            uint fanControlOpen;
            lock (_lockObject)
            {
                fanControlOpen = this.sdk.FanControl(flag);
            }

            return fanControlOpen;
        }

        /// <summary>
        /// Returns the sdk result, or 0 if the call throws. The software controller's speed
        /// callback also writes through this method.
        /// </summary>
        public uint SetFanSpeed(uint cpuSpeed, uint gpuSpeed)
        {
            try
            {
                lock (_lockObject)
                {
                    return this.sdk.SetFanSpeed(cpuSpeed, gpuSpeed);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public void GetFanSpeed(out uint cpuSpeed, out uint gpuSpeed)
        {
            cpuSpeed = GetCPUFanSpeed();
            gpuSpeed = GetGPUFanSpeed();
        }

        public EnumGPUMode GetSupportedGPUMode()
        {
            return EnumGPUMode.iGPU | EnumGPUMode.Auto_Switching | EnumGPUMode.dGPU;
        }

        /// <summary>
        /// When the special case in HandleN14_24FanCustomSetKeyBri applies, it replaces the normal
        /// path; both paths persist the brightness before writing it to the hardware.
        /// </summary>
        public void SetKeyBri(uint bri)
        {
            try
            {
                if (!HandleN14_24FanCustomSetKeyBri(bri))
                {
                    _ledConfigPersister.Update(c => c.KeyboardBrightness = bri);
                    lock (_lockObject)
                    {
                        this.sdk.SetKeyBrightness(bri);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies only when the machine name starts with the given prefix, a software controller
        /// exists and the persisted fan mode is Custom. Releasing fan control, setting the
        /// brightness and taking control back all happen in one hold of the lock, so no speed write
        /// from the controller can come in between.
        /// </summary>
        private bool HandleN14_24FanCustomSetKeyBri(uint bri)
        {
            // 14-24自定义风扇调节RGB亮度会失效问题
            if (!string.IsNullOrEmpty(HardwareStaticInfo?.PCName)
                && HardwareStaticInfo.PCName.StartsWith("N14 24")
                && _softwareFanController != null
                && GetFanMode() == EnumFanMode.Custom)
            {
                _ledConfigPersister.Update(c => c.KeyboardBrightness = bri);
                lock (_lockObject)
                {
                    this.sdk.FanControl(false);
                    this.sdk.SetKeyBrightness(bri);
                    this.sdk.FanControl(true);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 0 on failure, which the aura rule elsewhere reports as RGBKeyboardOff.
        /// </summary>
        public uint GetKeyBri()
        {
            try
            {
                return this.GetKeyLight();
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Fixed answer: the keyboard is the only module, and it supports only Static and
        /// RGBKeyboardOff.
        /// </summary>
        public void GetSupportedLED(out EnumLEDModule portedModule, out EnumAura supportedMode)
        {
            portedModule = EnumLEDModule.Keyboard;
            supportedMode = EnumAura.Static | EnumAura.RGBKeyboardOff;
        }

        /// <summary>
        /// Returns 100 whatever module is asked for.
        /// </summary>
        public uint GetSupportedBriMax(EnumLEDModule module)
        {
            return 100;
        }

        public uint GetCPUTem()
        {
            uint gpuTem;
            lock (_lockObject)
            {
                gpuTem = this.sdk.GetCPUTem();
            }

            return gpuTem;
        }

        public uint GetGPUTem()
        {
            uint gpuTem;
            lock (_lockObject)
            {
                gpuTem = this.sdk.GetGPUTem();
            }

            return gpuTem;
        }

        public uint GetCpufanSpeed()
        {
            uint cpufanSpeed;
            lock (_lockObject)
            {
                cpufanSpeed = this.sdk.GetCpufanSpeed();
            }

            return cpufanSpeed;
        }

        public uint GetGpufanSpeed()
        {
            uint speed;
            lock (_lockObject)
            {
                speed = this.sdk.GetGpufanSpeed();
            }

            return speed;
        }

        /// <summary>
        /// Reads the GPU mode live instead of using _isDGPU. In iGPU mode only the CPU and CPU fan
        /// are reported.
        /// </summary>
        public EnumHardwareMonitorCapability GetSupportedHardwareMonitor()
        {
            if (GetGPUMode() == EnumGPUMode.iGPU)
                return EnumHardwareMonitorCapability.CPU | EnumHardwareMonitorCapability.CPU_Fan;
            return EnumHardwareMonitorCapability.CPU | EnumHardwareMonitorCapability.GPU | EnumHardwareMonitorCapability.CPU_Fan | EnumHardwareMonitorCapability.GPU_Fan;
        }

        /// <summary>
        /// Common actions are registered first. F17 entries are accepted but register nothing. For
        /// F16, an action that shows the F16 OSD is added under the name F16 ahead of the caller's
        /// actions. All other keys are ignored.
        /// </summary>
        public void AddCustomHotkey(IHotkeyBuilder builder, Dictionary<EnumOSDType, List<Func<HotkeyContext, Task>>> customHotkey)
        {
            builder.AddCommonHotkeyActions(OSDControl);
            foreach (var hotkey in customHotkey)
            {
                if (hotkey.Key == EnumOSDType.F17Key)
                {
                }
                else if (hotkey.Key == EnumOSDType.F16Key)
                {
                    builder.AddAsyncAction("F16", async ctx =>
                    {
                        OSDControl.NotifyHotKeyPressed(EnumOSDType.F16Key);
                    });
                    builder.AddAsyncActions("F16", hotkey.Value);
                }
            }
        }

        /// <summary>
        /// Passes sensor values to the software controller; does nothing when there is none, as in
        /// Max or Auto mode.
        /// </summary>
        public void UpdateBuffer(params uint[] sensorInfos)
        {
            _softwareFanController?.UpdateSensor(sensorInfos);
        }

        /// <summary>
        /// Curve storage, the current selection and the defaults all live in the fan persister;
        /// this method and the two after it only delegate to it.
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
        /// An existing controller only receives the new curves and is not restarted here; otherwise
        /// a new controller is created and started. Always returns true.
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
        /// Builds a controller from the persisted curves only when none exists, then starts it in
        /// either case. selectedId must hold at least two ids, CPU first and GPU second, and each
        /// id is matched only against curves of that region. When nothing matches, a null entry is
        /// passed to the controller.
        /// </summary>
        private void SetFanModeCustom()
        {
            if (_softwareFanController == null)
            {
                var curves = this.GetCustomFanCurves(out var selectedId);

                var cpu = curves.FirstOrDefault(x => x.Id == selectedId[0] && x.Region == EnumFanControlRegion.CPU);
                var gpu = curves.FirstOrDefault(x => x.Id == selectedId[1] && x.Region == EnumFanControlRegion.GPU);
                curves = new List<CustomFanCurveInfo>
                {
                    cpu!,
                    gpu!,
                };
                _softwareFanController = CreateController(curves);
            }
            _softwareFanController.Start();
        }

        /// <summary>
        /// Wires up three callbacks: one that writes fan speeds, and two that turn off full-fan
        /// mode, one then releasing software fan control and the other taking it.
        /// </summary>
        private SoftwareFanController CreateController(List<CustomFanCurveInfo> curves)
        {
            return new SoftwareFanController((speeds) =>
            {
                uint cpu = 0;
                uint gpu = 0;
                // Each row of speeds holds a region and a duty percent. For example, rows {CPU,
                // 50} and {GPU, 80} become 3500 and 5600 RPM. A region with no row stays 0 and is
                // written as 0.
                for (int i = 0; i < speeds.GetLength(0); i++)
                {
                    var x = (EnumFanControlRegion)speeds[i, 0];//0:cpu,1:gpu
                    if (x == EnumFanControlRegion.CPU)
                    {
                        cpu = CalculateFanSpeed((uint)speeds[i, 1]);
                    }
                    else if (x == EnumFanControlRegion.GPU)
                    {
                        gpu = CalculateFanSpeed((uint)speeds[i, 1]);
                    }
                }
                SetFanSpeed(cpu, gpu);
            }, () =>
            {
                lock (_lockObject)
                {
                    sdk.SetFanFullMode(false);
                    sdk.FanControl(false);
                }
            }, () =>
            {
                lock (_lockObject)
                {
                    sdk.SetFanFullMode(false);
                    sdk.FanControl(true);
                }
            }, curves);
        }

        public uint GetGpuFanDuty(uint? speed = null)
        {
            // A null or omitted speed reads the live fan speed.
            if (speed == null)
                speed = GetGpufanSpeed();
            return CalculateFanDuty(speed!.Value);
        }

        public uint GetCpuFanDuty(uint? speed = null)
        {
            // Same rule as the GPU variant: null or omitted reads the live CPU fan speed, otherwise
            // the given RPM is converted as is.
            if (speed == null)
                speed = GetCpufanSpeed();
            return CalculateFanDuty(speed!.Value);
        }

        /// <summary>
        /// Converts a duty percent to RPM on a 7000 scale: 50 gives 3500, 1 gives 70, 0 gives the
        /// 100 RPM floor, and anything above 100% is capped at 7000.
        /// </summary>
        private uint CalculateFanSpeed(uint duty)
        {
            var speed = (uint)Math.Round(((duty / 100.0) * 7000.0));
            if (speed <= 0)
                return 100;
            if (speed > 7000)
                return 7000;
            return speed;
        }

        /// <summary>
        /// Converts RPM to a duty percent on a 5500 scale, rounded and capped at 100: 2750 gives
        /// 50, 5500 gives 100, and 7000 works out to 127, which is capped to 100.
        /// </summary>
        private uint CalculateFanDuty(uint speed)
        {
            var duty = ((double)speed / 5500.0) * 100;
            duty = Math.Round(duty);
            if (duty < 0)
                return 0;
            if (duty > 100)
                return 100;
            return (uint)duty;
        }
    }
}
