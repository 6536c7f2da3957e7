/*
 * Exposes this notebook's fan, GPU-switch, sensor, keyboard-key, keyboard-LED, camera and
 * NVIDIA-power controls by forwarding each request to the GARNELIA.Instance driver. Every driver
 * call is made inside lock (_lockObject), except the Fn-lock and Win/Fn-swap support queries. User
 * choices are stored through _configPersister, _fanConfigPersister or _ledConfigPersister, and
 * each setter changes the hardware before it stores the choice. Most members catch every exception
 * and return a neutral value such as 0, None, Auto or Off instead of throwing. NVIDIA power
 * changes go through a debounce step built on _nvPowerLock, the _pending* fields and a
 * CancellationTokenSource, so that a quick run of requests reaches the hardware only once.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using evreNia.Notebook.Contracts;
using System.Text;
using System.Threading;
using GalvaLia;
using static GalvaLia.Features;
using evreNia.Notebook.Common;
using System.Threading.Tasks;

namespace evreNia.Selvorio
{
    public partial class SelvorioAPI : ISelvorioAPI, IDisposable
    {
        #region private



        /// <summary>
        /// Turns a list of [temperature, duty] points into the two fixed 10-byte arrays the driver
        /// takes, padding the unused slots with the last point. Example: [[40,30],[60,50],[80,100]]
        /// gives temps 40,60,80,80,…,80 and dutys 30,50,100,100,…,100. An empty input throws on
        /// input[-1], more than 10 points throws IndexOutOfRangeException, and any value above 255
        /// makes Convert.ToByte throw OverflowException.
        /// </summary>
        private void Convert2APICurve(uint[][] input, out byte[] temps, out byte[] dutys)
        {
            temps = new byte[10];
            dutys = new byte[10];
            for (int i = 0; i < input.Length; i++)
            {
                temps[i] = Convert.ToByte(input[i][0]);
                dutys[i] = Convert.ToByte(input[i][1]);
            }

            // Starts at the last real point, so that slot is written again with the same value
            // before the padding runs to index 9.
            for (int i = input.Length - 1; i < 10; i++)
            {
                temps[i] = Convert.ToByte(input[input.Length - 1][0]);
                dutys[i] = Convert.ToByte(input[input.Length - 1][1]);
            }
        }

        public bool SetCustomFan(List<CustomFanCurveInfo> curves)
        {
            try
            {
                // The mode is switched before the curves are sent. If anything later throws, the
                // catch block puts the mode back to Auto so it does not stay in CustomAdvanced
                // without valid curves.
                SetFanMode(EnumFanMode.CustomAdvanced);

                // The order is fixed: index 0 is the CPU curve and index 1 the GPU curve. A list
                // with fewer than two entries throws, and the catch turns that into a false
                // result.
                uint[][] cpuCurve = curves[0].Temp_FanDutyAry;
                uint[][] gpuCurve = curves[1].Temp_FanDutyAry;

                lock (_lockObject)
                {
                    Convert2APICurve(cpuCurve, out var temp1, out var duty1);
                    // The first argument picks the fan: 0 for the CPU curve, 1 for the GPU curve.
                    GARNELIA.Instance.SetCustomFanMode(0,temp1, duty1);
                    Convert2APICurve(gpuCurve, out var temp2, out var duty2);
                    GARNELIA.Instance.SetCustomFanMode(1,temp2, duty2);
                }

                // Raised only after both curves have been sent, so listeners never see
                // CustomAdvanced reported for a failed attempt.
                OnFanConfigChanged?.Invoke(this, new NotebookFanConfig() { FanMode = EnumFanMode.CustomAdvanced });

                return true;
            }
            catch (Exception)
            {
                SetFanMode(EnumFanMode.Auto);
                return false;
            }
        }

        #endregion

        #region IFanControl

        /// <summary>
        /// 获取风扇模式
        /// </summary>
        /// <returns>获取的风扇模式</returns>
        public EnumFanMode GetFanMode()
        {
            try
            {
                // Auto is handed to the persister as the fallback value; a failure while reading
                // also gives Auto.
                var mode = _fanConfigPersister.Get(
                    c => c.FanMode,
                    (c, v) => c.FanMode = v,
                    EnumFanMode.Auto
                );
                return mode.Value;
            }
            catch (Exception)
            {
                return EnumFanMode.Auto;
            }
        }

        public EnumFanMode GetSupportedFanMode()
        {
            try
            {
                // A fixed set of three modes, reported without asking the driver.
                return EnumFanMode.Auto | EnumFanMode.Overclock | EnumFanMode.CustomAdvanced;
            }
            catch (Exception)
            {
                return EnumFanMode.None;
            }
        }

        public uint SetFanSpeed(uint cpuSpeed, uint gpuSpeed)
        {
            try
            {
                // this feature is not supported
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }

        }

        public void GetFanSpeed(out uint cpuSpeed, out uint gpuSpeed)
        {
            // Both outputs start at 0, so a caller still gets 0 for any reading that throws.
            cpuSpeed = 0;
            gpuSpeed = 0;

            try
            {
                cpuSpeed = GetCpufanSpeed();
                gpuSpeed = GetGpufanSpeed();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region ICustomControl

        public void SaveCustomFanCurves(List<CustomFanCurveInfo> curves, List<Guid> curSelected)
        {
            // Only stores the curves and the selected IDs. Sending them to the fans is done by
            // SetCustomFan.
            _fanConfigPersister.SaveCustomFanCurves(curves, curSelected);
        }

        /// <summary>
        /// 加载恢复自定义风扇曲线
        /// </summary>
        /// <returns>曲线</returns>
        public List<CustomFanCurveInfo> GetCustomFanCurves(out List<Guid> curSelected)
        {
            return _fanConfigPersister.GetCustomFanCurves(out curSelected);
        }

        public List<CustomFanCurveInfo> GetDefaultConfigs()
        {
            return _fanConfigPersister.GetDefaultConfigs();
        }

        #region IGPUControl


        public EnumGPUMode GetSupportedGPUMode()
        {
            try
            {
                if (!DriverExist)
                    return EnumGPUMode.None;

                // Builds a flag set from the driver's capability checks: FORCE_DISCRETE adds
                // Discrete, FORCE_INTEGRATED adds Integrated, LINEAR_DISCRETE adds Dynamic and
                // OPTIMUS_DISCRETE adds Auto.
                EnumGPUMode modes = EnumGPUMode.None;
                lock (_lockObject)
                {
                    // Garnelia 设备不同型号GPU 模式有差异，先做好兼容性判断
                    if (GARNELIA.Instance.IsSupportGPUStatus(GPUStatusType.FORCE_DISCRETE))
                        modes = modes | EnumGPUMode.Discrete;

                    if (GARNELIA.Instance.IsSupportGPUStatus(GPUStatusType.FORCE_INTEGRATED))
                        modes = modes | EnumGPUMode.Integrated;

                    if (GARNELIA.Instance.IsSupportGPUStatus(GPUStatusType.LINEAR_DISCRETE))
                        modes = modes | EnumGPUMode.Dynamic;
                    if (GARNELIA.Instance.IsSupportGPUStatus(GPUStatusType.OPTIMUS_DISCRETE))
                        modes = modes | EnumGPUMode.Auto;
                }

                return modes;
            }
            catch (Exception)
            {
                return EnumGPUMode.None;
            }
        }

        public void SetGPUMode(EnumGPUMode mode)
        {
            try
            {
                if (!DriverExist)
                    return;

                lock (_lockObject)
                {
                    // The cached value returned by GetGPUMode is not changed here.
                    GARNELIA.Instance.SetGPUSwitchStatus(SelvorioEnum.Convert(mode));
                }

                // Starts shutdown.exe with -f -r -t 0, which forces an immediate restart with no
                // delay. Every caller of SetGPUMode reboots the machine if the driver call
                // succeeds.
                System.Diagnostics.Process.Start("shutdown.exe", "-f -r -t 0");
            }
            catch (Exception)
            {
            }
        }

        public EnumGPUMode GetGPUMode()
        {
            try
            {
                if (!DriverExist)
                    return EnumGPUMode.None;

                // 返回缓存的值
                if (_cachedGPUMode.HasValue)
                    return _cachedGPUMode.Value;

                lock (_lockObject)
                {
                    EnumGPUMode gpuMode = SelvorioEnum.Convert(GARNELIA.Instance.GetCurrentGPUStatus());
                    // Only a successful driver read is cached. If the read fails, None is returned
                    // and the next call tries the driver again.
                    _cachedGPUMode = gpuMode;
                    return gpuMode;
                }
            }
            catch (Exception)
            {
            }

            return EnumGPUMode.None;
        }

        #endregion

        #region IHardwareMonitorControl

        public uint GetCPUTem()
        {
            try
            {
                lock (_lockObject)
                {
                    // The driver result is cast to uint. A failed read also returns 0, so callers
                    // cannot tell a failure apart from a reading of zero.
                    return (uint)GARNELIA.Instance.GetCPUTemperature();
                }
            }
            catch (Exception ex)
            {
            }

            return 0;
        }

        public uint GetGPUTem()
        {
            try
            {
                lock (_lockObject)
                {
                    //for dGpu
                    return (uint)GARNELIA.Instance.GetGPUTemperature();
                }
            }
            catch (Exception ex)
            {
            }

            return 0;
        }

        public uint GetCpufanSpeed()
        {
            try
            {
                lock (_lockObject)
                {
                    return (uint)GARNELIA.Instance.GetCPUFanSpeed();
                }
            }
            catch (Exception ex)
            {
            }

            return 0;
        }

        public uint GetGpufanSpeed()
        {
            try
            {
                lock (_lockObject)
                {
                    return (uint)GARNELIA.Instance.GetGPUFanSpeed();
                }
            }
            catch (Exception ex)
            {
            }

            return 0;
        }

        /// <summary>
        /// Unlike the speed and temperature readers, this has no try/catch, so driver exceptions
        /// reach the caller.
        /// </summary>
        public uint GetCpuFanDuty(uint? speed)
        {
            lock (_lockObject)
            {
                return (uint)GARNELIA.Instance.GetCPUFanDuty();
            }
        }

        public uint GetGpuFanDuty(uint? speed)
        {
            lock (_lockObject)
            {
                return (uint)GARNELIA.Instance.GetGPUFanDuty();
            }
        }

        #endregion



        #endregion

        #region IWinLockControl

        public void SetWinLock(EnumWinLock flag)
        {
            try
            {
                // The flag is inverted for the driver: WinLockOff means the Windows key is
                // enabled.
                bool winKeyEnable = flag == EnumWinLock.WinLockOff;
                SetWinKeyEnable(winKeyEnable);

                // Stored only after the key change succeeds. If SetWinKeyEnable throws, the stored
                // setting stays unchanged.
                _configPersister.Update(c => c.WinLock = flag);
            }
            catch (Exception)
            {
            }
        }

        public EnumWinLock GetWinLock()
        {
            try
            {
                // WinLockOff is the fallback when nothing is stored, and also what is returned
                // when the read fails.
                var winlock = _configPersister.Get(
                    c => c.WinLock,
                    (c, v) => c.WinLock = v,
                    EnumWinLock.WinLockOff
                );
                return winlock.Value;
            }
            catch (Exception)
            {
            }

            return EnumWinLock.WinLockOff;
        }

        public EnumWinLock GetSupportedWinLock()
        {
            try
            {
                lock (_lockObject)
                {
                    if (GARNELIA.Instance.IsSupportWinKeyDisable())
                    {
                        return EnumWinLock.WinLockOff | EnumWinLock.WinLockOn;
                    }
                    return EnumWinLock.None;
                }
            }
            catch (Exception)
            {
                return EnumWinLock.None;
            }
        }

        #endregion

        #region ILEDControl

        public void GetSupportedLED(out EnumLEDModule supportedModule, out EnumAura supportedMode)
        {
            // Defaults are set before the try, so a keyboard type that matches neither branch, or
            // an exception, still reports the keyboard with BlackOut and Static.
            supportedModule = EnumLEDModule.Keyboard;
            supportedMode = EnumAura.BlackOut | EnumAura.Static;
            try
            {
                
                if (_ledKeyboardType == LEDKeyboardType.Simple15)
                {
                    supportedModule = EnumLEDModule.Keyboard;
                    supportedMode = EnumAura.BlackOut | EnumAura.Static;
                }
                else if (_ledKeyboardType == LEDKeyboardType.Perkey4Zones)
                {
                    supportedModule = EnumLEDModule.Keyboard;
                    supportedMode = GetSupportedPerkeyAura();
                }
                
            }
            catch (Exception)
            {
            }
        }

        public ColorInfo[] GetSupportedColorInfos(EnumLEDModule module)
        {
            try
            {
                // Only the Simple15 keyboard has a fixed colour palette. Every other type gets an
                // empty array.
                if (_ledKeyboardType == LEDKeyboardType.Simple15)
                {
                    return Get15ColorLEDKeyboardColor();
                }
                return new ColorInfo[] { };
            }
            catch (Exception)
            {
                return new ColorInfo[] { };
            }
        }

        public uint GetSupportedBriMax(EnumLEDModule module)
        {


            try
            {
                if (module == EnumLEDModule.Keyboard)
                {
                    return GetKeyboardMaxBrightness();
                }
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }

        }

        public void SetSimpleColorLED(EnumLEDModule module, EnumAura enumAura, uint bri, ColorInfo color)
        {
            try
            {
                // BlackOut is done by setting brightness to 0. The colour is still sent, and the
                // stored brightness becomes 0 as well.
                if (enumAura == EnumAura.BlackOut)
                    bri = 0;

                // Requests for any other module or keyboard type do nothing and are not stored.
                if (module == EnumLEDModule.Keyboard && _ledKeyboardType == LEDKeyboardType.Simple15)
                {
                    Set15ColorLEDKeyboardColor(color);
                    SetKeyboardBrightness((int)bri);

                    _ledConfigPersister.Update(c =>
                    {
                        c.KeyboardAuraMode = enumAura;
                        c.KeyboardBrightness = bri;
                        c.KeyboardLEDColor = color;
                    });

                }
            }
            catch (Exception)
            {
            }
        }

        public EnumAura GetSimpleColorLED(EnumLEDModule module, out uint bri, out ColorInfo color)
        {
            // These defaults are what the caller gets for a module or keyboard type that does not
            // match, or when a read throws.
            EnumAura ledMode = EnumAura.Static;
            bri = this._ledKeyboardScale;
            color = null;

            try
            {
                if (module == EnumLEDModule.Keyboard && _ledKeyboardType == LEDKeyboardType.Simple15)
                {
                    // The first palette colour is the fallback when no colour is stored. An empty
                    // palette makes First() throw, which leaves color null and the mode at Static.
                    color = Get15ColorLEDKeyboardColor().First();

                    color = _ledConfigPersister.Get<ColorInfo>(c => c.KeyboardLEDColor, (c, v) => c.KeyboardLEDColor = v, color);
                    ledMode = _ledConfigPersister.Get<Nullable<EnumAura>>(c => c.KeyboardAuraMode, (c, v) => c.KeyboardAuraMode = v, ledMode).Value;

                    // The brightness fallback is _ledKeyboardScale, set above, not 0.
                    bri = _ledConfigPersister.Get<Nullable<uint>>(c => c.KeyboardBrightness, (c, v) => c.KeyboardBrightness = v, bri).Value;
                }
            }
            catch (Exception)
            {
            }

            return ledMode;
        }

        #endregion

        #region ICameraControl

        public void SetCamera(EnumCamera flag)
        {
            try
            {
                // Only CameraOn turns the camera on; every other flag value turns it off.
                bool cameraOn = flag == EnumCamera.CameraOn;
                this.SetCameraStatus(cameraOn);

                _configPersister.Update(c => c.Camera = flag);
            }
            catch (Exception)
            {
            }
        }

        public EnumCamera GetCamera()
        {
            try
            {
                // CameraOn is the fallback when nothing is stored, but CameraOff is returned if
                // the read throws.
                var camera = _configPersister.Get(
                    c => c.Camera,
                    (c, v) => c.Camera = v,
                    EnumCamera.CameraOn
                );
                return camera.Value;
            }
            catch (Exception)
            {
                return EnumCamera.CameraOff;
            }
        }

        public EnumCamera GetSupportedCamera()
        {
            try
            {
                // Both states are always reported as supported, without asking the driver.
                return EnumCamera.CameraOn | EnumCamera.CameraOff;
            }
            catch (Exception)
            {
                return EnumCamera.NoCamera;
            }
        }

        #endregion


        #region IFnLockControl

        public void SetFnLock(EnumFnLock flag)
        {
            try
            {

                // Only FnLockOn locks the Fn key; any other value unlocks it before the flag is
                // stored.
                bool fnLock = flag == EnumFnLock.FnLockOn;
                this.SetFnKeyLock(fnLock);

                _configPersister.Update(c => c.Fn_Lock = flag);
            }
            catch (Exception)
            {
            }
        }

        public EnumFnLock GetFnLock()
        {
            try
            {
                var fn_lock = _configPersister.Get(
                    c => c.Fn_Lock,
                    (c, v) => c.Fn_Lock = v,
                    EnumFnLock.FnLockOff
                );
                return fn_lock.Value;
            }
            catch (Exception)
            {
                return EnumFnLock.FnLockOff;
            }
        }

        public EnumFnLock GetSupportedFnLock()
        {
            try
            {
                if (GARNELIA.Instance.IsSupportFnKeyLock())
                {
                    return EnumFnLock.FnLockOn | EnumFnLock.FnLockOff;
                }
                return EnumFnLock.None;
            }
            catch (Exception)
            {
                return EnumFnLock.None;
            }
        }
        #endregion


        #region IWin_FnSwap

        public void SetWin_FnSwap(EnumWin_FnSwap flag)
        {
            try
            {
                // Only Win_FnSwapOn turns the swap on; the flag is stored after the driver call
                // succeeds.
                bool winfnOn = flag == EnumWin_FnSwap.Win_FnSwapOn;
                this.SetWinFnSwitch(winfnOn);

                _configPersister.Update(c => c.Win_FnSwap = flag);
            }
            catch (Exception)
            {
            }
        }

        public EnumWin_FnSwap GetWin_FnSwap()
        {
            try
            {
                var win_fn_swap = _configPersister.Get(
                    c => c.Win_FnSwap,
                    (c, v) => c.Win_FnSwap = v,
                    EnumWin_FnSwap.Win_FnSwapOff
                );
                return win_fn_swap.Value;
            }
            catch (Exception)
            {
                return EnumWin_FnSwap.Win_FnSwapOff;
            }
        }

        public EnumWin_FnSwap GetSupportedWin_FnSwap()
        {
            try
            {
                if (GARNELIA.Instance.IsSupportWinFnSwitch())
                {
                    return EnumWin_FnSwap.Win_FnSwapOn | EnumWin_FnSwap.Win_FnSwapOff;
                }
                return EnumWin_FnSwap.None;
            }
            catch (Exception)
            {
                return EnumWin_FnSwap.None;
            }
        }
        #endregion


        #region INVPowerControl

        public void SetNVPower(EnumNVPower flag)
        {
            // The support check depends on GetGPUMode, so nothing is stored unless the GPU is in
            // Dynamic mode and the driver supports turning NVIDIA power off.
            if (GetSupportedNVPower() == EnumNVPower.None)
                return;

            // The stored value is the user's choice, not necessarily what the hardware gets.
            // SyncNVPower applies it only in Performance mode and uses the debounced path here.
            _configPersister.Update(x => x.NVPower = flag);
            SyncNVPower(GetSysMode());
            // Raised straight away with the requested flag, while the hardware change is still
            // waiting out the debounce delay.
            this.OnNotebookStateChanged?.Invoke(this, new NotebookConfig() { NVPower = flag });
        }

        public EnumNVPower GetNVPower()
        {
            // NVPowerOn is the fallback when nothing is stored. Unlike the other getters, this one
            // has no try/catch.
            var config = _configPersister.Get(
                c => c.NVPower,
                (c, v) => c.NVPower = v,
                EnumNVPower.NVPowerOn
            );
            return config.Value;
        }

        public EnumNVPower GetSupportedNVPower()
        {
            // NVIDIA power control is offered only while the GPU switch is in Dynamic mode; every
            // other mode reports None.
            if (this.GetGPUMode() != EnumGPUMode.Dynamic)
                return EnumNVPower.None;

            lock (_lockObject)
            {
                if (GARNELIA.Instance.IsSupportNVPowerOff())
                    return EnumNVPower.NVPowerOff | EnumNVPower.NVPowerOn;
            }

            return EnumNVPower.None;
        }

        /// <summary>
        /// Waits NVPOWER_MIN_INTERVAL_MS after the latest call before touching the hardware. Every
        /// new call cancels the earlier wait and replaces the pending values. Example: a call with
        /// NVPowerOn followed by a call with NVPowerOff before the interval ends gives one driver
        /// write, NVPowerOff, one interval after the second call.
        /// </summary>
        private void SyncNVPowerDebounced(EnumNVPower target, EnumSysMode sysMode)
        {
            if (!DriverExist)
                return;

            if (GetGPUMode() != EnumGPUMode.Dynamic)
                return;

            if (GetSupportedNVPower() == EnumNVPower.None)
                return;

            lock (_nvPowerLock)
            {
                // 更新待处理的状态（取最新的）
                _pendingNVPower = target;
                // The pending fields are shared with the delayed task, so they are written and
                // read only under _nvPowerLock.
                _pendingSysMode = sysMode;

                // 取消之前的延迟操作
                if (_nvPowerDebounceCts != null)
                {
                    // Cancelling makes the earlier task's Task.Delay throw
                    // OperationCanceledException, so that task never writes to the hardware.
                    _nvPowerDebounceCts.Cancel();
                    _nvPowerDebounceCts.Dispose();
                   _nvPowerDebounceCts = null;
                }

                // 创建新的CancellationTokenSource
                _nvPowerDebounceCts = new CancellationTokenSource();
                // The token is copied into a local variable, so the task keeps watching its own
                // source even after a later call replaces the field.
                var token = _nvPowerDebounceCts.Token;

                // 设置延迟，实现防抖
                Task.Run(async () =>
                {
                    try
                    {
                        // 等待指定的防抖间隔
                        await Task.Delay(NVPOWER_MIN_INTERVAL_MS, token);

                        // 如果没有被取消，则执行实际操作
                        if (!token.IsCancellationRequested)
                        {
                            // The pending values are read again when the task runs rather than
                            // captured when it starts. This way the task applies the newest
                            // request even if it won a race with a later call.
                            EnumNVPower finalTarget;
                            EnumSysMode finalSysMode;

                            lock (_nvPowerLock)
                            {
                                // 再次获取最新的状态
                                finalTarget = _pendingNVPower;
                                finalSysMode = _pendingSysMode;
                            }

                            ApplyNVPowerToHardware(finalTarget, finalSysMode);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // 任务被取消是正常的，无需处理
                    }
                    catch (Exception ex)
                    {
                    }
                }, token);
            }
        }

        /// <summary>
        /// Cancels any pending debounced write first, so a timer that fires later cannot overwrite
        /// the value applied here. The cancel happens even when the checks below stop the hardware
        /// write.
        /// </summary>
        private void SyncNVPowerImmediate(EnumNVPower target, EnumSysMode sysMode)
        {
            // 取消所有待处理的延迟操作
            lock (_nvPowerLock)
            {
                if (_nvPowerDebounceCts != null)
                {
                    _nvPowerDebounceCts.Cancel();
                    _nvPowerDebounceCts.Dispose();
                    _nvPowerDebounceCts = null;
                }
            }

            // 立即执行
            if (!DriverExist)
                return;

            if (GetGPUMode() != EnumGPUMode.Dynamic)
                return;

            if (GetSupportedNVPower() == EnumNVPower.None)
                return;

            ApplyNVPowerToHardware(target, sysMode);
        }

        private void SyncNVPower(EnumSysMode sysMode, bool immediate = false)
        {
            if (!DriverExist)
                return;

            if (GetGPUMode() != EnumGPUMode.Dynamic)
                return;

            if (GetSupportedNVPower() == EnumNVPower.None)
                return;

            // Only Performance mode uses the stored preference. Every other system mode forces
            // NVPowerOn. Example: a stored NVPowerOff in a non-Performance mode still sends
            // NVPowerOn, and the Off is applied on a later sync that runs in Performance mode.
            EnumNVPower target = sysMode == EnumSysMode.Performance ? GetNVPower() : EnumNVPower.NVPowerOn;

            // Callers choose immediate to skip the delay. The default path goes through the
            // debounce step.
            if (immediate)
            {
                SyncNVPowerImmediate(target, sysMode);
            }
            else
            {
                SyncNVPowerDebounced(target, sysMode);
            }
        }

        // 实际应用NVPower设置到硬件
        private void ApplyNVPowerToHardware(EnumNVPower flag, EnumSysMode sysMode)
        {
            lock (_lockObject)
            {
                // The driver takes a boolean: true for NVPowerOn, false for NVPowerOff.
                GARNELIA.Instance.SetNVIDIAPower(flag == EnumNVPower.NVPowerOn);
            }
        }

        #endregion
    }
}
