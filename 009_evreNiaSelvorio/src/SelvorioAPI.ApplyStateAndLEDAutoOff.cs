/*
 * Applies saved notebook settings to the hardware and exposes controls for airplane mode,
 * monitoring capabilities, hotkeys and the keyboard backlight auto-off timer. Apply walks a
 * NotebookState and hands each field that has a value to its matching setter. Every
 * GARNELIA.Instance call below runs inside the static _lockObject, so these calls are serialized.
 * The auto-off setter first programs the hardware timer and then records the choice in the
 * persister that matches _ledKeyboardType. GetLEDAutoOff reads the choice back from that same
 * persister.
 */
using GalvaLia;
using static GalvaLia.Features;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;

namespace evreNia.Selvorio
{
    public partial class SelvorioAPI : ISelvorioAPI, INotebookAPI, IDisposable, ISysModeControl, IBatteryChargeControl,
        ICustomFanControl, IFanControl, IGPUControl, IWinLockControl, ISimpleColorLEDControl, IWhiteLEDControl,
        IHardwareMonitorRefresh, IHardwareMonitorControl, IFnLockControl, IWin_FnSwapControl, ICameraControl,
        IAirPlaneControl, ICustomHotkey, IPerkeyLEDControl, IMultiZone_LightBarLEDControl, ILEDAutoOffControl,
        INVPowerControl
    {
        private static readonly ColorInfo DefaultPerkeyColor = new ColorInfo("Blue", Color.FromArgb(0, 0, 255), Color.Blue);
        /// <summary>
        /// Static, so one lock is shared by every SelvorioAPI instance.
        /// </summary>
        private static readonly object _lockObject = new object();
        /// <summary>
        /// Built once when the type is initialized, not once per instance.
        /// </summary>
        private static readonly ColorInfo[] FifteenColorLEDKeyboardColors = Create15ColorLEDKeyboardColors();


        /// <summary>
        /// 执行DOS命令，返回DOS命令的输出
        /// </summary>
        /// <param name="dosCommand">dos命令</param>
        /// <param name="outtime">超时时间,单位：毫秒</param>
        /// <returns>返回DOS命令的输出（如果该命令需要执行很久，推荐用ProcessStartInfo配合Process调用。</returns>
        private string Execute(string dosCommand, int outtime = 0)
        {
            // Stays empty when the command is null or empty, when the process fails to start, or
            // when any exception is swallowed below.
            string output = "";
            if (dosCommand != null && dosCommand != "")
            {
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "cmd.exe";
                startInfo.Arguments = "/c" + dosCommand; //加入"/c"参数执行复杂命令
                startInfo.UseShellExecute = false;      //不使用系统外壳程序启动
                startInfo.RedirectStandardInput = false;    //不重定向输入
                startInfo.RedirectStandardOutput = true;    //重定向输出
                startInfo.CreateNoWindow = false;       //创建窗口
                process.StartInfo = startInfo;
                try
                {
                    if (process.Start())
                    {
                        // Without a timeout, the output is read before waiting for exit, so a
                        // child that fills the output pipe cannot block the wait.
                        if (outtime == 0)
                        {
                            output = process.StandardOutput.ReadToEnd();
                            process.WaitForExit();
                        }
                        else
                        {
                            // After this bounded wait, ReadToEnd still reads until the child
                            // closes its output stream.
                            process.WaitForExit(outtime);
                            output = process.StandardOutput.ReadToEnd();
                        }
                    }
                }
                catch { }
                finally
                {
                    if (process != null)
                    {
                        // process is always non-null here; Close frees the handle whether or not
                        // the start succeeded.
                        process.Close();
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Sends a situational mode and the stored fan mode to the driver together, then syncs NV
        /// power. It does nothing when the driver is absent.
        /// </summary>
        private void SetSituationalMode(EnumSysMode situationalMode)
        {
            if (!DriverExist)
            {
                return;
            }

            lock (_lockObject)
            {
                // The fan mode falls back to Auto when none is stored.
                var fanMode = _fanConfigPersister.Get(c => c.FanMode, (c, v) => c.FanMode = v, EnumFanMode.Auto).Value;
                // Stays null unless the fan mode is Custom, so the driver gets curve tables only
                // in that case.
                CustomFanTables table = null;

                if (fanMode == EnumFanMode.Custom)
                {
                    // Needs at least two curves: index 0 becomes Fan1 and index 1 becomes Fan2.
                    List<CustomFanCurveInfo> datas = GetCustomFanCurves(out var curIds);


                    Convert2APICurve(datas[0].Temp_FanDutyAry, out byte[] temp1, out byte[] speed1);
                    Convert2APICurve(datas[1].Temp_FanDutyAry, out byte[] temp2, out byte[] speed2);

                    table = new CustomFanTables()
                    {
                        Fan1 = new CustomFanTable() { temp = temp1, speed = speed1 },
                        Fan2 = new CustomFanTable() { temp = temp2, speed = speed2 }
                    };
                }
                GARNELIA.Instance.SetColorfulSituationalMode(SelvorioEnum.Convert(situationalMode),
                  SelvorioEnum.ConvertEx(fanMode), table);
            }

            // Runs after the lock has been released, and passes false as its second argument.
            SyncNVPower(situationalMode, false);
        }

        #region ApplyState



        /// <summary>
        /// Steps run in this order: system mode, battery, fan, key locks, camera and airplane, then
        /// the LED config, then fan mode once more. Any exception is swallowed, so a failing step
        /// silently skips every later step.
        /// </summary>
        public void Apply(NotebookState state)
        {
            try
            {
                if (state != null)
                {

                    #region config
                    if (state.NotebookConfig != null)
                    {
                        if (state.NotebookConfig.SysMode.HasValue)
                        {
                            SetSysMode(state.NotebookConfig.SysMode.Value);
                        }
                        if (state.NotebookConfig.BatteryChargeMode.HasValue)
                        {
                            var mode = state.NotebookConfig.BatteryChargeMode.Value;
                            // Custom charge is applied only when both thresholds are stored. If
                            // either one is missing, the battery step is skipped entirely.
                            if (mode == EnumBatteryChargeMode.CustomCharge)
                            {
                                if (state.NotebookConfig.InitCharge.HasValue 
                                    && state.NotebookConfig.StopCharge.HasValue)
                                {
                                    SetBatteryChargeMode(mode,
                                         state.NotebookConfig.InitCharge.Value,
                                          state.NotebookConfig.StopCharge.Value
                                        );
                                }
                                
                            }
                            else
                            {
                                // Non-custom modes ignore thresholds, so zeros are passed.
                                SetBatteryChargeMode(mode
                                       , 0, 0);
                            }


                        }

                        // This block is nested inside the NotebookConfig check, so custom curves
                        // are applied only when NotebookConfig is non-null.
                        if (state.NotebookFanConfig != null)
                        {
                            if (state.NotebookFanConfig.FanMode.HasValue)
                            {
                                var fanMode = state.NotebookFanConfig.FanMode.Value;
                                SetFanMode(fanMode);
                                //custom when fanMode is custom
                                if (fanMode == EnumFanMode.Custom
                                    && state.NotebookFanConfig.FanCurves != null)
                                {
                                    // List.Find returns null when no curve has the current id.
                                    // Both curves must be found, or no custom curve is set.
                                    var cpuCurve = state.NotebookFanConfig.FanCurves.Find(x => x.Id == state.NotebookFanConfig.CurCpuCurveId);
                                    var gpuCurve = state.NotebookFanConfig.FanCurves.Find(x => x.Id == state.NotebookFanConfig.CurGpuCurveId);

                                    if (cpuCurve != null && gpuCurve != null)
                                    {
                                        // CPU curve first, GPU curve second.
                                        SetCustomFan(new List<CustomFanCurveInfo>() { cpuCurve, gpuCurve });
                                    }
                                }
                            }
                        }

                        if (state.NotebookConfig.WinLock.HasValue)
                        {
                            SetWinLock(state.NotebookConfig.WinLock.Value);
                        }

                        if (state.NotebookConfig.Fn_Lock.HasValue)
                        {
                            SetFnLock(state.NotebookConfig.Fn_Lock.Value);
                        }

                        if (state.NotebookConfig.Win_FnSwap.HasValue)
                        {
                            SetWin_FnSwap(state.NotebookConfig.Win_FnSwap.Value);
                        }

                        if (state.NotebookConfig.Camera.HasValue)
                        {
                            SetCamera(state.NotebookConfig.Camera.Value);
                        }

                        if (state.NotebookConfig.AirPlane.HasValue)
                        {
                            SetAirPlane(state.NotebookConfig.AirPlane.Value);
                        }
                    }
                    #endregion

                    #region LED
                    // Only the first matching type branch runs. A config that matches none of the
                    // three types applies no LED settings.
                    if (state.NotebookLEDConfig is MultiZone_LightBarConfig config)
                    {
                        SetMultiZone_LightBarLEDInfo(config);

                        if (config.KeyboardLEDAutoOff != null)
                        {
                            // When a mode is stored without a span, the span defaults to 10
                            // seconds. This default is the same in all three branches.
                            SetLEDAutoOff(EnumLEDModule.Keyboard, config.KeyboardLEDAutoOff.Value, config.KeyboardAutoOffTimeSpan ?? TimeSpan.FromSeconds(10));
                        }
                    }
                    else if (state.NotebookLEDConfig is PerkeyLEDConfig perkeyLEDConfig)
                    {
                        SetLEDInfo(perkeyLEDConfig);

                        if (perkeyLEDConfig.KeyboardLEDAutoOff != null)
                        {
                            SetLEDAutoOff(EnumLEDModule.Keyboard, perkeyLEDConfig.KeyboardLEDAutoOff.Value, perkeyLEDConfig.KeyboardAutoOffTimeSpan ?? TimeSpan.FromSeconds(10));
                        }
                    }
                    else if (state.NotebookLEDConfig is NotebookLEDConfig ledConfig)
                    {
                        // Simple colour is set when brightness and mode are present, whether or
                        // not an auto-off value is stored.
                        if (ledConfig.KeyboardBrightness != null 
                            && ledConfig.KeyboardAuraMode.HasValue)
                        {
                            SetSimpleColorLED(EnumLEDModule.Keyboard,
                                ledConfig.KeyboardAuraMode.Value,
                                ledConfig.KeyboardBrightness.Value,
                                ledConfig.KeyboardLEDColor);
                        }

                        if (ledConfig.KeyboardLEDAutoOff != null)
                        {
                            SetLEDAutoOff(EnumLEDModule.Keyboard, ledConfig.KeyboardLEDAutoOff.Value, ledConfig.KeyboardAutoOffTimeSpan ?? TimeSpan.FromSeconds(10));
                        }
                    }
                    #endregion

                    // Applies fan mode a second time, after the LED steps. This pass does not
                    // depend on NotebookConfig, unlike the curve block above.
                    if (state.NotebookFanConfig != null)
                    {
                        if (state.NotebookFanConfig.FanMode.HasValue)
                        {
                            SetFanMode(state.NotebookFanConfig.FanMode.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region IKeyboard
        /// <summary>
        /// Returns what GetKeyboardMaxBrightness reports, or 0 if that call throws.
        /// </summary>
        public uint GetKeyBri()
        {
            try
            {
                return GetKeyboardMaxBrightness();
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public void SetKeyBri(uint bri)
        {
            try
            {
                // In an unchecked context, a uint above int.MaxValue (e.g. 3000000000) becomes
                // negative here.
                SetKeyboardBrightness((int)bri);
            }
            catch (Exception ex)
            {

            }
        }
        #endregion  

        #region IAirPlaneControl
        public void SetAirPlane(EnumAirPlane flag)
        {
            // The driver call takes no argument and flips the state, so it is made only when the
            // current state differs from the requested one.
            if (GetAirPlane() != flag)
            {
                lock (_lockObject)
                {
                    GARNELIA.Instance.SetAirplaneModeStatus();
                }
            }
        }

        public EnumAirPlane GetAirPlane()
        {
            lock (_lockObject)
            {
                return GARNELIA.Instance.GetAirplaneModeStatus()
                  ? EnumAirPlane.On : EnumAirPlane.Off;
            }
        }

        public EnumAirPlane GetSupportedAirPlane()
        {
            lock (_lockObject)
            {
                // Airplane mode can only be toggled, so support is reported as Toggle or Unknown.
                return GARNELIA.Instance.IsSupportAirplaneMode()
                    ? EnumAirPlane.Toggle : EnumAirPlane.Unknown;
            }
        }
        #endregion

        #region IHardwareMonitorRefresh
        public EnumHardwareMonitorCapability GetSupportedHardwareMonitor()
        {
            // In integrated-graphics mode, only the CPU fan and temperature flags are reported.
            if (GetGPUMode() == EnumGPUMode.IntegratedGraphics)
            {
                return EnumHardwareMonitorCapability.SupportReadCpuFan |
                    EnumHardwareMonitorCapability.SupportReadCpuTemperature;
            }
            return EnumHardwareMonitorCapability.SupportReadCpuFan |
                EnumHardwareMonitorCapability.SupportReadCpuTemperature |
                EnumHardwareMonitorCapability.SupportReadGpuTemperature |
                EnumHardwareMonitorCapability.SupportReadGpuFan;
        }
        #endregion

        /// <summary>
        /// Returns the value after current in values, wrapping around. For example, with [A, B, C]
        /// and current C: index 2, (2+1)%3 = 0, giving A. Returns the enum's zero value when values
        /// is null or empty, or when current is not in the list.
        /// </summary>
        private EnumSysMode GetNextEnum(EnumSysMode current, List<EnumSysMode> values = null)
        {
            if (values == null || values.Count == 0)
            {
                return default(EnumSysMode);
            }

            int index = values.IndexOf(current);
            if (index == -1)
            {
                return default(EnumSysMode);
            }

            int nextIndex = (index + 1) % values.Count;
            return values[nextIndex];
        }

        #region ICustomerHotkey

        public void AddCustomHotkey(IHotkeyBuilder builder, Dictionary<EnumOSDType,
            List<Func<HotkeyContext, Task>>> customHotkey)
        {
            // Common actions are registered before any custom ones.
            builder.AddCommonHotkeyActions(OSDControl);

            foreach (var action in customHotkey)
            {
                // Only AirPlane (F15) and Camera (F16) entries are used; other dictionary keys are
                // ignored. For each key, the OSD notification is registered ahead of the caller's
                // actions.
                if (action.Key == EnumOSDType.AirPlane)
                {
                    // The lambda has no await, so it runs synchronously and returns a completed
                    // task.
                    builder.AddAsyncAction("F15", async ctx =>
                    {
                        OSDControl.NotifyHotKeyPressed(EnumOSDType.AirPlane, null);
                    });
                    builder.AddAsyncActions("F15", action.Value);
                }
                else if (action.Key == EnumOSDType.Camera)
                {
                    builder.AddAsyncAction("F16", async ctx =>
                    {
                        OSDControl.NotifyHotKeyPressed(EnumOSDType.Camera, null);
                    });
                    builder.AddAsyncActions("F16", action.Value);
                }
            }

            #region 电源键
            // Registered on every call, whatever the dictionary holds, and it raises the Sys OSD.
            builder.AddAsyncAction("MediaPlayPause", async ctx =>
            {
                OSDControl.NotifyHotKeyPressed(EnumOSDType.Sys, null);
            });
            #endregion
        }

        #endregion

        #region IHardwareMonitorControl
        public void RefreshHardwareMonitor()
        {
            lock (_lockObject)
            {
                // Under the shared lock, so fan info is not refreshed while another driver call is
                // in progress.
                GARNELIA.Instance.UpdateFanInfo();
            }
        }
        #endregion

        #region  LED

        /// <summary>
        /// Only the keyboard module is handled; other devices do nothing. The hardware is set
        /// before the config is saved, so if the driver call throws, nothing is saved and the
        /// exception is swallowed.
        /// </summary>
        public void SetLEDAutoOff(EnumLEDModule device, EnumLEDAutoOff state, TimeSpan timeSpan)
        {
            try
            {
                lock (_lockObject)
                {
                    if (device == EnumLEDModule.Keyboard)
                    {
                        if (state == EnumLEDAutoOff.Off)
                        {
                            GARNELIA.Instance.SetSleepTimerTriggerOff();
                        }
                        else
                        {
                            // Fractional seconds are truncated: 90.7 s becomes 90.
                            GARNELIA.Instance.SetSleepTimerTrigger((int)timeSpan.TotalSeconds);
                        }


                        // The choice is saved only to the persister for the current keyboard type.
                        // Any other type programs the hardware but saves nothing.
                        if (_ledKeyboardType == LEDKeyboardType.MultiZone_LightBarLight)
                        {
                            _multiZone_LightBarLEDConfigPersister.Update(c =>
                            {
                                c.KeyboardLEDAutoOff = state;
                                c.KeyboardAutoOffTimeSpan = timeSpan;
                            });
                        }
                        else if (_ledKeyboardType == LEDKeyboardType.Perkey)
                        {
                            _perkeyLEDConfigPersister.Update(c =>
                            {
                                c.KeyboardLEDAutoOff = state;
                                c.KeyboardAutoOffTimeSpan = timeSpan;
                            });
                        }
                        else if (_ledKeyboardType == LEDKeyboardType.SimpleColor)
                        {
                            _ledConfigPersister.Update(c =>
                            {
                                c.KeyboardLEDAutoOff = state;
                                c.KeyboardAutoOffTimeSpan = timeSpan;
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Defaults to Off and 10 seconds, and a non-keyboard device returns these defaults
        /// unchanged.
        /// </summary>
        public EnumLEDAutoOff GetLEDAutoOff(EnumLEDModule device, out TimeSpan timeSpan)
        {
            timeSpan = TimeSpan.FromSeconds(10);
            EnumLEDAutoOff state = EnumLEDAutoOff.Off;
            try
            {
                if (device == EnumLEDModule.Keyboard)
                {
                    // The simple-colour persister is read first as a fallback. Multi-zone and
                    // per-key keyboards then overwrite both values with their own stored ones.
                    state = _ledConfigPersister.Get(c => c.KeyboardLEDAutoOff, (c, v) => c.KeyboardLEDAutoOff = v, EnumLEDAutoOff.Off).Value;
                    timeSpan = _ledConfigPersister.Get(c => c.KeyboardAutoOffTimeSpan, (c, v) => c.KeyboardAutoOffTimeSpan = v, TimeSpan.FromSeconds(10)).Value;

                    if (_ledKeyboardType == LEDKeyboardType.MultiZone_LightBarLight)
                    {
                        state = _multiZone_LightBarLEDConfigPersister.Get(c => c.KeyboardLEDAutoOff, (c, v) => c.KeyboardLEDAutoOff = v, EnumLEDAutoOff.Off).Value;
                        timeSpan = _multiZone_LightBarLEDConfigPersister.Get(c => c.KeyboardAutoOffTimeSpan, (c, v) => c.KeyboardAutoOffTimeSpan = v, TimeSpan.FromSeconds(10)).Value;

                    }
                    else if (_ledKeyboardType == LEDKeyboardType.Perkey)
                    {
                        state = _perkeyLEDConfigPersister.Get(c => c.KeyboardLEDAutoOff, (c, v) => c.KeyboardLEDAutoOff = v, EnumLEDAutoOff.Off).Value;
                        timeSpan = _perkeyLEDConfigPersister.Get(c => c.KeyboardAutoOffTimeSpan, (c, v) => c.KeyboardAutoOffTimeSpan = v, TimeSpan.FromSeconds(10)).Value;
                    }
                }
            }
            catch (Exception ex)
            {
                // Returns Off, but timeSpan keeps any value read before the exception.
                return EnumLEDAutoOff.Off;
            }

            return state;

        }

        /// <summary>
        /// timeSpans stays null for any device other than the keyboard.
        /// </summary>
        public EnumLEDAutoOff GetSupportedLEDAutoOff(EnumLEDModule device, out TimeSpan[] timeSpans)
        {
            timeSpans = null;
            try
            {
                if (device == EnumLEDModule.Keyboard)
                {
                    // Six choices, from 10 seconds to 10 minutes.
                    timeSpans = new TimeSpan[] {
                        TimeSpan.FromSeconds(10),
                        TimeSpan.FromSeconds(30),
                        TimeSpan.FromSeconds(60),
                        TimeSpan.FromSeconds(120),
                        TimeSpan.FromSeconds(300),
                        TimeSpan.FromSeconds(600)
                    };
                    // Flag combination: both Off and Custom are supported.
                    return EnumLEDAutoOff.Off | EnumLEDAutoOff.Custom;
                }
                return EnumLEDAutoOff.Unknown;
            }
            catch (Exception ex)
            {
                return EnumLEDAutoOff.Unknown;
            }

        }
       
        #endregion
    }
}
