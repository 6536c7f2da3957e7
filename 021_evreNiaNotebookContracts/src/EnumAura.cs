/*
 * Defines lighting effects as bit flags, so a device can report a set of supported modes in one
 * value. UnSupported is 0 and the next sixteen members take bits 0 to 15. Most later names are
 * aliases of those, and new effects on bits 16 to 31 are mixed in among the aliases. Because
 * aliases share values, parsing any name works, but turning a value back into a name may give any
 * one of the names that share it.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 灯效模式
    /// </summary>
    [Flags]
    public enum EnumAura
    {
        /// <summary>
        /// 不支持
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 关闭
        /// </summary>
        Off = 1 << 0,
        /// <summary>
        /// 常亮
        /// </summary>
        Always = 1 << 1,
        /// <summary>
        /// 呼吸
        /// </summary>
        Breath = 1 << 2,
        /// <summary>
        /// 渐变
        /// </summary>
        GradualChange = 1 << 3,
        /// <summary>
        /// 循环
        /// </summary>
        Loop = 1 << 4,
        /// <summary>
        /// 闪光
        /// </summary>
        Flash = 1 << 5,
        /// <summary>
        /// 波浪
        /// </summary>
        Wave = 1 << 6,
        /// <summary>
        /// 扫描
        /// </summary>
        Scan = 1 << 7,
        /// <summary>
        /// 闪烁
        /// </summary>
        Blink = 1 << 8,
        /// <summary>
        /// 水波纹
        /// </summary>
        Ripple = 1 << 9,
        /// <summary>
        /// 贪吃蛇
        /// </summary>
        Snake = 1 << 10,
        /// <summary>
        /// Fn
        /// </summary>
        Fn = 1 << 11,
        /// <summary>
        /// 渐显渐隐
        /// </summary>
        FadeInFadeOut = 1 << 12,
        /// <summary>
        /// 自动变化
        /// </summary>
        Random  = 1 << 13,
        /// <summary>
        /// 随音乐
        /// </summary>
        Dance  = 1 << 14,

        /// <summary>
        /// 节奏
        /// </summary>
        Tempo  = 1 << 15,
        /// <summary>
        /// Aliases from here reuse earlier bits. For example, Static, StaticMode and AURA_Single
        /// all equal Always, 2, so Static | Breath is 6, the same as Always | Breath.
        /// </summary>
        AlwaysOn = Always,
        AlwaysOff = Off,
        SwitchOn = Always,
        SwitchOff = Off,
        On = Always,
        Scroll = Loop,
        Flashing = Flash,
        Statis = GradualChange,
        NONE = UnSupported,
        AURA_KEYBOARD_OFF = Off,
        BlackOut = Off,
        AURA_KEYBOARD_STATIC = Always,
        Static = Always,
        StaticMode = Always,
        NonstopLighting = Always,
        AURA_KEYBOARD_BREATH = Breath,
        BreathingMode = Breath,
        Red = Breath,
        AURA_KEYBOARD_WAVE = Wave,
        WaveMode = Wave,
        Lucent = Wave,
        AURA_KEYBOARD_BLINK = Blink,
        TwinkleMode = Blink,
        SoulState = Blink,
        AURA_KEYBOARD_FLASH = Flash,
        AURA_KEYBOARD_RIPPLE = Ripple,
        Rolling = Ripple,
        AURA_KEYBOARD_FN = Fn,
        KeyPress = Fn,
        AURA_KEYBOARD_FADEINFADEOUT = FadeInFadeOut,
        Christmas = FadeInFadeOut,
        Wave_Sead_Fan = FadeInFadeOut,
        MeteorMode = Random,
        WaterfallMode = Scan,
        EnergySaving = Scan,
        ColorChanging = GradualChange,
        ShiftingMode = GradualChange,
        RainbowMode = Loop,
        /// <summary>
        /// From here, new members take fresh bits starting at bit 16 (65536), mixed in with more
        /// aliases.
        /// </summary>
        AURA_KEYBOARD_ON = 1 << 16,
        AURA_KEYBOARD_REACTIVE = 1 << 17,
        DirectMode = 1 << 18,
        UCMSMode = 1 << 19,
        NeonMode = 1 << 20,
        ZoomMode = 1 << 21,
        BlinkMint = 1 << 22,
        /// <summary>
        /// White is an alias of Always, 2, not a new bit.
        /// </summary>
        White = Always,
        ColorRingBreath = 1 << 23,
        RainbowBreath = 1 << 24,
        MultiColor = ColorRingBreath,
        Smart = RainbowBreath,
        RGBKeyboardOff = Off,
        AURA_Single = Always,
        AURA_Off = Off,
        // 027's notebook wrapper: the assistant's lighting keywords
        Breathe = Breath,
        Strobe = Flash,
        Cycle = GradualChange,
        Monochrome = Always,
        Rainbow = Loop,
        /// <summary>
        /// Bits 25 to 31 are new effects. With them all 32 bits of the int-backed enum are in use,
        /// so no further distinct flag fits.
        /// </summary>
        Fireworks = 1 << 25,
        AuraWave = 1 << 26,
        Triad = 1 << 27,
        FivePolySparse = 1 << 28,
        FivePolyBlend = 1 << 29,
        LightBarWave = 1 << 30,
        /// <summary>
        /// 1 &lt;&lt; 31 sets the sign bit, so Dynamic equals int.MinValue, -2147483648, and
        /// numeric comparisons see it as negative.
        /// </summary>
        Dynamic = 1 << 31
    }
}
