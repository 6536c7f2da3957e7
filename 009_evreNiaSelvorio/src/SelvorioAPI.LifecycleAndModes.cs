/*
 * Starts, stops and reports on a notebook's hardware controls through the GARNELIA SDK, and stores
 * user choices in JSON config persisters. Load must run first: it creates the persisters,
 * initialises the SDK and reads the keyboard LED type, maximum brightness and hyper-mode support,
 * and the other methods depend on these fields. Power events reapply LED and fan settings after
 * wake and put the fan into Auto before sleep, passing the Custom choice across sleep in
 * isCustomBeforeSleep. GetNotebookCapabilities and GetNotebookState build snapshots from the
 * per-feature getters. The system-mode, battery and fan setters call the SDK and also write the
 * choice to config.
 */
using GalvaLia;
using static GalvaLia.Features;
using evreNia.Notebook.Common;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Mappings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace evreNia.Selvorio
{
    public partial class SelvorioAPI : ISelvorioAPI, INotebookAPI, IDisposable, ISysModeControl, IBatteryChargeControl, ICustomFanControl, IFanControl, IGPUControl, IWinLockControl, ISimpleColorLEDControl, IWhiteLEDControl, IHardwareMonitorRefresh, IHardwareMonitorControl, IFnLockControl, IWin_FnSwapControl, ICameraControl, IAirPlaneControl, ICustomHotkey, IPerkeyLEDControl, IMultiZone_LightBarLEDControl, ILEDAutoOffControl, INVPowerControl
    {
        //处理新版电源事件
        private void OnPowerStateChanged(object sender, PowerChangedEventArgs e)
        {
            // Suspend and resume handling never run at the same time. If the semaphore is not free
            // within 30 seconds the event is dropped with no state change, and the return comes
            // before the try, so Release runs only when Wait succeeded.
            if (!sleepResumeLock.Wait(30000))
                return;
            try
            {
                // Only ResumeAutomatic and Suspend are handled. Any other power event falls
                // through to the finally block and only releases the semaphore.
                if (e.Event == EnumPowerEvent.ResumeAutomatic)
                {
                    //系统唤醒
                    GARNELIA.Instance.Initial(false, 0);
                    // Removing the handler before adding it attaches it exactly once after resume.
                    // Removing a delegate that is not attached does nothing, so this works whether
                    // or not the Suspend branch ran first.
                    GARNELIA.Instance.HotkeyEvent -= this.HotkeyEventHandler;
                    GARNELIA.Instance.HotkeyEvent += this.HotkeyEventHandler;

                    //重设键盘亮度和LED状态
                    uint ledBrightness = _ledConfigPersister.Get(c => c.KeyboardBrightness, (c, v) => c.KeyboardBrightness = v, _ledKeyboardScale) ?? _ledKeyboardScale;

                    // Each LED keyboard type reapplies its own saved state and raises
                    // OnLEDConfigChanged so listeners see the restored config. Topbar and
                    // Undefined keyboards get nothing here.
                    if (_ledKeyboardType == LEDKeyboardType.SimpleColor)
                    {
                        // When no colour has been saved, the first of the 15 supported keyboard
                        // colours is used.
                        var ledColor = _ledConfigPersister.Get(c => c.KeyboardLEDColor, (c, v) => c.KeyboardLEDColor = v, Get15ColorLEDKeyboardColor().First());
                        // A simple-colour keyboard is always restored as Static on the left
                        // keyboard module, whatever aura mode it had before sleep.
                        SetSimpleColorLED(EnumLEDModule.LeftKeyboard, EnumAura.Static, ledBrightness, ledColor);
                        OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig
                        {
                            KeyboardBrightness = ledBrightness,
                            KeyboardLEDColor = ledColor
                        });
                    }
                    if (_ledKeyboardType == LEDKeyboardType.PerkeyMode)
                    {
                        var perkeyLEDConfig = GetPerkeyLEDInfo();
                        SetLEDInfo(perkeyLEDConfig);
                        OnLEDConfigChanged?.Invoke(this, perkeyLEDConfig);
                    }
                    // The Suspend branch set the multi-zone brightness to 0. Writing the full
                    // saved multi-zone config back here is what lights the keyboard again.
                    if (_ledKeyboardType == LEDKeyboardType.MultiZone_LightBar)
                    {
                        var multiZoneLEDConfig = GetMultiZone_LightBarLEDInfo();
                        SetMultiZone_LightBarLEDInfo(multiZoneLEDConfig);
                        OnLEDConfigChanged?.Invoke(this, multiZoneLEDConfig);
                    }
                    //风扇模式切换
                    var fanMode = GetFanMode();
                    // During Suspend, SetFanMode(Auto) also wrote Auto to the fan config, so this
                    // flag is the only record of a Custom mode across sleep. Example: Custom
                    // before sleep and Auto now gives Custom again. With no flag set, the current
                    // mode is simply reapplied.
                    if (isCustomBeforeSleep && fanMode != EnumFanMode.Custom)
                    {
                        isCustomBeforeSleep = false;
                        fanMode = EnumFanMode.Custom;
                        SetFanMode(fanMode);
                    }
                    else
                    {
                        SetFanMode(fanMode);
                    }
                    // The flag is cleared on both paths so a later resume does not force Custom
                    // again unless another Suspend sets it.
                    isCustomBeforeSleep = false;
                    _fanConfigPersister.Set((c, v) => c.FanMode = v, fanMode);

                    // Only FanMode is filled in, and listeners get a config without curves.
                    OnFanConfigChanged?.Invoke(this, new NotebookFanConfig
                    {
                        FanMode = fanMode,
                    });

                    //重设性能模式
                    SyncNVPower(GetSysMode(), false);
                }
                else if (e.Event == EnumPowerEvent.Suspend)
                {
                    // Before sleep, a Custom fan mode is switched to Auto and remembered, the
                    // multi-zone keyboard is dimmed to 0, and hotkey events are unsubscribed until
                    // resume adds the handler back.
                    var stopWatch = Stopwatch.StartNew();

                    //进入睡眠之前 强制切换到自动模式
                    if (GetFanMode() == EnumFanMode.Custom)
                    {
                        isCustomBeforeSleep = true;
                        SetFanMode(EnumFanMode.Auto);
                    }
                    //切换键盘灯状态
                    if (_ledKeyboardType == LEDKeyboardType.MultiZone_LightBar)
                    {
                        GARNELIA.Instance.SetMultiZoneKeyboardBrightness(0);
                    }

                    GARNELIA.Instance.HotkeyEvent -= this.HotkeyEventHandler;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                this.sleepResumeLock.Release();
            }
        }

        //键盘接管方法
        private bool CheckUseGalvaLia()
        {
            lock (_lockObject)
            {
                // Every SDK call in Load and CheckUseGalvaLia is serialised on _lockObject.
                return GARNELIA.Instance.CheckUseGalvaLia();
            }
        }

        #region 核心

        /// <summary>
        /// Order matters here. The persisters are built before the SDK block because
        /// SyncNVPower(GetSysMode()) at its end reads _configPersister. The driver check throws
        /// before any SDK call when the bridge is not installed.
        /// </summary>
        public void Load()
        {
            try
            {
                if (this.Loaded)
                    return;

                this._powerControl = new NotebookPowerControl();
                this._osdControl = new NotebookOSDControl();

                // The power handler is attached before the driver check, so it stays attached even
                // when Load throws there.
                this._powerControl.OnPowerStateChanged += this.OnPowerStateChanged;

                this._configPersister = new ConfigPersister<NotebookConfig>("SelvorioConfig.json", "Configs", 500);
                this._fanConfigPersister = new ConfigPersister<NotebookFanConfig>("SelvorioFanConfig.json", "Configs", 500);
                this._ledConfigPersister = new ConfigPersister<NotebookLEDConfig>("SelvorioLEDConfig.json", "Configs", 500);

                //设置匹配键值
                string key_26 = NotebookMappings.MatchKey(this.HardwareStaticInfo.PCName);

                //始终使用新版Api
                string flag = "Acpi Bridge";
                this.DriverExist = IsInstallGarnelia(flag);
                if (!this.DriverExist)
                    throw new Exception("没有安装驱动");

                lock (_lockObject)
                {
                    //SDK初始化
                    GARNELIA.Instance.Initial(false, 0);
                    // The hotkey handler is attached once here. The resume path detaches and
                    // reattaches it, and the suspend path and Dispose detach it.
                    GARNELIA.Instance.HotkeyEvent += this.HotkeyEventHandler;

                    //获取LED键盘类型
                    _ledKeyboardType = GARNELIA.Instance.GetLEDKeyboardType();

                    //获取键盘最大亮度
                    _ledKeyboardScale = GetKeyboardMaxBrightness();

                    //暂不支持省电模式
                    _supportedPowerSavingMode = false;

                    //调用接口获取是否支持火箭模式
                    key_26 = NotebookMappings.MatchKey(this.HardwareStaticInfo.PCName);
                    // The hyper/water-cooling mode is enabled only for machines whose matched
                    // PC-name key appears in NotebookMappings.SELVORIOHyperMode.
                    _supportedHyperMode = !string.IsNullOrEmpty(NotebookMappings.SELVORIOHyperMode.FirstOrDefault(key => key.Equals(key_26)));

                    //由LED键盘类型判断是否支持LED扩展功能
                    switch (this._ledKeyboardType)
                    {
                        //逐键灯  LED扩展功能
                        case LEDKeyboardType.PerkeyMode:
                            this._perkeyLEDConfigPersister = new ConfigPersister<PerkeyLEDConfig>("PerkeyLEDConfig.json", "Configs", 500);
                            break;
                        //光带(4分区) LED扩展功能
                        case LEDKeyboardType.MultiZone_LightBar:
                            this._multiZone_LightBarLEDConfigPersister = new ConfigPersister<MultiZone_LightBarConfig>("MultiZone_LightBarLEDConfig.json", "Configs", 500);
                            break;
                        //不支持键盘灯
                        case LEDKeyboardType.Undefined:
                        case LEDKeyboardType.Topbar:
                        case LEDKeyboardType.SimpleColor:
                        default:
                            break;
                    }

                    //返回当前GPU状态
                    _cachedGPUMode = SelvorioEnum.Convert(GARNELIA.Instance.GetCurrentGPUStatus());

                    // The NV power setting is synchronised with the saved system mode at start-up,
                    // the same call the resume path makes.
                    SyncNVPower(GetSysMode(), false);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Loaded = true;
            }
        }

        /// <summary>
        /// Teardown cancels pending NV-power work first, then unhooks and disposes the power
        /// control, the persisters and the hotkey subscription. Any exception in it is ignored.
        /// </summary>
        public void Dispose()
        {
            try
            {
                //清理性能模式
                lock (_nvPowerLock)
                {
                    if (_nvPowerDebounceCts != null)
                    {
                        _nvPowerDebounceCts.Cancel();
                        _nvPowerDebounceCts.Dispose();
                        _nvPowerDebounceCts = null;
                    }
                }

                if (_powerControl != null)
                {
                    // The handler is detached before the power control is disposed so no power
                    // event reaches this object during teardown.
                    _powerControl.OnPowerStateChanged -= OnPowerStateChanged;
                    _powerControl.Dispose();
                }

                _configPersister?.Dispose();
                _fanConfigPersister?.Dispose();
                _ledConfigPersister?.Dispose();
                _perkeyLEDConfigPersister?.Dispose();
                _multiZone_LightBarLEDConfigPersister?.Dispose();

                //取消注册系统热键事件
                GARNELIA.Instance.HotkeyEvent -= this.HotkeyEventHandler;
            }
            catch (Exception)
            {
                // 忽略清理资源时的异常
            }
        }

        #endregion

        #region INotebookAPI

        /// <summary>
        /// 获取当前笔记本的所有电脑能力集
        /// </summary>
        /// <returns></returns>
        public NotebookCapabilities GetNotebookCapabilities()
        {
            // Any exception from a getter discards the partial result and returns an empty
            // NotebookCapabilities, so callers never get a half-filled set.
            try
            {
                NotebookCapabilities caps = new NotebookCapabilities();

                caps.SupportedSysMode = GetSupportedSysMode();
                caps.SupportedFanMode = GetSupportedFanMode();
                caps.SupportedGPUMode = GetSupportedGPUMode();
                caps.SupportedWinLock = GetSupportedWinLock();
                caps.SupportedWin_FnSwap = GetSupportedWin_FnSwap();
                caps.SupportedFnLock = GetSupportedFnLock();
                caps.SupportedCamera = GetSupportedCamera();
                caps.SupportedAirPlane = GetSupportedAirPlane();
                caps.SupportedNVPower = GetSupportedNVPower();

                //支持的LED模块和灯效
                GetSupportedLED(out EnumLEDModule supportedLEDModule, out EnumAura supportedKeyboardAura);
                caps.SupportedLEDModule = supportedLEDModule;
                caps.SupportedKeyboardAura = supportedKeyboardAura;
                //支持充电模式能力
                EnumBatteryChargeMode supportedChargeMode = GetSupportedBatteryChargeMode();
                GetSupportedBatteryChargeLevels(out uint[] supportedInitCharges, out uint[] supportedStopCharges);
                caps.SupportedBatteryChargeMode = supportedChargeMode;
                caps.InitCharges = supportedInitCharges;
                caps.StopCharges = supportedStopCharges;

                caps.MaxKeyboardBrightness = _ledKeyboardScale;
                caps.SupportedKeyboardColors = Get15ColorLEDKeyboardColor();

                caps.SupportedHardwareMonitorCapability = GetSupportedHardwareMonitor();
                // The common hotkey capabilities are fixed flags, not read from the device.
                caps.SupportedCommonHotkeyCapability = EnumCommonHotkeyCapablity.System | EnumCommonHotkeyCapablity.Lighting | EnumCommonHotkeyCapablity.Camera | EnumCommonHotkeyCapablity.AirPlane;

                // Water-cooling support is reported only when Load found the machine's key in the
                // hyper-mode list.
                if (_supportedHyperMode)
                {
                    caps.IsSupportWaterCooling_26 = true;
                }

                //对LED键盘扩展功能继续设置
                if (_ledKeyboardType == LEDKeyboardType.PerkeyMode)
                {
                    caps.SupportedKeyboardLEDAutoOff = GetSupportedLEDAutoOff(EnumLEDModule.LeftKeyboard, out var supportedAutoOffTimeSpan);
                    caps.SupportedKeyboardAutoOffTimeSpans = supportedAutoOffTimeSpan;
                    caps.LEDExCapabilities = BuildPerkeyLEDExCapabilities();
                }
                else if (_ledKeyboardType == LEDKeyboardType.MultiZone_LightBar)
                {
                    caps.SupportedKeyboardLEDAutoOff = GetSupportedLEDAutoOff(EnumLEDModule.LeftKeyboard, out var supportedAutoOffTimeSpan);
                    caps.SupportedKeyboardAutoOffTimeSpans = supportedAutoOffTimeSpan;
                    caps.LEDExCapabilities = BuildMultiZone_LightBarLEDExCapabilities();
                }
                else if (_ledKeyboardType == LEDKeyboardType.SimpleColor)
                {
                    caps.SupportedKeyboardLEDAutoOff = GetSupportedLEDAutoOff(EnumLEDModule.LeftKeyboard, out var supportedAutoOffTimeSpan);
                    caps.SupportedKeyboardAutoOffTimeSpans = supportedAutoOffTimeSpan;
                }

                return caps;
            }
            catch (Exception)
            {
                return new NotebookCapabilities();
            }
        }

        /// <summary>
        /// 获取当前笔记本的所有电脑能力状态
        /// 此方法实现将覆盖完成能力集中的部分状态
        /// </summary>
        /// <returns></returns>
        public NotebookState GetNotebookState()
        {
            // All getters run inside one try, so a failure in any of them returns an empty
            // NotebookState instead of a partial one.
            try
            {
                EnumSysMode sysMode = GetSysMode();
                EnumGPUMode gpuMode = GetGPUMode();
                EnumWinLock winLock = GetWinLock();
                EnumWin_FnSwap win_FnSwap = GetWin_FnSwap();
                EnumFnLock fnLock = GetFnLock();
                EnumCamera camera = GetCamera();
                EnumBatteryChargeMode chargeMode = GetBatteryChargeMode(out uint initCharge, out uint stopCharge);
                EnumFanMode fanMode = GetFanMode();

                // 获取自定义风扇曲线
                List<CustomFanCurveInfo> customFanCurves = GetCustomFanCurves(out List<Guid> curveIds);
                EnumAirPlane airPlane = GetAirPlane();
                EnumNVPower nvPower = GetNVPower();

                // Multi-zone and per-key keyboards report their own config types. Every other
                // type, Topbar and Undefined included, is read as a simple-colour left keyboard.
                INotebookLEDConfig notebookLEDConfig;
                if (_ledKeyboardType == LEDKeyboardType.MultiZone_LightBar)
                {
                    notebookLEDConfig = GetMultiZone_LightBarLEDInfo();
                }
                else if (_ledKeyboardType == LEDKeyboardType.PerkeyMode)
                {
                    notebookLEDConfig = GetPerkeyLEDInfo();
                }
                else
                {
                    EnumAura auraMode = GetSimpleColorLED(EnumLEDModule.LeftKeyboard, out uint keyboardBrightness, out ColorInfo colorInfo);
                    EnumLEDAutoOff autoOff = GetLEDAutoOff(EnumLEDModule.LeftKeyboard, out TimeSpan autoOffTimeSpan);
                    notebookLEDConfig = new NotebookLEDConfig
                    {
                        KeyboardLEDColor = colorInfo,
                        KeyboardAuraMode = auraMode,
                        KeyboardBrightness = keyboardBrightness,
                        KeyboardAutoOffTimeSpan = autoOffTimeSpan,
                        KeyboardLEDAutoOff = autoOff,
                    };
                }

                // 合并
                return new NotebookState
                {
                    NotebookConfig = new NotebookConfig
                    {
                        SysMode = sysMode,
                        GPUMode = gpuMode,
                        WinLock = winLock,
                        Win_FnSwap = win_FnSwap,
                        Fn_Lock = fnLock,
                        Camera = camera,
                        BatteryChargeMode = chargeMode,
                        InitCharge = initCharge,
                        StopCharge = stopCharge,
                        AirPlane = airPlane,
                        NVPower = nvPower
                    },
                    NotebookFanConfig = new NotebookFanConfig
                    {
                        FanMode = fanMode,
                        FanCurves = customFanCurves,
                        CurCpuCurveId = curveIds.FirstOrDefault(id => customFanCurves.Any(c => c.Id == id && c.Region == EnumFanControlRegion.Processor)),
                        CurGpuCurveId = curveIds.FirstOrDefault(id => customFanCurves.Any(c => c.Id == id && c.Region == EnumFanControlRegion.DiscreteGraphics))
                    },
                    NotebookLEDConfig = notebookLEDConfig
                };
            }
            catch (Exception)
            {
                return new NotebookState();
            }
        }

        #endregion

        #region ISysModeControl

        private EnumSysMode GetDefaultSysMode()
        {
            return EnumSysMode.Smart;
        }

        /// <summary>
        /// 获取当前笔记本的全局模式
        /// </summary>
        public EnumSysMode GetSysMode()
        {
            try
            {
                // .Value assumes the persister returns a value. If it returns null, the exception
                // is caught and default(EnumSysMode) is returned, not Smart.
                EnumSysMode sysMode = this._configPersister.Get(c => c.SysMode, (c, v) => c.SysMode = v, GetDefaultSysMode()).Value;

                return sysMode;
            }
            catch (Exception)
            {
                return default(EnumSysMode);
            }
        }

        /// <summary>
        /// 设置当前笔记本的全局模式
        /// </summary>
        /// <param name="mode"></param>
        public void SetSysMode(EnumSysMode mode)
        {
            // The mode is applied to the hardware before it is saved. If SetSituationalMode
            // throws, the exception is swallowed and the saved SysMode stays as it was.
            try
            {
                //设置cm模式
                SetSituationalMode(mode);

                //保存配置
                this._configPersister.Update(c => c.SysMode = mode);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 获取当前设备支持的全局模式
        /// </summary>
        public EnumSysMode GetSupportedSysMode()
        {
            try
            {
                // Silent, Smart and Turbo are always offered. Saving and Hyper are added only
                // through the flags set in Load.
                EnumSysMode supportedSysMode = EnumSysMode.Silent | EnumSysMode.Smart | EnumSysMode.Turbo;

                //是否能获取：SetColorfulPowerSavingSituationalMode
                if (_supportedPowerSavingMode)
                {
                    supportedSysMode |= EnumSysMode.Saving;
                }
                //是否能获取：SetColorfulTurboMaxSituationSituationalMode
                if (_supportedHyperMode)
                {
                    supportedSysMode |= EnumSysMode.Hyper;
                }

                return supportedSysMode;
            }
            catch (Exception)
            {
                return EnumSysMode.UnSupported;
            }
        }

        #endregion

        #region IBatteryChargeControl

        /// <summary>
        /// 设置当前笔记本的充电模式
        /// </summary>
        public void SetBatteryChargeMode(EnumBatteryChargeMode mode, uint initCharge = 0, uint stopCharge = 0)
        {
            try
            {
                // Mymode_ThreeYear ignores the caller's levels and uses fixed 70/80. Mymode_Self
                // passes the caller's levels through, cast to int. Mymode_Max calls SetMaxCharger.
                // Any other mode only updates config.
                if (mode == EnumBatteryChargeMode.Mymode_Max)
                {
                    SetMaxCharger();
                }
                else if (mode == EnumBatteryChargeMode.Mymode_ThreeYear)
                {
                    initCharge = 70;
                    stopCharge = 80;
                    SetFlexiChargerSettings((int)initCharge, (int)stopCharge);
                }
                else if (mode == EnumBatteryChargeMode.Mymode_Self)
                {
                    SetFlexiChargerSettings((int)initCharge, (int)stopCharge);
                }

                //保存配置
                this._configPersister.Update(c =>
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
        /// 获取当前笔记本的充电模式
        /// </summary>
        public EnumBatteryChargeMode GetBatteryChargeMode(out uint initCharge, out uint stopCharge)
        {
            // The out values are set before the try so they are assigned even when reading config
            // throws. In that case the caller gets 70/80 together with Mymode_OFF.
            initCharge = 70;
            stopCharge = 80;
            try
            {
                //从配置文件获取
                var batteryChargeMode = this._configPersister.Get(c => c.BatteryChargeMode, (c, v) => c.BatteryChargeMode = v, EnumBatteryChargeMode.Mymode_Max).Value;
                initCharge = this._configPersister.Get(c => c.InitCharge, (c, v) => c.InitCharge = v, 70u).Value;
                stopCharge = this._configPersister.Get(c => c.StopCharge, (c, v) => c.StopCharge = v, 80u).Value;

                return batteryChargeMode;
            }
            catch (Exception)
            {
                return EnumBatteryChargeMode.Mymode_OFF;
            }
        }

        /// <summary>
        /// 获取当前笔记本功能支持的充电模式
        /// </summary>
        public EnumBatteryChargeMode GetSupportedBatteryChargeMode()
        {
            try
            {
                //是否支持
                if (!GARNELIA.Instance.IsSupportFlexiCharger())
                    return EnumBatteryChargeMode.Mymode_OFF;

                return EnumBatteryChargeMode.Mymode_Max | EnumBatteryChargeMode.Mymode_ThreeYear | EnumBatteryChargeMode.Mymode_Self;
            }
            catch (Exception)
            {
                return EnumBatteryChargeMode.Mymode_OFF;
            }
        }

        /// <summary>
        /// 获取当前供电模式支持的充电等级
        /// </summary>
        public void GetSupportedBatteryChargeLevels(out uint[] initCharges, out uint[] stopCharges)
        {
            // Both out arrays start empty so they stay empty when a getter throws.
            initCharges = new uint[0];
            stopCharges = new uint[0];
            try
            {
                initCharges = GetFlexiChargerStartChargeEnumValues()?.Select(i => (uint)i).ToArray();
                stopCharges = GetFlexiChargerStopChargeEnumValues()?.Select(i => (uint)i).ToArray();
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region ICustomFanControl

        /// <summary>
        /// 设置当前笔记本风扇
        /// </summary>
        public void SetFanMode(EnumFanMode mode)
        {
            try
            {
                //获取当前的模式
                EnumSysMode sysMode = this._configPersister.Get(c => c.SysMode, (c, v) => c.SysMode = v, GetDefaultSysMode()) ?? GetDefaultSysMode();
                //换成SDK枚举
                FanModeEx modeEx = SelvorioEnum.ConvertEx(mode);

                //保存配置
                this._fanConfigPersister.Update(c => c.FanMode = mode);

                //默认为无风扇曲线
                CustomFanTables tables = null;

                //自定义风扇，写风扇曲线
                if (mode == EnumFanMode.Custom)
                {
                    //显卡风扇的时候一定有显卡曲线
                    List<CustomFanCurveInfo> customFanCurves = GetCustomFanCurves(out List<Guid> ids);

                    // The curve order in the list decides the mapping: index 0 becomes Fan1 and
                    // index 1 becomes Fan2. The list needs at least two curves, or the indexing
                    // throws and is caught below.
                    Convert2APICurve(customFanCurves[0].Temp_FanDutyAry, out byte[] t1, out byte[] d1);
                    Convert2APICurve(customFanCurves[1].Temp_FanDutyAry, out byte[] t2, out byte[] d2);

                    tables = new CustomFanTables
                    {
                        Fan1 = new CustomFanTable
                        {
                            temp = t1,
                            speed = d1
                        },
                        Fan2 = new CustomFanTable
                        {
                            temp = t2,
                            speed = d2
                        }
                    };
                }

                // One SDK call sets the system mode, the fan mode and any custom fan tables
                // together.
                GARNELIA.Instance.SetColorfulSituationalMode(SelvorioEnum.Convert(sysMode), modeEx, tables);
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
