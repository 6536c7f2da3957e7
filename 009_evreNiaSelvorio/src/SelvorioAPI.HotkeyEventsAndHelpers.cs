/*
 * Handles hotkey codes from the notebook driver and wraps single driver calls for sensors,
 * keyboard lighting, charge limits, GPU mode support, key switching, the camera and driver
 * installation. Nearly every driver call goes through GalvaLia.GARNELIA.Instance while holding
 * _lockObject, and most wrappers return a neutral value first when DriverExist is false.
 * HotkeyEventHandler turns each code into some mix of a hardware change, a write to one of the
 * config persisters, an on-screen notice through _osdControl and a state-changed event, usually in
 * that order. Keyboard brightness is shared between the handler and SetKeyboardBrightness through
 * _lastKeyboardBri and the LED persister, so the order in which they write it matters.
 */
using GalvaLia;
using static GalvaLia.Features;
using evreNia.Notebook.Common;
using evreNia.Notebook.Contracts;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management;
using System.Text;

namespace evreNia.Selvorio
{
    public partial class SelvorioAPI : ISelvorioAPI, INotebookAPI, IDisposable, ISysModeControl, IBatteryChargeControl, ICustomFanControl, IFanControl, IGPUControl, IWinLockControl, ISimpleColorLEDControl, IWhiteLEDControl, IHardwareMonitorRefresh, IHardwareMonitorControl, IFnLockControl, IWin_FnSwapControl, ICameraControl, IAirPlaneControl, ICustomHotkey, IPerkeyLEDControl, IMultiZone_LightBarLEDControl, ILEDAutoOffControl, INVPowerControl
    {
        #region CLEVO兼容性检查

        /// <summary>
        /// Reads CPU and GPU temperatures and both fans' speed and duty in one pass under
        /// _lockObject, so other calls that take the same lock cannot run between the reads.
        /// Without a driver, an empty SelvorioDeviceInfo comes back.
        /// </summary>
        private SelvorioDeviceInfo GetSelvorioDeviceInfo()
        {
            if (!DriverExist)
                return new SelvorioDeviceInfo();
            lock (_lockObject)
            {
                SelvorioDeviceInfo resultSelvorioDeviceInfo = new SelvorioDeviceInfo();
                resultSelvorioDeviceInfo.CPUTemperature = GalvaLia.GARNELIA.Instance.GetCPUTemperature();
                var temp = GalvaLia.GARNELIA.Instance.GetGPUTemperature();
                // A GPU reading of 0 is not copied, so the property keeps whatever value the new
                // object starts with.
                if (temp != 0) resultSelvorioDeviceInfo.GPUTemperature = temp;
                resultSelvorioDeviceInfo.CPUFanSpeed = GalvaLia.GARNELIA.Instance.GetCPUFanSpeed();
                resultSelvorioDeviceInfo.CPUFanDuty = GalvaLia.GARNELIA.Instance.GetCPUFanDuty();
                resultSelvorioDeviceInfo.GPUFanSpeed = GalvaLia.GARNELIA.Instance.GetGPUFanSpeed();
                resultSelvorioDeviceInfo.GPUFanDuty = GalvaLia.GARNELIA.Instance.GetGPUFanDuty();
                return resultSelvorioDeviceInfo;
            }
        }

        /// <summary>
        /// Reports the touchpad state as a bool. Hotkey code 0 uses it to choose between the on and
        /// off notices.
        /// </summary>
        private bool GetTouchPadStatus()
        {
            lock (_lockObject)
            {
                return GalvaLia.GARNELIA.Instance.GetTouchPadStatus();
            }
        }

        #endregion

        #region HotkeyEvents

        /// <summary>
        /// Dispatches one hotkey code from the driver. Any exception in a branch is caught and
        /// dropped. The rest of that branch is then skipped, so the event may not be raised, but
        /// nothing reaches the caller. Codes that are not listed only print a console line.
        /// </summary>
        private void HotkeyEventHandler(int obj)
        {
            try
            {
                switch (obj)
                {
                    case 0:
                        // Code 0 carries no state of its own, so the current touchpad state is
                        // read to pick the notice.
                        var touchPadStatus = GetTouchPadStatus();
                        _osdControl.NotifyHotKeyPressed((touchPadStatus ? EnumOSDType.TouchPadOn : EnumOSDType.TouchPadOff));

                        break;
                    case 1:
                        // Codes 1 and 2 already name the camera state. They only show the notice
                        // and raise the event; no driver call is made here.
                        _osdControl.NotifyHotKeyPressed(EnumOSDType.CameraOn);
                        OnNotebookStateChanged?.Invoke(this, new NotebookConfig()
                        { Camera = EnumCamera.ON });
                        break;
                    case 2:
                        _osdControl.NotifyHotKeyPressed(EnumOSDType.CameraOff);
                        OnNotebookStateChanged?.Invoke(this, new NotebookConfig()
                        { Camera = EnumCamera.OFF });
                        break;
                    case 3:
                        {
                            // Code 3 steps brightness up by one and wraps to 0 past the top. With
                            // _ledKeyboardScale 4, 2 becomes 3 with KeyboardPlus, and 4 becomes
                            // (4+1)%5 = 0 with KeyboardMinus because the old value is larger.
                            // PerKey and light-bar keyboards pass the result to their own helpers,
                            // and a missing brightness counts as 0.
                            if (_ledKeyboardType == LEDKeyboardType.PerKey)
                            {
                                var curPerkeyLEDConfig = GetPerkeyLEDInfo();
                                var nextKeyboardBrightness = (curPerkeyLEDConfig.KeyboardBrightness.GetValueOrDefault() + 1) % (_ledKeyboardScale + 1);
                                HandlePerkeyBrightnessHotkey(nextKeyboardBrightness, curPerkeyLEDConfig.KeyboardBrightness.GetValueOrDefault(), curPerkeyLEDConfig.KeyboardBrightness.GetValueOrDefault() > nextKeyboardBrightness ? EnumOSDType.KeyboardMinus : EnumOSDType.KeyboardPlus);
                            }
                            else if (_ledKeyboardType == LEDKeyboardType.MultiZone_LightBar)
                            {
                                var curLEDConfig = GetMultiZone_LightBarLEDInfo();
                                var nextKeyboardBrightness = (curLEDConfig.KeyboardBrightness.GetValueOrDefault() + 1) % (_ledKeyboardScale + 1);
                                HandleMultiZoneBrightnessHotkey(nextKeyboardBrightness, curLEDConfig.KeyboardBrightness.GetValueOrDefault(), curLEDConfig.KeyboardBrightness.GetValueOrDefault() > nextKeyboardBrightness ? EnumOSDType.KeyboardMinus : EnumOSDType.KeyboardPlus);
                            }
                            else
                            {
                                // Other keyboard types keep brightness in the LED persister.
                                // _ledKeyboardScale is the third argument, the value used when
                                // none is stored, so a fresh config starts at full brightness.
                                var curKeyboardBrightness = _ledConfigPersister.Get(c => c.KeyboardBrightness, (c, v) => c.KeyboardBrightness = v, _ledKeyboardScale).Value;
                                var nextKeyboardBrightness = (curKeyboardBrightness + 1) % (_ledKeyboardScale + 1);
                                SetKeyboardBrightness((int)nextKeyboardBrightness);
                                // SetKeyboardBrightness has already set _lastKeyboardBri and
                                // persisted this level. These lines write the same value again,
                                // then add the notice and the event.
                                _ledConfigPersister.Update(c => c.KeyboardBrightness = nextKeyboardBrightness);
                                _lastKeyboardBri = nextKeyboardBrightness;
                                _osdControl.NotifyHotKeyPressed(curKeyboardBrightness > nextKeyboardBrightness ? EnumOSDType.KeyboardMinus : EnumOSDType.KeyboardPlus);
                                // The event derives the aura from brightness, NonstopLighting
                                // above 0 and NONE at 0, rather than reading the stored aura.
                                OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig()
                                {
                                    KeyboardBrightness = nextKeyboardBrightness,
                                    KeyboardAuraMode = (nextKeyboardBrightness > 0) ? EnumAura.NonstopLighting : EnumAura.NONE
                                });
                            }
                        }
                        break;
                    case 4:
                        {
                            // Code 4 toggles the backlight. PerKey and light-bar keyboards use
                            // their own toggle helpers.
                            if (_ledKeyboardType == LEDKeyboardType.PerKey)
                            {
                                HandlePerkeyToggleHotkey();
                            }
                            else if (_ledKeyboardType == LEDKeyboardType.MultiZone_LightBar)
                            {
                                HandleMultiZoneToggleHotkey();
                            }
                            else
                            {
                                // For other types the stored aura decides the direction.
                                // NonstopLighting means the light is on and gets turned off; any
                                // other aura turns it on.
                                var curKeyboardBrightness = _ledConfigPersister.Get(c => c.KeyboardBrightness, (c, v) => c.KeyboardBrightness = v, _ledKeyboardScale).Value;
                                var curAura = _ledConfigPersister.Get(c => c.KeyboardAuraMode, (c, v) => c.KeyboardAuraMode = v, EnumAura.NONE);
                                // beforeBri is what _lastKeyboardBri will hold afterwards. Turning
                                // off, it becomes the level being switched off; turning on, it
                                // stays the earlier remembered level.
                                var beforeBri = _lastKeyboardBri;
                                if (curAura == EnumAura.NonstopLighting)
                                {
                                    curAura = EnumAura.NONE;
                                    beforeBri = curKeyboardBrightness;
                                    curKeyboardBrightness = 0;
                                }
                                else
                                {
                                    curAura = EnumAura.NonstopLighting;
                                    // Turning on restores the remembered level, or full scale when
                                    // 0 is remembered. With scale 4, a keyboard on at 3 goes off
                                    // and remembers 3, and the next press brings it back at 3.
                                    // With a memory of 0, it comes on at 4.
                                    curKeyboardBrightness = (_lastKeyboardBri == 0) ? _ledKeyboardScale : _lastKeyboardBri;
                                }

                                SetKeyboardBrightness((int)curKeyboardBrightness);
                                // This write must follow SetKeyboardBrightness, which sets
                                // _lastKeyboardBri to the value just applied. When turning off,
                                // that value is 0, and without this line the next press would come
                                // back at full scale instead of the earlier level.
                                _lastKeyboardBri = beforeBri;

                                // Brightness and aura are written in one update, so the next
                                // toggle reads a matching pair.
                                _ledConfigPersister.Update(c =>
                                {
                                    c.KeyboardBrightness = curKeyboardBrightness;
                                    c.KeyboardAuraMode = curAura;
                                });
                                _osdControl.NotifyHotKeyPressed(curAura == EnumAura.NonstopLighting ? EnumOSDType.KeyboardOn : EnumOSDType.KeyboardOff);
                                OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig()
                                {
                                    KeyboardBrightness = curKeyboardBrightness,
                                    KeyboardAuraMode = (curKeyboardBrightness > 0) ? EnumAura.NonstopLighting : EnumAura.NONE
                                });
                            }
                        }
                        break;
                    case 5:
                        {
                            // Code 5 steps up and stops at the top. At _ledKeyboardScale it
                            // returns before any change, notice or event. Below the top the modulo
                            // never wraps, so the next level is simply one more.
                            if (_ledKeyboardType == LEDKeyboardType.PerKey)
                            {
                                var curPerkeyLEDConfig = GetPerkeyLEDInfo();
                                var curKeyboardBrightness = curPerkeyLEDConfig.KeyboardBrightness.GetValueOrDefault();
                                if (curKeyboardBrightness == _ledKeyboardScale) return;
                                var nextKeyboardBrightness = (curKeyboardBrightness + 1) % (_ledKeyboardScale + 1);
                                HandlePerkeyBrightnessHotkey(nextKeyboardBrightness, curPerkeyLEDConfig.KeyboardBrightness.GetValueOrDefault(), EnumOSDType.KeyboardPlus);
                            }
                            else if (_ledKeyboardType == LEDKeyboardType.MultiZone_LightBar)
                            {
                                var curLEDConfig = GetMultiZone_LightBarLEDInfo();
                                var curKeyboardBrightness = curLEDConfig.KeyboardBrightness.GetValueOrDefault();
                                if (curKeyboardBrightness == _ledKeyboardScale) return;
                                var nextKeyboardBrightness = (curKeyboardBrightness + 1) % (_ledKeyboardScale + 1);
                                HandleMultiZoneBrightnessHotkey(nextKeyboardBrightness, curLEDConfig.KeyboardBrightness.GetValueOrDefault(), EnumOSDType.KeyboardPlus);
                            }
                            else
                            {
                                // Same pattern for other types: at the top nothing happens.
                                // Otherwise the level is applied, persisted, remembered, announced
                                // with KeyboardPlus and reported.
                                var curKeyboardBrightness = _ledConfigPersister.Get(c => c.KeyboardBrightness, (c, v) => c.KeyboardBrightness = v, _ledKeyboardScale).Value;
                                if (curKeyboardBrightness == _ledKeyboardScale) return;
                                curKeyboardBrightness = (curKeyboardBrightness + 1) % (_ledKeyboardScale + 1);
                                SetKeyboardBrightness((int)curKeyboardBrightness);
                                _ledConfigPersister.Update(c => c.KeyboardBrightness = curKeyboardBrightness);
                                _lastKeyboardBri = curKeyboardBrightness;
                                _osdControl.NotifyHotKeyPressed(EnumOSDType.KeyboardPlus);
                                OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig()
                                {
                                    KeyboardBrightness = curKeyboardBrightness,
                                    KeyboardAuraMode = (curKeyboardBrightness > 0) ? EnumAura.NonstopLighting : EnumAura.NONE
                                });
                            }
                        }
                        break;
                    case 6:
                        {
                            // Code 6 steps down and stops at 0. At 0 it returns before any change,
                            // notice or event.
                            if (_ledKeyboardType == LEDKeyboardType.PerKey)
                            {
                                var curPerkeyLEDConfig = GetPerkeyLEDInfo();
                                var curKeyboardBrightness = curPerkeyLEDConfig.KeyboardBrightness.GetValueOrDefault();
                                if (curKeyboardBrightness == 0) return;
                                // Brightness is unsigned, so stepping down adds _ledKeyboardScale
                                // and takes the remainder by scale+1, which equals one less for
                                // any level from 1 up. With scale 4, 3 becomes (3+4)%5 = 2 and 1
                                // becomes 5%5 = 0.
                                var nextKeyboardBrightness = (curKeyboardBrightness + _ledKeyboardScale) % (_ledKeyboardScale + 1);
                                HandlePerkeyBrightnessHotkey(nextKeyboardBrightness, curPerkeyLEDConfig.KeyboardBrightness.GetValueOrDefault(), EnumOSDType.KeyboardMinus);
                            }
                            else if (_ledKeyboardType == LEDKeyboardType.MultiZone_LightBar)
                            {
                                var curLEDConfig = GetMultiZone_LightBarLEDInfo();
                                var curKeyboardBrightness = curLEDConfig.KeyboardBrightness.GetValueOrDefault();
                                if (curKeyboardBrightness == 0) return;
                                var nextKeyboardBrightness = (curKeyboardBrightness + _ledKeyboardScale) % (_ledKeyboardScale + 1);
                                HandleMultiZoneBrightnessHotkey(nextKeyboardBrightness, curLEDConfig.KeyboardBrightness.GetValueOrDefault(), EnumOSDType.KeyboardMinus);
                            }
                            else
                            {
                                // Other types follow the same steps as code 5, going down, and
                                // announce KeyboardMinus.
                                var curKeyboardBrightness = _ledConfigPersister.Get(c => c.KeyboardBrightness, (c, v) => c.KeyboardBrightness = v, _ledKeyboardScale).Value;
                                if (curKeyboardBrightness == 0) return;
                                curKeyboardBrightness = (curKeyboardBrightness + _ledKeyboardScale) % (_ledKeyboardScale + 1);
                                SetKeyboardBrightness((int)curKeyboardBrightness);
                                _ledConfigPersister.Update(c => c.KeyboardBrightness = curKeyboardBrightness);
                                _lastKeyboardBri = curKeyboardBrightness;
                                _osdControl.NotifyHotKeyPressed(EnumOSDType.KeyboardMinus);
                                OnLEDConfigChanged?.Invoke(this, new NotebookLEDConfig()
                                {
                                    KeyboardBrightness = curKeyboardBrightness,
                                    KeyboardAuraMode = (curKeyboardBrightness > 0) ? EnumAura.NonstopLighting : EnumAura.NONE
                                });
                            }
                        }
                        break;
                    case 7:
                        // Code 7 only shows the performance-switch notice and changes no mode
                        // here.
                        _osdControl.NotifyHotKeyPressed(EnumOSDType.InstantPerformanceSwitch);
                        break;
                    case 15:
                        {
                            // Code 15 records CustomSpeed as the fan mode, and code 16 below
                            // records BIOSControl. Neither calls the fan hardware here. Each only
                            // persists the mode, shows its notice and raises OnFanConfigChanged.
                            NotebookFanConfig curFanConfig = new NotebookFanConfig()
                            {
                                FanMode = EnumFanMode.CustomSpeed
                            };

                            _fanConfigPersister.Update(nc => nc.FanMode = curFanConfig.FanMode);

                            _osdControl.NotifyHotKeyPressed(EnumOSDType.IncreaseFanPower);

                            OnFanConfigChanged?.Invoke(this, new NotebookFanConfig()
                            { FanMode = curFanConfig.FanMode });
                        }
                        break;
                    case 16:
                        {
                            NotebookFanConfig curFanConfig = new NotebookFanConfig()
                            {
                                FanMode = EnumFanMode.BIOSControl
                            };

                            _fanConfigPersister.Update(nc => nc.FanMode = curFanConfig.FanMode);

                            _osdControl.NotifyHotKeyPressed(EnumOSDType.DecreaseFanPower);

                            OnFanConfigChanged?.Invoke(this, new NotebookFanConfig()
                            { FanMode = curFanConfig.FanMode });
                        }
                        break;
                    case 17:
                        {
                            // Code 17 cycles the system mode. The stored mode, or
                            // GetDefaultSysMode() when none is stored, is passed to GetNextEnum
                            // with a list that includes PowerSaving only when
                            // _supportedPowerSavingMode is set.
                            var curSysMode = _configPersister.Get(c => c.SysMode, (c, v) => c.SysMode = v, GetDefaultSysMode()).Value;

                            var nextSysMode = EnumSysMode.Custom;

                            if (_supportedPowerSavingMode)
                                nextSysMode = GetNextEnum(curSysMode, new List<EnumSysMode>() { EnumSysMode.PowerSaving, EnumSysMode.Entertainment, EnumSysMode.Turbo, EnumSysMode.Sport });
                            else
                                nextSysMode = GetNextEnum(curSysMode, new List<EnumSysMode>() { EnumSysMode.Entertainment, EnumSysMode.Turbo, EnumSysMode.Sport });

                            // A Custom result is replaced by Turbo, so this hotkey never sets
                            // Custom.
                            if (nextSysMode == EnumSysMode.Custom) nextSysMode = EnumSysMode.Turbo;

                            // The mode is applied to the hardware first, then persisted, announced
                            // with the mode-specific notice and reported.
                            SetSysMode(nextSysMode);
                            _configPersister.Update(nc => nc.SysMode = nextSysMode);
                            _osdControl.NotifySysModeHotKeyPressed(nextSysMode);
                            OnNotebookStateChanged?.Invoke(this, new NotebookConfig()
                            { SysMode = nextSysMode });
                        }
                        break;
                    case 18:
                        {
                            // Code 18 flips Fn lock: OFF and ON swap. UNSUPPORTED stays as it is
                            // and skips the write, the notice and the event.
                            var value = GetFnLock();
                            if (value == EnumFnLock.OFF)
                                value = EnumFnLock.ON;
                            else if (value == EnumFnLock.ON)
                                value = EnumFnLock.OFF;
                            if (value != EnumFnLock.UNSUPPORTED)
                            {
                                SetFnLock(value);
                                _osdControl.NotifyHotKeyPressed(value == EnumFnLock.ON ? EnumOSDType.FnLockOn : EnumOSDType.FnLockOff);
                                OnNotebookStateChanged?.Invoke(this, new NotebookConfig()
                                { Fn_Lock = value });
                            }
                        }
                        break;
                    case 19:
                        // Code 19 sends no notice. It reads the current airplane state and reports
                        // it in the event.
                        OnNotebookStateChanged?.Invoke(this, new NotebookConfig()
                        { AirPlane = GetAirPlane() });
                        break;
                    default:
                        Console.WriteLine("Received unknown hotkey event.");
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region API

        /// <summary>
        /// Builds the palette of 15 named colors for the fifteen-color keyboard as a new array on
        /// each call. Some entries use named System.Drawing colors; the rest use explicit ARGB
        /// values with alpha 255.
        /// </summary>
        private static ColorInfo[] Create15ColorLEDKeyboardColors()
        {
            return new[]{
                                        new ColorInfo("Sea Green",System.Drawing.Color.SeaGreen),
                                        new ColorInfo("Spring Green", System.Drawing.Color.SpringGreen),
                                        new ColorInfo("Lime", System.Drawing.Color.Lime),
                                        new ColorInfo("Chartreuse", System.Drawing.Color.Chartreuse),
                                        new ColorInfo("Spring Bud", System.Drawing.Color.FromArgb(255, 170, 255, 0)),
                                        new ColorInfo("Yellow", System.Drawing.Color.Yellow),
                                        new ColorInfo("Coral", System.Drawing.Color.Coral),
                                        new ColorInfo("Orange", System.Drawing.Color.Orange),
                                        new ColorInfo("Red", System.Drawing.Color.Red),
                                        new ColorInfo("Bright Pink", System.Drawing.Color.FromArgb(255, 255, 0, 127)),
                                        new ColorInfo("Shocking Pink", System.Drawing.Color.FromArgb(255, 255, 0, 200)),
                                        new ColorInfo("French Violet", System.Drawing.Color.FromArgb(255, 127, 0, 200)),
                                        new ColorInfo("Medium Blue", System.Drawing.Color.MediumBlue),
                                        new ColorInfo("Ocean Boat Blue", System.Drawing.Color.FromArgb(255, 0, 127, 200)),
                                        new ColorInfo("Ming", System.Drawing.Color.FromArgb(255, 63, 127, 63)),};
        }

        #region 15颜色灯控制

        /// <summary>
        /// Returns the FifteenColorLEDKeyboardColors field itself, so all callers share that one
        /// array.
        /// </summary>
        private ColorInfo[] Get15ColorLEDKeyboardColor()
        {
            return FifteenColorLEDKeyboardColors;
        }

        /// <summary>
        /// Returns false for a null color. Otherwise it sends the color to the driver and returns
        /// true.
        /// </summary>
        private bool Set15ColorLEDKeyboardColor(ColorInfo colorInfo)
        {
            if (colorInfo == null) return false;

            lock (_lockObject)
            {
                if (colorInfo != null)
                {
                    // ToArgb packs the color into one 32-bit int, with alpha in the top byte
                    // followed by red, green and blue. That int is what the driver receives.
                    int value = colorInfo.Color.ToArgb();
                    GalvaLia.GARNELIA.Instance.Set15ColorLEDKeyboardColor(value);
                    return true;
                }

                return false;
            }
        }

        #endregion

        #region BrightnessControl

        /// <summary>
        /// Turns the driver's brightness scale into the highest level index, one less than the
        /// count reported: a scale of 5 means levels 0 to 4 and returns 4. Returns 0 when there is
        /// no driver, for types not listed and for reported scales below 1.
        /// </summary>
        private uint GetKeyboardMaxBrightness()
        {
            if (!DriverExist) return 0;
            lock (_lockObject)
            {
                if (_ledKeyboardType == LEDKeyboardType.White)
                {
                    var scale = GalvaLia.GARNELIA.Instance.GetWhiteLEDKeyboardBrightnessScale();
                    if (scale > 0) return (uint)(scale - 1);
                }
                else if (_ledKeyboardType == LEDKeyboardType.Fifteen_Colors)
                {
                    // A reported scale of 0 is raised to 1 before the subtraction, so the
                    // maximum never goes below zero.
                    return (uint)Math.Max(GalvaLia.GARNELIA.Instance.Get15ColorLEDKeyboardBrightnessScale(), 1) - 1;
                }
                else if (_ledKeyboardType == LEDKeyboardType.PerKey)
                {
                    return (uint)Math.Max(GalvaLia.GARNELIA.Instance.GetPerkeyKeyboardBrightnessScale(), 1) - 1;
                }
                else if (_ledKeyboardType == LEDKeyboardType.Multizone || _ledKeyboardType == LEDKeyboardType.MultiZone_LightBar)
                {
                    var scale = GalvaLia.GARNELIA.Instance.GetMultiZoneKeyboardBrightnessScale();
                    return (uint)(scale > 0 ? scale - 1 : 0);
                }
                return 0;
            }
        }

        /// <summary>
        /// Applies a brightness level. PerKey keyboards change it through their full LED info and
        /// return early, before the lock, without touching _lastKeyboardBri or the LED persister.
        /// Other types call the matching driver setter under the lock, then record the level in
        /// _lastKeyboardBri and the LED persister.
        /// </summary>
        private void SetKeyboardBrightness(int Brightness)
        {
            if (!DriverExist) return;
            if (_ledKeyboardType == LEDKeyboardType.PerKey)
            {
                var curLedInfo = GetPerkeyLEDInfo();
                curLedInfo.KeyboardBrightness = (uint)Brightness;
                if (Brightness == 0)
                {
                    // At 0 the current aura is kept in _lastPerkeyAura, so a later nonzero level
                    // can bring it back. A null aura is remembered as Static.
                    if (curLedInfo.KeyboardAuraMode != EnumAura.NONE) _lastPerkeyAura = curLedInfo.KeyboardAuraMode.GetValueOrDefault(EnumAura.Static);
                    curLedInfo.KeyboardAuraMode = EnumAura.NONE;
                }
                else if (curLedInfo.KeyboardAuraMode == EnumAura.NONE)
                {
                    // Lighting up from NONE restores the remembered aura, or Static when NONE was
                    // remembered.
                    curLedInfo.KeyboardAuraMode = _lastPerkeyAura == EnumAura.NONE ? EnumAura.Static : _lastPerkeyAura;
                }
                SetLEDInfo(curLedInfo);
                return;
            }

            // A Multizone keyboard without a light bar matches no branch here, so only the
            // remembered level and the stored brightness change.
            lock (_lockObject)
            {
                if (_ledKeyboardType == LEDKeyboardType.White)
                {
                    GalvaLia.GARNELIA.Instance.SetWhiteLEDKeyboardBrightness(Brightness);
                }
                else if (_ledKeyboardType == LEDKeyboardType.Fifteen_Colors)
                {
                    GalvaLia.GARNELIA.Instance.Set15ColorLEDKeyboardBrightness(Brightness);
                }
                else if (_ledKeyboardType == LEDKeyboardType.MultiZone_LightBar)
                {
                    GalvaLia.GARNELIA.Instance.SetMultiZoneKeyboardBrightness(Brightness);
                }
                _lastKeyboardBri = (uint)Brightness;
                _ledConfigPersister.Update(c => c.KeyboardBrightness = (uint)Brightness);
            }
        }
        #endregion

        #region 插电保护

        /// <summary>
        /// Charge-limit wrappers: each takes the lock, forwards one driver call and returns false,
        /// null or 0 when no driver is present. Callers of the enum-value lists must therefore
        /// handle null.
        /// </summary>
        public bool GetFlexiChargerStatus()
        {
            if (!DriverExist) return false;
            {
                lock (_lockObject)
                {
                    return GalvaLia.GARNELIA.Instance.GetFlexiChargerStatus();
                }
            }
        }

        public List<int> GetFlexiChargerStartChargeEnumValues()
        {
            if (!DriverExist) return null;
            lock (_lockObject)
            {
                return GalvaLia.GARNELIA.Instance.GetFlexiChargerStartChargeEnumValues();
            }
        }

        public int GetFlexiChargerCurrentStartChargeValue()
        {
            if (!DriverExist) return 0;
            lock (_lockObject)
            {
                return GalvaLia.GARNELIA.Instance.GetFlexiChargerCurrentStartChargeValue();
            }
        }

        public List<int> GetFlexiChargerStopChargeEnumValues()
        {
            if (!DriverExist) return null;
            lock (_lockObject)
            {
                return GalvaLia.GARNELIA.Instance.GetFlexiChargerStopChargeEnumValues();
            }
        }

        public int GetFlexiChargerCurrentStopChargeValue()
        {
            if (!DriverExist) return 0;
            lock (_lockObject)
            {
                return GalvaLia.GARNELIA.Instance.GetFlexiChargerCurrentStopChargeValue();
            }
        }

        /// <summary>
        /// Sends the start and stop values with true as the first argument. Returns the driver's
        /// int result unchanged, or 0 when there is no driver.
        /// </summary>
        public int SetFlexiChargerSettings(int StartCharge, int StopCharge)
        {
            if (!DriverExist) return 0;
            lock (_lockObject)
            {
                return GalvaLia.GARNELIA.Instance.SetFlexiChargerSettings(true, StartCharge, StopCharge);
            }
        }

        /// <summary>
        /// Sends false with the fixed values 90 and 100 and discards the driver's result.
        /// </summary>
        public void SetMaxCharger()
        {
            if (!DriverExist) return;
            lock (_lockObject)
            {
                GalvaLia.GARNELIA.Instance.SetFlexiChargerSettings(false, 90, 100);
            }
        }
        #endregion

        #region GPUSetting
        /// <summary>
        /// Maps the notebook GPU mode to the driver's enum through SelvorioEnum.Convert before
        /// asking whether it is supported. Returns false without a driver.
        /// </summary>
        public bool IsSupportGPUStatus(EnumGPUMode gPUStatusType)
        {
            if (!DriverExist) return false;
            lock (_lockObject)
            {
                return GalvaLia.GARNELIA.Instance.IsSupportGPUStatus(SelvorioEnum.Convert(gPUStatusType));
            }
        }
        #endregion

        #region WIN键和Fn键切换

        /// <summary>
        /// Key-switching wrappers: each takes the lock and forwards its flag, or does nothing
        /// without a driver. No state is kept on this side.
        /// </summary>
        private void SetWinFnSwitch(bool isWinFnSwitch)
        {
            if (!DriverExist) return;
            lock (_lockObject)
            {
                GalvaLia.GARNELIA.Instance.SetWinFnSwitch(isWinFnSwitch);
            }
        }

        private void SetFnKeyLock(bool isWinFnSwitch)
        {
            if (!DriverExist) return;
            lock (_lockObject)
            {
                GalvaLia.GARNELIA.Instance.SetFnKeyLock(isWinFnSwitch);
            }
        }

        private void SetWinKeyEnable(bool isWinkeyEnable)
        {
            if (!DriverExist) return;
            lock (_lockObject)
            {
                GalvaLia.GARNELIA.Instance.SetWinKeyEnable(isWinkeyEnable);
            }
        }
        #endregion

        #region CameraControl

        /// <summary>
        /// Without a driver this returns false, the same value as a camera that is off.
        /// </summary>
        private bool GetCameraStatus()
        {
            if (!DriverExist) return false;
            lock (_lockObject)
            {
                return GalvaLia.GARNELIA.Instance.GetCameraStatus();
            }
        }

        private void SetCameraStatus(bool CameraStatus)
        {
            if (!DriverExist) return;
            lock (_lockObject)
            {
                GalvaLia.GARNELIA.Instance.SetCameraStatus(CameraStatus);
            }
        }
        #endregion

        #region InstallGarnelia

        /// <summary>
        /// Runs the driver installer through a shell command. cd /d switches both drive and folder
        /// to the installer folder under the application base directory, and &amp;&amp; runs
        /// InstallDCHUDriver.exe with -i only if that change of folder succeeded. Execute receives
        /// the command and 0.
        /// </summary>
        private void InstallGarnelia()
        {
            string cmd = "cd /d " + AppDomain.CurrentDomain.BaseDirectory + "evreNia\\Notebook\\NotebookSDK\\Garnelia\\GarneliaDCHUDriver" + " && InstallDCHUDriver.exe" + " -i";
            Execute(cmd, 0);
        }

        /// <summary>
        /// Differs from the install command only in the -u flag.
        /// </summary>
        private void UnInstallGarnelia()
        {
            // The uninstall uses the same installer folder as the install.
            string cmd = "cd /d " + AppDomain.CurrentDomain.BaseDirectory + "evreNia\\Notebook\\NotebookSDK\\Garnelia\\GarneliaDCHUDriver" + " && InstallDCHUDriver.exe" + " -u";
            Execute(cmd, 0);
        }

        /// <summary>
        /// Decides whether the driver is installed by using WMI to look for a Plug and Play device
        /// named exactly deviceName, which defaults to "Acpi Bridge". A null or empty name returns
        /// false without running a query, and any match count above zero returns true.
        /// </summary>
        private bool IsInstallGarnelia(string deviceName = "Acpi Bridge")
        {
            if (!string.IsNullOrEmpty(deviceName))
            {
                // The name sits inside a single-quoted WQL string, so backslashes are doubled
                // first and single quotes are then escaped. Reversing the order would double the
                // backslashes added for the quotes.
                string escapedName = deviceName.Replace("\\", "\\\\").Replace("'", "\\'");
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Name = '" + escapedName + "'"))
                {
                    if (searcher.Get().Count > 0)
                        return true;
                    else
                        return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion

        #endregion
    }
}
