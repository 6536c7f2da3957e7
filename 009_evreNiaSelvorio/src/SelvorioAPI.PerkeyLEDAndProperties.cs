/*
 * Reads, applies and saves the per-key keyboard LED settings: aura mode, brightness, animation
 * speed and the custom colors for breathe, blink, ripple, Fn and fade in/out. It also handles the
 * keyboard brightness and on/off hotkeys on top of them. Each hotkey handler builds a config with
 * GetPerkeyLEDInfo, changes brightness and mode, and passes it to SetLEDInfo, which saves it
 * through the persister and pushes it to the GalvaLia SDK through ApplyPerkeyLedToSdk. Across
 * calls, the handlers share _lastPerkeyAura and _lastKeyboardBri, which record what to restore.
 * They also share _perkeyApplyFailed, which tells a handler whether to show the OSD and raise
 * OnLEDConfigChanged. Every SDK read and write runs inside _lockObject.
 */
using GalvaLia;
using evreNia.Notebook.Common;
using evreNia.Notebook.Contracts;
using Microsoft.Win32;
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;

namespace evreNia.Selvorio
{
    /// <summary>
    /// Garnelia 26 API Implementation
    /// 基于 GalvaLia, 1:1 复用 GARNELIA.Instance
    /// </summary>
    public partial class SelvorioAPI : ISelvorioAPI
    {
        #region hotko

        /// <summary>
        /// 覆盖外设键盘亮度热键处理方法
        /// 处理键盘亮度+/-按键事件
        /// </summary>
        /// <param name="newBri">新亮度值</param>
        /// <param name="oldBri">旧亮度值</param>
        /// <param name="osdType">OSD显示类型</param>
        private void HandlePerkeyBrightnessHotkey(uint newBri, uint oldBri, EnumOSDType osdType)
        {
            // The current config is reloaded, and only its brightness is replaced by the hotkey
            // value; every other setting stays as read.
            var config = GetPerkeyLEDInfo();
            config.KeyboardBrightness = newBri;

            // Brightness 0 switches the aura to OFF and first saves the mode that was active, with
            // null taken as STATIC. For example, with WAVE active, newBri 0 saves WAVE and sets
            // OFF; a later newBri of 2 finds OFF and restores WAVE.
            if (newBri == 0)
            {
                if (config.KeyboardAuraMode != EnumAura.AURA_KEYBOARD_OFF)
                {
                    _lastPerkeyAura = config.KeyboardAuraMode ?? EnumAura.AURA_KEYBOARD_STATIC;
                }
                config.KeyboardAuraMode = EnumAura.AURA_KEYBOARD_OFF;
            }
            else if (config.KeyboardAuraMode == EnumAura.AURA_KEYBOARD_OFF)
            {
                // If no usable mode was saved, STATIC is used, so a nonzero brightness never
                // leaves the keyboard in OFF.
                config.KeyboardAuraMode = _lastPerkeyAura != EnumAura.AURA_KEYBOARD_OFF ? _lastPerkeyAura : EnumAura.AURA_KEYBOARD_STATIC;
            }

            // Besides saving and pushing, SetLEDInfo records the mode in _lastPerkeyAura unless it
            // is OFF or ON. It records the brightness in _lastKeyboardBri when it is above 0.
            SetLEDInfo(config);
            // SetLEDInfo leaves the flag true when it could not finish. This happens on null
            // input, a missing persister or an exception. In that case no OSD is shown and no
            // change event is raised.
            if (_perkeyApplyFailed)
            {
                return;
            }

            _osdControl.NotifyHotKeyPressed(osdType);
            OnLEDConfigChanged?.Invoke(this, config);
        }

        /// <summary>
        /// 覆盖外设键盘开关热键处理方法
        /// </summary>
        private void HandlePerkeyToggleHotkey()
        {
            // A null brightness counts as 0, which makes the toggle treat the keyboard as off. A
            // null mode counts as STATIC.
            var config = GetPerkeyLEDInfo();
            uint currentBri = config.KeyboardBrightness ?? 0;
            EnumAura currentMode = config.KeyboardAuraMode ?? EnumAura.AURA_KEYBOARD_STATIC;

            // The keyboard counts as on only when brightness is above 0 and the mode is not OFF.
            // For example, brightness 3 with BREATH saves BREATH and 3, then writes 0 and OFF.
            if (currentBri > 0 && currentMode != EnumAura.AURA_KEYBOARD_OFF)
            {
                _lastPerkeyAura = currentMode;
                config.KeyboardBrightness = 0;
                config.KeyboardAuraMode = EnumAura.AURA_KEYBOARD_OFF;
                // Saving the brightness here matters because SetLEDInfo skips _lastKeyboardBri
                // when brightness is 0, so the 3 is kept for the next toggle.
                _lastKeyboardBri = currentBri;

                SetLEDInfo(config);
                if (_perkeyApplyFailed)
                {
                    return;
                }
                _osdControl.NotifyHotKeyPressed(EnumOSDType.NOTEBOOK_HOTKEY_TYPE_KEYBOARD_OFF);
            }
            else
            {
                // The saved nonzero brightness is restored. If none has been recorded yet (value
                // 0), _ledKeyboardScale is used.
                uint restoreBri = _lastKeyboardBri == 0 ? _ledKeyboardScale : _lastKeyboardBri;
                config.KeyboardBrightness = restoreBri;

                // The same fallback as the brightness handler applies: an OFF saved mode becomes
                // STATIC, so turning on always gives a visible effect.
                var targetMode = _lastPerkeyAura != EnumAura.AURA_KEYBOARD_OFF ? _lastPerkeyAura : EnumAura.AURA_KEYBOARD_STATIC;
                config.KeyboardAuraMode = targetMode;

                SetLEDInfo(config);
                if (_perkeyApplyFailed)
                {
                    return;
                }
                _osdControl.NotifyHotKeyPressed(EnumOSDType.NOTEBOOK_HOTKEY_TYPE_KEYBOARD_ON);
            }

            // Both branches reach this point only after a successful apply; each failed apply
            // returns earlier without raising the event.
            OnLEDConfigChanged?.Invoke(this, config);
        }

        #endregion hotko

        #region Perkey LED Methods

        /// <summary>
        /// 获取外设兼容的 Perkey LED 配置(从 SDK 读取硬件状态)
        /// </summary>
        /// <returns>外设 Perkey LED 配置</returns>
        public PerkeyLEDConfig GetPerkeyLEDInfo()
        {
            try
            {
                var defaultColor = DefaultPerkeyColor;
                // The hardware maximum brightness and speed are the defaults used when the
                // persister holds no value for them.
                var hardwareMaxBri = GetPerkeyMaxBrightness();
                var hardwareMaxSpd = GetPerkeyMaxSpeed();
                // The auto-off setting and its time span are read for the KEYBOARD module, but
                // only the persister branch copies them into the config.
                var autoOff = GetLEDAutoOff(EnumLEDModule.KEYBOARD, out var autoOffTimeSpan);

                PerkeyLEDConfig config;
                // Without a persister, the whole config comes from CreateDefaultPerkeyLEDConfig,
                // which sets no auto-off fields.
                if (_perkeyLEDConfigPersister == null)
                {
                    config = CreateDefaultPerkeyLEDConfig();
                }
                else
                {
                    // Each field is read from the persister with a getter, a setter and the
                    // default to use; .Value unwraps the nullable mode, brightness and speed.
                    config = new PerkeyLEDConfig
                    {
                        // 1. 基础全局配置(优先读持久化，再用硬件默认值兜底)
                        KeyboardAuraMode = _perkeyLEDConfigPersister.Get(c => c.KeyboardAuraMode, (c, v) => c.KeyboardAuraMode = v, EnumAura.AURA_KEYBOARD_STATIC).Value,
                        KeyboardBrightness = _perkeyLEDConfigPersister.Get(c => c.KeyboardBrightness, (c, v) => c.KeyboardBrightness = v, hardwareMaxBri).Value,
                        KeyboardLEDSpeed = _perkeyLEDConfigPersister.Get(c => c.KeyboardLEDSpeed, (c, v) => c.KeyboardLEDSpeed = v, hardwareMaxSpd).Value,

                        // 2. 特效颜色和独立开关配置(持久化)
                        BreathColor = _perkeyLEDConfigPersister.Get(c => c.BreathColor, (c, v) => c.BreathColor = v, defaultColor)!,
                        IsBreathCustom = _perkeyLEDConfigPersister.Get(c => c.IsBreathCustom, (c, v) => c.IsBreathCustom = v, false),

                        BlinkColor = _perkeyLEDConfigPersister.Get(c => c.BlinkColor, (c, v) => c.BlinkColor = v, defaultColor)!,
                        IsBlinkCustom = _perkeyLEDConfigPersister.Get(c => c.IsBlinkCustom, (c, v) => c.IsBlinkCustom = v, false),

                        RippleColor = _perkeyLEDConfigPersister.Get(c => c.RippleColor, (c, v) => c.RippleColor = v, defaultColor)!,
                        IsRippleCustom = _perkeyLEDConfigPersister.Get(c => c.IsRippleCustom, (c, v) => c.IsRippleCustom = v, false),

                        FnColor = _perkeyLEDConfigPersister.Get(c => c.FnColor, (c, v) => c.FnColor = v, new ColorInfo("Red", System.Drawing.Color.Red, System.Drawing.Color.Red))!,
                        IsFnCustom = _perkeyLEDConfigPersister.Get(c => c.IsFnCustom, (c, v) => c.IsFnCustom = v, true),

                        FadeInFadeOutColor = _perkeyLEDConfigPersister.Get(c => c.FadeInFadeOutColor, (c, v) => c.FadeInFadeOutColor = v, defaultColor)!,
                        IsFadeInFadeOutCustom = _perkeyLEDConfigPersister.Get(c => c.IsFadeInFadeOutCustom, (c, v) => c.IsFadeInFadeOutCustom = v, false),

                        // 3. 自动闪灭配置
                        KeyboardLEDAutoOff = autoOff,
                        KeyboardAutoOffTimeSpan = autoOffTimeSpan
                    };
                }

                // 4. SDK 有真实硬件接口: 从 SDK 读取实际开关状态
                if (DriverExist)
                {
                    // When a driver is present, the SDK's custom flags and colors overwrite the
                    // saved ones for the five effects. Mode, brightness and speed still come from
                    // the persisted or default values.
                    ReadPerkeyColorModesFromSdk(config);
                }

                return config;
            }
            catch (System.Exception)
            {
                // Any exception in the steps above turns into the default config instead of
                // reaching the caller.
                return CreateDefaultPerkeyLEDConfig();
            }
        }


        /// <summary>
        /// This flag is true from the start of each SetLEDInfo call until that call has saved and
        /// pushed the config without an exception; the hotkey handlers read it right after calling
        /// SetLEDInfo.
        /// </summary>
        private bool _perkeyApplyFailed;

        /// <summary>
        /// 设置外设兼容的 Perkey LED 配置(下发到 SDK 硬件 + 持久化)
        /// </summary>
        /// <param name="input">外设 Perkey LED 配置输入</param>
        public void SetLEDInfo(PerkeyLEDConfig input)
        {
            // The flag is set before the early return so that null input or a missing persister
            // also counts as a failed apply.
            _perkeyApplyFailed = true;
            if (input == null || _perkeyLEDConfigPersister == null)
                return;

            try
            {
                var defaultColor = DefaultPerkeyColor;
                // Null fields are filled in: mode becomes STATIC, brightness and speed become the
                // hardware maximum, colors become the default color, and Fn becomes red.
                var aura = input.KeyboardAuraMode ?? EnumAura.AURA_KEYBOARD_STATIC;
                var bri = input.KeyboardBrightness ?? GetPerkeyMaxBrightness();
                var speed = input.KeyboardLEDSpeed ?? GetPerkeyMaxSpeed();
                var breathColor = input.BreathColor ?? defaultColor;
                var blinkColor = input.BlinkColor ?? defaultColor;
                var rippleColor = input.RippleColor ?? defaultColor;
                var fnColor = input.FnColor ?? new ColorInfo("Red", System.Drawing.Color.Red, System.Drawing.Color.Red);
                var fadeColor = input.FadeInFadeOutColor ?? defaultColor;

                // 处理联动逻辑 (参考 MultiZone 实现)
                if (aura == EnumAura.AURA_KEYBOARD_OFF)
                {
                    // OFF forces brightness 0 in both the saved and the pushed values, since
                    // ApplyPerkeyLedToSdk sets no effect for OFF and relies on brightness alone.
                    bri = 0;
                }
                else if (aura == EnumAura.AURA_KEYBOARD_ON)
                {
                    // aura will be restored in SDK if needed
                }
                else
                {
                    // Only real effect modes are remembered here; OFF and ON never overwrite
                    // _lastPerkeyAura in this method.
                    _lastPerkeyAura = aura;
                }

                // This copy holds the same resolved values that the persister update below writes,
                // and it is what gets pushed to the SDK. Saving runs first, so if the SDK push
                // throws, the new values are already saved while the flag stays true.
                var configToPersist = new PerkeyLEDConfig
                {
                    KeyboardAuraMode = aura,
                    KeyboardBrightness = bri,
                    KeyboardLEDSpeed = speed,

                    BreathColor = breathColor,
                    IsBreathCustom = input.IsBreathCustom,

                    BlinkColor = blinkColor,
                    IsBlinkCustom = input.IsBlinkCustom,

                    RippleColor = rippleColor,
                    IsRippleCustom = input.IsRippleCustom,

                    FnColor = fnColor,
                    IsFnCustom = input.IsFnCustom,

                    FadeInFadeOutColor = fadeColor,
                    IsFadeInFadeOutCustom = input.IsFadeInFadeOutCustom
                };

                // 1. 持久化写入
                _perkeyLEDConfigPersister.Update(c =>
                {
                    c.KeyboardAuraMode = aura;
                    c.KeyboardBrightness = bri;
                    c.KeyboardLEDSpeed = speed;

                    c.BreathColor = breathColor;
                    c.IsBreathCustom = input.IsBreathCustom;

                    c.BlinkColor = blinkColor;
                    c.IsBlinkCustom = input.IsBlinkCustom;

                    c.RippleColor = rippleColor;
                    c.IsRippleCustom = input.IsRippleCustom;

                    c.FnColor = fnColor;
                    c.IsFnCustom = input.IsFnCustom;

                    c.FadeInFadeOutColor = fadeColor;
                    c.IsFadeInFadeOutCustom = input.IsFadeInFadeOutCustom;
                });

                // 2. SDK 下发接口调用
                ApplyPerkeyLedToSdk(configToPersist);

                // Only a nonzero brightness is recorded, so the toggle hotkey can bring back the
                // last visible level after an off.
                if (bri > 0)
                {
                    _lastKeyboardBri = bri;
                }
                // Reaching this line means both saving and the SDK push finished. Exceptions from
                // either are swallowed, which leaves the flag true.
                _perkeyApplyFailed = false;
            }
            catch (System.Exception)
            {
                // 静默忽略异常
            }
        }


        /// <summary>
        /// 获取外设独立 Perkey LED 能力边界(参照 MultiZone 与 GalvaLia 映射范围)
        /// </summary>
        /// <returns>外设能力边界</returns>
        private ILEDExCapabilities BuildPerkeyLEDExCapabilities()
        {
            // The two scale queries and the auto-off query run under the same lock as every other
            // SDK call.
            lock (_lockObject)
            {
                int brScale = GalvaLia.GARNELIA.Instance.GetPerkeyKeyboardBrightnessScale();
                int spdScale = GalvaLia.GARNELIA.Instance.GetPerkeyKeyboardLEDSpeedScale();
                var supportedAutoOff = GetSupportedLEDAutoOff(
                    EnumLEDModule.KEYBOARD,
                    out var supportedTimeSpans);

                // Each maximum is the scale minus 1, because levels count from 0. For example, a
                // scale of 4 gives levels 0–3 and a maximum of 3; a scale of 0 or less gives 0.
                var capabilities = new PerkeyLEDCapabilities
                {
                    SupportedLEDAutoOff = supportedAutoOff,
                    SupportedAutoOffTimeSpans = supportedTimeSpans,
                    SupportedKeyboardAura = GetSupportedPerkeyAura(),
                    SupportedModule = EnumLEDModule.KEYBOARD,
                    MaxBrightness = (uint)(brScale > 0 ? brScale - 1 : 0),
                    MaxSpeed = (uint)(spdScale > 0 ? spdScale - 1 : 0)
                };

                return capabilities;
            }
        }

        /// <summary>
        /// 获取 Garnelia 机型整机支持的完整外设 Aura 位掩码(参照 MultiZone)
        /// </summary>
        /// <returns>Aura 位掩码</returns>
        private static EnumAura GetSupportedPerkeyAura()
        {
            // The supported modes are returned as OR-ed flag bits, so a caller checks support by
            // testing individual bits.
            return EnumAura.AURA_KEYBOARD_OFF |
                   EnumAura.AURA_KEYBOARD_ON |
                   EnumAura.AURA_KEYBOARD_BREATH |
                   EnumAura.AURA_KEYBOARD_STATIC |
                   EnumAura.AURA_KEYBOARD_WAVE |
                   EnumAura.AURA_KEYBOARD_REACTIVE |
                   EnumAura.AURA_KEYBOARD_BLINK |
                   EnumAura.AURA_KEYBOARD_RIPPLE |
                   EnumAura.AURA_KEYBOARD_FN |
                   EnumAura.AURA_KEYBOARD_FADEINFADEOUT |
                   EnumAura.AURA_KEYBOARD_FLASH;
        }

        #region Perkey SDK 核心写入/读取扩展

        /// <summary>
        /// 下发应用外设特效配置到 GalvaLia
        /// </summary>
        /// <param name="config">外设键盘配置参数</param>
        private void ApplyPerkeyLedToSdk(PerkeyLEDConfig config)
        {
            // Without a driver nothing is pushed and the method returns normally, so SetLEDInfo
            // still treats the call as a success.
            if (!DriverExist || config == null)
                return;

            // The write order is: colors first, then brightness, then speed for animated modes,
            // then the effect, which is skipped for OFF and ON.
            lock (_lockObject)
            {
                var aura = config.KeyboardAuraMode ?? EnumAura.AURA_KEYBOARD_STATIC;
                // A null brightness is pushed as 0, which turns the LEDs off.
                int bri = (int)(config.KeyboardBrightness ?? 0);

                // 1. 设置自定义色彩
                ApplyPerkeyColorModes(config);

                // 2. 设置亮度
                GalvaLia.GARNELIA.Instance.SetPerkeyKeyboardBrightness(bri);

                // 3. 设置闪烁/呼吸等速度
                if (aura != EnumAura.AURA_KEYBOARD_OFF && aura != EnumAura.AURA_KEYBOARD_ON)
                {
                    // Speed is only sent for animated modes; a null speed falls back to the
                    // hardware maximum.
                    int spd = (int)(config.KeyboardLEDSpeed ?? GetPerkeyMaxSpeed());
                    GalvaLia.GARNELIA.Instance.SetPerkeyKeyboardLEDSpeed(spd);
                }

                // 4. 设置 Effect Mode
                if (aura == EnumAura.AURA_KEYBOARD_OFF)
                {
                    // OFF is handled by brightness 0
                    return;
                }
                else if (aura == EnumAura.AURA_KEYBOARD_ON)
                {
                    // ON restored when brightness is applied (above)
                    return;
                }

                // This point is reached only for modes other than OFF and ON; SelvorioEnum.Convert
                // maps the aura to the SDK's effect value.
                GalvaLia.GARNELIA.Instance.SetPerkeyKeyboardEffect(SelvorioEnum.Convert(aura));
            }
        }

        /// <summary>
        /// 设置 Perkey 各种特效下的自定义色彩(Breathe/Blink/Ripple/Fn/FadeInOut)
        /// </summary>
        /// <param name="config">外设键盘配置参数</param>
        private void ApplyPerkeyColorModes(PerkeyLEDConfig config)
        {
            // 1. Breathe
            if (config.IsBreathCustom)
            {
                // In each custom case the resolved RGB is sent; in each default case the mode is
                // set to Default with null channels.
                ColorInfoToRgb(config.BreathColor, out byte r, out byte g, out byte b);
                GalvaLia.GARNELIA.Instance.SetBreatheMode(GalvaLia.Features.BreatheMode.Custom, r, g, b);
            }
            else
            {
                GalvaLia.GARNELIA.Instance.SetBreatheMode(GalvaLia.Features.BreatheMode.Default, null, null, null);
            }

            // 2. Blink
            if (config.IsBlinkCustom)
            {
                ColorInfoToRgb(config.BlinkColor, out byte r, out byte g, out byte b);
                GalvaLia.GARNELIA.Instance.SetBlinkMode(GalvaLia.Features.BlinkMode.Custom, r, g, b);
            }
            else
            {
                GalvaLia.GARNELIA.Instance.SetBlinkMode(GalvaLia.Features.BlinkMode.Default, null, null, null);
            }

            // 3. Ripple
            if (config.IsRippleCustom)
            {
                ColorInfoToRgb(config.RippleColor, out byte r, out byte g, out byte b);
                GalvaLia.GARNELIA.Instance.SetRippleMode(GalvaLia.Features.RippleMode.Custom, r, g, b);
            }
            else
            {
                GalvaLia.GARNELIA.Instance.SetRippleMode(GalvaLia.Features.RippleMode.Default, null, null, null);
            }

            // 4. Fn
            ColorInfoToRgb(config.FnColor, out byte fr, out byte fg, out byte fb);
            // The Fn color is always sent as a custom color, whatever IsFnCustom holds.
            GalvaLia.GARNELIA.Instance.SetFnCustomColor(fr, fg, fb);

            // 5. Fade In and Out
            if (config.IsFadeInFadeOutCustom)
            {
                ColorInfoToRgb(config.FadeInFadeOutColor, out byte r, out byte g, out byte b);
                GalvaLia.GARNELIA.Instance.SetFadeInAndOutMode(GalvaLia.Features.FadeInAndOutMode.Custom, r, g, b);
            }
            else
            {
                GalvaLia.GARNELIA.Instance.SetFadeInAndOutMode(GalvaLia.Features.FadeInAndOutMode.Default, null, null, null);
            }
        }

        /// <summary>
        /// 从 SDK 读取当前所有特效各自独立的选中状态及自定义色彩
        /// </summary>
        /// <param name="config">目标外设键盘配置对象</param>
        private void ReadPerkeyColorModesFromSdk(PerkeyLEDConfig config)
        {
            // A null config is ignored; otherwise the reads below mirror the writes in
            // ApplyPerkeyColorModes.
            if (config == null)
                return;

            lock (_lockObject)
            {
                // 1. Breathe
                var breatheMode = GalvaLia.GARNELIA.Instance.GetBreatheMode();
                // A custom color is read only when the SDK reports Custom; otherwise the color
                // already in the config is kept.
                config.IsBreathCustom = (breatheMode == GalvaLia.Features.BreatheMode.Custom);
                if (config.IsBreathCustom)
                {
                    var rgb = GalvaLia.GARNELIA.Instance.GetBreatheCustomColor();
                    config.BreathColor = SdkBgrToColorInfo(rgb);
                }

                // 2. Blink
                var blinkMode = GalvaLia.GARNELIA.Instance.GetBlinkMode();
                config.IsBlinkCustom = (blinkMode == GalvaLia.Features.BlinkMode.Custom);
                if (config.IsBlinkCustom)
                {
                    var rgb = GalvaLia.GARNELIA.Instance.GetBlinkCustomColor();
                    config.BlinkColor = SdkBgrToColorInfo(rgb);
                }

                // 3. Ripple
                var rippleMode = GalvaLia.GARNELIA.Instance.GetRippleMode();
                config.IsRippleCustom = (rippleMode == GalvaLia.Features.RippleMode.Custom);
                if (config.IsRippleCustom)
                {
                    var rgb = GalvaLia.GARNELIA.Instance.GetRippleCustomColor();
                    config.RippleColor = SdkBgrToColorInfo(rgb);
                }

                // 4. Fn
                var fnRgb = GalvaLia.GARNELIA.Instance.GetFnCustomColor();
                config.FnColor = SdkBgrToColorInfo(fnRgb);
                // The Fn color is read every time, so the flag is always set to true to match how
                // it is written.
                config.IsFnCustom = true;

                // 5. Fade In and Out
                var fadeMode = GalvaLia.GARNELIA.Instance.GetFadeInAndOutMode();
                config.IsFadeInFadeOutCustom = (fadeMode == GalvaLia.Features.FadeInAndOutMode.Custom);
                if (config.IsFadeInFadeOutCustom)
                {
                    var rgb = GalvaLia.GARNELIA.Instance.GetFadeInAndOutCustomColor();
                    config.FadeInFadeOutColor = SdkBgrToColorInfo(rgb);
                }
            }
        }

        /// <summary>
        /// 将 SDK 返回的 BGR (B, G, R) 字节组装为 ColorInfo
        /// </summary>
        /// <param name="bgr">BGR 字节数组</param>
        /// <returns>颜色信息对象</returns>
        private static ColorInfo SdkBgrToColorInfo(byte[] bgr)
        {
            // A null array or one with fewer than 3 bytes yields the default color.
            if (bgr == null || bgr.Length < 3)
                return DefaultPerkeyColor;
            // The bytes come in B, G, R order, so index 2 is red. For example, {0x10, 0x20, 0x30}
            // gives R=0x30, G=0x20, B=0x10, with alpha 255 from FromArgb.
            var color = System.Drawing.Color.FromArgb(bgr[2], bgr[1], bgr[0]);
            // The same color fills both the display and SDK color slots, so converting back with
            // ColorInfoToRgb gives the same bytes.
            return new ColorInfo("", color, color);
        }

        /// <summary>
        /// 将 ColorInfo 转换为 RGB 数组
        /// </summary>
        /// <param name="colorInfo">颜色对象</param>
        /// <param name="r">红色通道</param>
        /// <param name="g">绿色通道</param>
        /// <param name="b">蓝色通道</param>
        private static void ColorInfoToRgb(ColorInfo? colorInfo, out byte r, out byte g, out byte b)
        {
            if (colorInfo == null)
            {
                // A null color is sent as pure blue (0, 0, 255).
                r = 0; g = 0; b = 255;
                return;
            }
            // SDKColor is used unless its alpha is 0, in which case Color is used; an empty
            // SDKColor therefore falls back to the display color.
            var c = colorInfo.SDKColor.A != 0 ? colorInfo.SDKColor : colorInfo.Color;
            r = c.R; g = c.G; b = c.B;
        }

        #endregion

        /// <summary>
        /// 创建 Perkey LED 兜底默认配置
        /// </summary>
        /// <returns>兜底默认配置对象</returns>
        private PerkeyLEDConfig CreateDefaultPerkeyLEDConfig()
        {
            // The custom flags are not set here; when a driver exists, ReadPerkeyColorModesFromSdk
            // fills them and the custom colors from hardware.
            var defaultColor = DefaultPerkeyColor;
            var config = new PerkeyLEDConfig
            {
                KeyboardAuraMode = EnumAura.AURA_KEYBOARD_STATIC,
                KeyboardBrightness = GetPerkeyMaxBrightness(),
                KeyboardLEDSpeed = GetPerkeyMaxSpeed(),
                BreathColor = defaultColor,
                BlinkColor = defaultColor,
                RippleColor = defaultColor,
                FnColor = new ColorInfo("Red", System.Drawing.Color.Red, System.Drawing.Color.Red),
                FadeInFadeOutColor = defaultColor
            };

            if (DriverExist)
            {
                ReadPerkeyColorModesFromSdk(config);
            }

            return config;
        }

        /// <summary>
        /// 获取外设键盘硬件亮度最大档位
        /// </summary>
        /// <returns>最大亮度值</returns>
        private uint GetPerkeyMaxBrightness()
        {
            // Without a driver, 4 is the fixed maximum brightness.
            if (!DriverExist)
                return 4;
            lock (_lockObject)
            {
                int scale = GalvaLia.GARNELIA.Instance.GetPerkeyKeyboardBrightnessScale();
                // The maximum is the scale minus 1, the same conversion used in
                // BuildPerkeyLEDExCapabilities.
                return (uint)(scale > 0 ? scale - 1 : 0);
            }
        }

        /// <summary>
        /// 获取外设键盘硬件动画速度最大档位
        /// </summary>
        /// <returns>最大速度值</returns>
        private uint GetPerkeyMaxSpeed()
        {
            // Without a driver, 2 is the fixed maximum speed.
            if (!DriverExist)
                return 2;
            lock (_lockObject)
            {
                int scale = GalvaLia.GARNELIA.Instance.GetPerkeyKeyboardLEDSpeedScale();
                return (uint)(scale > 0 ? scale - 1 : 0);
            }
        }

        #endregion
    }

    public partial class SelvorioAPI
    {
        #region Properties and Events

        public bool Loaded { get; set; }

        public bool DriverExist { get; set; }

        public IPowerControl PowerControl => _powerControl;

        public IOSDControl OSDControl => _osdControl;

        public HardwareStaticInfo HardwareStaticInfo { get; set; }

        public event EventHandler<NotebookFanConfig> OnFanConfigChanged;
        /// <summary>
        /// Raised by the per-key hotkey handlers with the applied config, and only after a
        /// successful apply.
        /// </summary>
        public event EventHandler<INotebookLEDConfig> OnLEDConfigChanged;
        public event EventHandler<NotebookConfig> OnNotebookStateChanged;
        public event EventHandler<NotebookHwInfo> OnHardwareMonitorChanged;

        private EnumAura _lastMultiZoneAura = EnumAura.AURA_KEYBOARD_STATIC;
        /// <summary>
        /// Starting at STATIC means a restore before any mode has been recorded lands on STATIC.
        /// </summary>
        private EnumAura _lastPerkeyAura = EnumAura.AURA_KEYBOARD_STATIC;

        #endregion Properties and Events

        #region IDisposable

        private readonly object _nvPowerLock = new();
        /// <summary>
        /// With an initial and maximum count of 1, this semaphore admits one holder at a time.
        /// </summary>
        private readonly SemaphoreSlim sleepResumeLock = new(1, 1);

        public SelvorioAPI()
        {
        }

        ~SelvorioAPI()
        {
            // The finalizer delegates cleanup to Dispose.
            Dispose();
        }

        #endregion IDisposable
    }
}
