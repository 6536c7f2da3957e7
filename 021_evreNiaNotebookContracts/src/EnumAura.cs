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
        AlwaysOn = Always,
        AlwaysOff = Off,
        SwitchOn = Always,
        SwitchOff = Off,
        On = Always,
        Scroll = Loop,
        Flashing = Flash,
        Statis = GradualChange,
    }
}
