/*
 * Earphone lighting effects numbered from Sleep at 0 to HorizontalRainbow at 7, with ColorLoop
 * another name for ColorCycle's 1.
 */
namespace torveNex.Contracts.LED
{
    public enum EarphoneLEDType
    {
        Sleep,
        ColorCycle,
        Rainbow,
        Breath,
        Static,
        Flicker,
        MagicFlicker,
        HorizontalRainbow,
        // 027 HardwareControl1 版耳机灯效名
        ColorLoop = ColorCycle,
        Marquee,
        StepRed,
        StepGreen,
        StepBlue,
        StepYGradient,
    }
}
