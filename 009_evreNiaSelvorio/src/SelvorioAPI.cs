/*
 * Reads, stores and applies the multi-zone keyboard and light bar LED settings, and handles the
 * keyboard brightness and on/off hotkeys for this lighting. Stored settings come from the
 * multi-zone config persister and are filled with hardware-derived defaults. Writes first update
 * the persister, then push brightness, speed, effect and zone colors to the GARNELIA singleton
 * while holding _lockObject. The _multiZoneApplyFailed flag is how SetMultiZone_LightBarLEDInfo
 * reports the outcome, since it swallows every exception. The hotkey handlers follow one pattern:
 * read the current config, change brightness and aura, call the setter, check that flag, and only
 * then show the OSD and raise OnLEDConfigChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Drawing;
using System.Threading;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Common;
using GalvaLia;
using static GalvaLia.Features;

namespace evreNia.Selvorio
{
    public partial class SelvorioAPI : ISelvorioAPI, INotebookAPI, IDisposable, ISysModeControl, IBatteryChargeControl,
        ICustomFanControl, IFanControl, IGPUControl, IWinLockControl, ISimpleColorLEDControl, IWhiteLEDControl,
        IHardwareMonitorRefresh, IHardwareMonitorControl, IFnLockControl, IWin_FnSwapControl, ICameraControl,
        IAirPlaneControl, ICustomHotkey, IPerkeyLEDControl, IMultiZone_LightBarLEDControl, ILEDAutoOffControl,
        INVPowerControl
    {
        private CancellationTokenSource _nvPowerDebounceCts;
        private EnumNVPower _pendingNVPower;
        private EnumSysMode _pendingSysMode;
        private const int NVPOWER_MIN_INTERVAL_MS = 4000;
        private LEDKeyboardType _ledKeyboardType;
        private uint _ledKeyboardScale;
        private bool _supportedPowerSavingMode;
        private bool _supportedHyperMode;
        /// <summary>
        /// Last nonzero multi-zone brightness, set by the setter and the toggle hotkey, so the
        /// toggle can restore it after switching the lights off.
        /// </summary>
        private uint _lastKeyboardBri;
        private NotebookPowerControl _powerControl;
        private NotebookOSDControl _osdControl;
        private ConfigPersister<NotebookConfig> _configPersister;
        private ConfigPersister<NotebookFanConfig> _fanConfigPersister;
        private ConfigPersister<NotebookLEDConfig> _ledConfigPersister;
        private ConfigPersister<PerkeyLEDConfig> _perkeyLEDConfigPersister;
        private ConfigPersister<MultiZone_LightBarConfig> _multiZone_LightBarLEDConfigPersister;
        private bool isCustomBeforeSleep;
        private EnumGPUMode? _cachedGPUMode;
        /// <summary>
        /// True unless the most recent SetMultiZone_LightBarLEDInfo call reached its end; the
        /// hotkey handlers use it to skip the OSD and change event after a failed apply.
        /// </summary>
        private bool _multiZoneApplyFailed;

        /// <summary>
        /// Builds the current config from stored values, with the given third argument as the
        /// fallback for each field; when the persister is null or anything throws, it returns the
        /// full default config instead. Auto-off state is read live for the keyboard module rather
        /// than from the multi-zone store.
        /// </summary>
        public MultiZone_LightBarConfig GetMultiZone_LightBarLEDInfo()
        {
            try
            {
                if (_multiZone_LightBarLEDConfigPersister == null)
                {
                    return CreateDefaultMultiZone_LightBarConfig();
                }

                ColorInfo defaultColor = GetDefaultMultiZoneColor();
                uint maxBrightness = GetMultiZoneMaxBrightness();
                uint maxSpeed = GetMultiZoneMaxSpeed();
                EnumLEDAutoOff autoOff = GetLEDAutoOff(EnumLEDModule.Keyboard, out TimeSpan autoOffTimeSpan);

                return new MultiZone_LightBarConfig
                {
                    KeyboardAuraMode = _multiZone_LightBarLEDConfigPersister.Get(c => c.KeyboardAuraMode,
                        (c, v) => c.KeyboardAuraMode = v,
                        EnumAura.DirectMode).Value,
                    KeyboardBrightness = _multiZone_LightBarLEDConfigPersister.Get(c => c.KeyboardBrightness,
                        (c, v) => c.KeyboardBrightness = v,
                        maxBrightness).Value,
                    KeyboardLEDSpeed = _multiZone_LightBarLEDConfigPersister.Get(c => c.KeyboardLEDSpeed,
                        (c, v) => c.KeyboardLEDSpeed = v,
                        maxSpeed).Value,
                    IsSync = _multiZone_LightBarLEDConfigPersister.Get(c => c.IsSync,
                        (c, v) => c.IsSync = v,
                        true),
                    KeyboardAZoneLEDColor = _multiZone_LightBarLEDConfigPersister.Get(c => c.KeyboardAZoneLEDColor,
                        (c, v) => c.KeyboardAZoneLEDColor = v,
                        defaultColor),
                    KeyboardBZoneLEDColor = _multiZone_LightBarLEDConfigPersister.Get(c => c.KeyboardBZoneLEDColor,
                        (c, v) => c.KeyboardBZoneLEDColor = v,
                        defaultColor),
                    KeyboardCZoneLEDColor = _multiZone_LightBarLEDConfigPersister.Get(c => c.KeyboardCZoneLEDColor,
                        (c, v) => c.KeyboardCZoneLEDColor = v,
                        defaultColor),
                    KeyboardDZoneLEDColor = _multiZone_LightBarLEDConfigPersister.Get(c => c.KeyboardDZoneLEDColor,
                        (c, v) => c.KeyboardDZoneLEDColor = v,
                        defaultColor),
                    LightBarLEDColor = _multiZone_LightBarLEDConfigPersister.Get(c => c.LightBarLEDColor,
                        (c, v) => c.LightBarLEDColor = v,
                        defaultColor),
                    KeyboardAutoOffTimeSpan = autoOffTimeSpan,
                    KeyboardLEDAutoOff = autoOff
                };
            }
            catch (Exception)
            {
                return CreateDefaultMultiZone_LightBarConfig();
            }
        }

        /// <summary>
        /// Resolves the input against defaults, stores it, and applies it to the hardware; the
        /// auto-off fields of the input are neither stored nor applied here.
        /// </summary>
        public void SetMultiZone_LightBarLEDInfo(MultiZone_LightBarConfig input)
        {
            // Set before any work so the early return below and any swallowed exception both leave
            // the failure visible to callers; it is cleared only on the last line of the try
            // block.
            _multiZoneApplyFailed = true;
            if (input == null || _multiZone_LightBarLEDConfigPersister == null)
            {
                return;
            }

            try
            {
                ColorInfo defaultColor = GetDefaultMultiZoneColor();
                // A null IsSync in the input keeps the stored sync setting, with true as the
                // fallback, instead of turning sync off.
                bool? isSync = input.IsSync ?? _multiZone_LightBarLEDConfigPersister.Get(c => c.IsSync,
                    (c, v) => c.IsSync = v,
                    true);
                // A missing aura becomes StaticMode here, while the getter and default config fall
                // back to DirectMode.
                EnumAura aura = input.KeyboardAuraMode ?? EnumAura.StaticMode;
                uint bri = input.KeyboardBrightness ?? GetMultiZoneMaxBrightness();
                uint speed = input.KeyboardLEDSpeed ?? GetMultiZoneMaxSpeed();
                ColorInfo colorA = input.KeyboardAZoneLEDColor ?? defaultColor;
                ColorInfo colorB = input.KeyboardBZoneLEDColor ?? defaultColor;
                ColorInfo colorC = input.KeyboardCZoneLEDColor ?? defaultColor;
                ColorInfo colorD = input.KeyboardDZoneLEDColor ?? defaultColor;
                ColorInfo colorLogo = input.LightBarLEDColor ?? defaultColor;

                // With sync on, every zone and the light bar take one color, normally zone A's:
                // input A red and B green gives all five red. Later entries in the chain matter
                // only if zone A and the default color are both null.
                if (isSync.GetValueOrDefault())
                {
                    ColorInfo syncColor = colorA ?? colorB ?? colorC ?? colorD ?? colorLogo ?? defaultColor;
                    colorA = colorB = colorC = colorD = colorLogo = syncColor;
                }

                // Off always stores and sends brightness 0, whatever brightness the input carried.
                if (aura == EnumAura.Off)
                {
                    bri = 0;
                }

                MultiZone_LightBarConfig configToStore = new MultiZone_LightBarConfig
                {
                    KeyboardAuraMode = aura,
                    KeyboardBrightness = bri,
                    KeyboardLEDSpeed = speed,
                    IsSync = isSync,
                    KeyboardAZoneLEDColor = colorA,
                    KeyboardBZoneLEDColor = colorB,
                    KeyboardCZoneLEDColor = colorC,
                    KeyboardDZoneLEDColor = colorD,
                    LightBarLEDColor = colorLogo
                };

                // The store is updated before the hardware apply, so an exception in the apply
                // leaves the new values saved while the failure flag stays true.
                _multiZone_LightBarLEDConfigPersister.Update(c =>
                {
                    c.KeyboardAuraMode = aura;
                    c.KeyboardBrightness = bri;
                    c.KeyboardLEDSpeed = speed;
                    c.IsSync = isSync;
                    c.KeyboardAZoneLEDColor = colorA;
                    c.KeyboardBZoneLEDColor = colorB;
                    c.KeyboardCZoneLEDColor = colorC;
                    c.KeyboardDZoneLEDColor = colorD;
                    c.LightBarLEDColor = colorLogo;
                });

                // BlinkMint is sent twice: first as StaticMode, which pushes the five zone colors,
                // then as BlinkMint, which sets speed and the effect with no colors. The stored
                // config keeps BlinkMint.
                bool hadBlinkMintToSdk = false;
                if (configToStore.KeyboardAuraMode == EnumAura.BlinkMint)
                {
                    hadBlinkMintToSdk = true;
                    configToStore.KeyboardAuraMode = EnumAura.StaticMode;
                }

                ApplyMultiZoneLedToSdk(configToStore);
                if (hadBlinkMintToSdk)
                {
                    configToStore.KeyboardAuraMode = EnumAura.BlinkMint;
                    ApplyMultiZoneLedToSdk(configToStore);
                }

                // Brightness 0 is not remembered, so the toggle hotkey can still restore the last
                // visible level.
                if (bri > 0)
                {
                    _lastKeyboardBri = bri;
                }
                _multiZoneApplyFailed = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reports what the multi-zone hardware supports, reading both scales under the SDK lock.
        /// Keyboard and light bar share one aura set. MaxBrightness is scale minus one (scale 5
        /// gives 4, scale 0 or below gives 0), while MaxSpeed is the raw speed scale.
        /// </summary>
        private ILEDExCapabilities BuildMultiZone_LightBarLEDExCapabilities()
        {
            lock (_lockObject)
            {
                int speedScale = GARNELIA.Instance.GetMultiZoneKeyboardLEDSpeedScale();
                int brightnessScale = GARNELIA.Instance.GetMultiZoneKeyboardBrightnessScale();
                EnumAura supportedAura = EnumAura.UCMSMode | EnumAura.Off | EnumAura.StaticMode | EnumAura.BreathingMode | EnumAura.NeonMode | EnumAura.WaveMode | EnumAura.ShiftingMode | EnumAura.ZoomMode | EnumAura.MeteorMode | EnumAura.TwinkleMode | EnumAura.BlinkMint | EnumAura.RainbowMode | EnumAura.DirectMode;

                return new MultiZone_LightBarLEDCapabilities
                {
                    SupportedLEDAutoOff = GetSupportedLEDAutoOff(EnumLEDModule.Keyboard, out TimeSpan[] autoOffTimeSpans),
                    SupportedAutoOffTimeSpans = autoOffTimeSpans,
                    SupportedKeyboardAura = supportedAura,
                    SupportedLightBarAura = supportedAura,
                    SupportedColors = Create15ColorLEDKeyboardColors(),
                    SupportedModule = EnumLEDModule.Keyboard | EnumLEDModule.LEDLight1 | EnumLEDModule.LEDLight2 | EnumLEDModule.LEDLight3 | EnumLEDModule.LightBar,
                    MaxSpeed = (uint)speedScale,
                    MaxBrightness = (uint)(brightnessScale > 0 ? brightnessScale - 1 : 0)
                };
            }
        }

        /// <summary>
        /// Does nothing without a driver or a config. Otherwise it writes brightness first in every
        /// mode, a null brightness becoming 0.
        /// </summary>
        private void ApplyMultiZoneLedToSdk(MultiZone_LightBarConfig config)
        {
            if (!DriverExist || config == null)
            {
                return;
            }

            lock (_lockObject)
            {
                EnumAura aura = config.KeyboardAuraMode ?? EnumAura.StaticMode;
                int brightness = (int)(config.KeyboardBrightness ?? 0u);

                GARNELIA.Instance.SetMultiZoneKeyboardBrightness(brightness);

                // Speed is sent only for animated effects; a null speed uses the hardware maximum.
                if (aura != EnumAura.Off && aura != EnumAura.StaticMode)
                {
                    int iDelayTimeMs = (int)(config.KeyboardLEDSpeed ?? GetMultiZoneMaxSpeed());
                    GARNELIA.Instance.SetMultiZoneKeyboardLEDSpeed(iDelayTimeMs);
                }

                // Off stops after setting brightness, so no effect or color is sent.
                if (aura == EnumAura.Off)
                {
                    return;
                }

                ZoneKBEffect zoneEffect = SelvorioEnum.ConvertZoneKBEffect(aura);
                // Only StaticMode carries per-section colors; every other aura is converted by
                // SelvorioEnum.ConvertZoneKBEffect and sent with null colors.
                if (aura == EnumAura.StaticMode)
                {
                    int[] sectionColors = BuildMultiZoneSectionColors(config);
                    GARNELIA.Instance.SetMultiZoneKeyboardEffect(ZoneKBEffect.staticMode, sectionColors);
                }
                else
                {
                    GARNELIA.Instance.SetMultiZoneKeyboardEffect(zoneEffect, null);
                }
            }
        }

        /// <summary>
        /// Returns five ARGB values in a fixed order: zones A, B, C and D, then the light bar. A
        /// null zone color uses the default color.
        /// </summary>
        private int[] BuildMultiZoneSectionColors(MultiZone_LightBarConfig config)
        {
            ColorInfo defaultColor = GetDefaultMultiZoneColor();
            return new[]
            {
                ColorInfoToArgb(config.KeyboardAZoneLEDColor ?? defaultColor),
                ColorInfoToArgb(config.KeyboardBZoneLEDColor ?? defaultColor),
                ColorInfoToArgb(config.KeyboardCZoneLEDColor ?? defaultColor),
                ColorInfoToArgb(config.KeyboardDZoneLEDColor ?? defaultColor),
                ColorInfoToArgb(config.LightBarLEDColor ?? defaultColor)
            };
        }

        /// <summary>
        /// A null ColorInfo maps to a fixed opaque color. Otherwise SDKColor is used when its alpha
        /// is nonzero and Color when it is zero; either way only R, G and B are kept, so the result
        /// always has alpha 255.
        /// </summary>
        private static int ColorInfoToArgb(ColorInfo colorInfo)
        {
            if (colorInfo == null)
            {
                return System.Drawing.Color.FromArgb(255, 0, 127, 200).ToArgb();
            }

            System.Drawing.Color color = colorInfo.SDKColor.A != 0
                ? colorInfo.SDKColor
                : colorInfo.Color;
            return System.Drawing.Color.FromArgb(color.R, color.G, color.B).ToArgb();
        }

        /// <summary>
        /// Defaults match the getter's fallbacks: DirectMode, hardware maximum brightness and
        /// speed, sync on, and the default color in all five slots.
        /// </summary>
        private MultiZone_LightBarConfig CreateDefaultMultiZone_LightBarConfig()
        {
            ColorInfo defaultColor = GetDefaultMultiZoneColor();
            return new MultiZone_LightBarConfig
            {
                KeyboardAuraMode = EnumAura.DirectMode,
                KeyboardBrightness = GetMultiZoneMaxBrightness(),
                KeyboardLEDSpeed = GetMultiZoneMaxSpeed(),
                IsSync = true,
                KeyboardAZoneLEDColor = defaultColor,
                KeyboardBZoneLEDColor = defaultColor,
                KeyboardCZoneLEDColor = defaultColor,
                KeyboardDZoneLEDColor = defaultColor,
                LightBarLEDColor = defaultColor
            };
        }

        /// <summary>
        /// Looks up the entry whose Text is "Ocean Boat Blue" in the 15-color list, then falls back
        /// to the list's first entry, and returns null if the list is empty.
        /// </summary>
        private ColorInfo GetDefaultMultiZoneColor()
        {
            return Create15ColorLEDKeyboardColors().FirstOrDefault(c => c.Text == "Ocean Boat Blue")
                   ?? Create15ColorLEDKeyboardColors().FirstOrDefault();
        }

        /// <summary>
        /// Without a driver the maximum is 4. With one, it is the SDK brightness scale minus one,
        /// or 0 when the scale is not positive.
        /// </summary>
        private uint GetMultiZoneMaxBrightness()
        {
            if (!DriverExist)
            {
                return 4;
            }

            lock (_lockObject)
            {
                int brightnessScale = GARNELIA.Instance.GetMultiZoneKeyboardBrightnessScale();
                return (uint)(brightnessScale > 0 ? brightnessScale - 1 : 0);
            }
        }

        /// <summary>
        /// Without a driver the maximum is 3; with one, the SDK speed scale is returned unchanged.
        /// </summary>
        private uint GetMultiZoneMaxSpeed()
        {
            if (!DriverExist)
            {
                return 3;
            }

            lock (_lockObject)
            {
                return (uint)GARNELIA.Instance.GetMultiZoneKeyboardLEDSpeedScale();
            }
        }

        /// <summary>
        /// Brightness 0 switches the aura to Off after saving the current non-Off aura. A nonzero
        /// brightness while Off restores the saved aura, using DirectMode when nothing was saved.
        /// Any other brightness keeps the current aura.
        /// </summary>
        private void HandleMultiZoneBrightnessHotkey(uint newBri, uint oldBri, EnumOSDType osdType)
        {
            MultiZone_LightBarConfig multiZoneInfo = GetMultiZone_LightBarLEDInfo();
            multiZoneInfo.KeyboardBrightness = newBri;

            if (newBri == 0)
            {
                if (multiZoneInfo.KeyboardAuraMode != EnumAura.Off)
                {
                    _lastMultiZoneAura = multiZoneInfo.KeyboardAuraMode ?? EnumAura.DirectMode;
                }
                multiZoneInfo.KeyboardAuraMode = EnumAura.Off;
            }
            else if (multiZoneInfo.KeyboardAuraMode == EnumAura.Off)
            {
                multiZoneInfo.KeyboardAuraMode = _lastMultiZoneAura == EnumAura.Off ? EnumAura.DirectMode : _lastMultiZoneAura;
            }

            SetMultiZone_LightBarLEDInfo(multiZoneInfo);
            // A failed apply, including a null persister, ends the hotkey without OSD feedback or
            // a change event.
            if (_multiZoneApplyFailed)
            {
                return;
            }
            _osdControl.NotifyHotKeyPressed(osdType);
            OnLEDConfigChanged?.Invoke(this, multiZoneInfo);
        }

        /// <summary>
        /// Toggles lighting between off and on. Lights count as on only when brightness is above 0
        /// and the aura is not Off.
        /// </summary>
        private void HandleMultiZoneToggleHotkey()
        {
            MultiZone_LightBarConfig multiZoneInfo = GetMultiZone_LightBarLEDInfo();
            uint currentBri = multiZoneInfo.KeyboardBrightness ?? 0;
            EnumAura currentAura = multiZoneInfo.KeyboardAuraMode ?? EnumAura.DirectMode;

            if (currentBri > 0 && currentAura != EnumAura.Off)
            {
                // Aura and brightness are saved before the change so the next toggle can bring
                // both back.
                _lastMultiZoneAura = currentAura;
                multiZoneInfo.KeyboardBrightness = 0;
                multiZoneInfo.KeyboardAuraMode = EnumAura.Off;
                _lastKeyboardBri = currentBri;
                SetMultiZone_LightBarLEDInfo(multiZoneInfo);
                if (_multiZoneApplyFailed)
                {
                    return;
                }
                _osdControl.NotifyHotKeyPressed(EnumOSDType.KeyboardLEDOff);
            }
            else
            {
                // With no remembered brightness the keyboard scale is used: last brightness 0 and
                // scale 3 restores 3.
                uint restoreBri = _lastKeyboardBri == 0 ? _ledKeyboardScale : _lastKeyboardBri;
                multiZoneInfo.KeyboardBrightness = restoreBri;
                multiZoneInfo.KeyboardAuraMode = _lastMultiZoneAura == EnumAura.Off ? EnumAura.DirectMode : _lastMultiZoneAura;
                SetMultiZone_LightBarLEDInfo(multiZoneInfo);
                if (_multiZoneApplyFailed)
                {
                    return;
                }
                _osdControl.NotifyHotKeyPressed(EnumOSDType.KeyboardLEDOn);
            }

            // Reached only when either branch applied without failure, so listeners never see a
            // config the hardware rejected.
            OnLEDConfigChanged?.Invoke(this, multiZoneInfo);
        }
    }
}
