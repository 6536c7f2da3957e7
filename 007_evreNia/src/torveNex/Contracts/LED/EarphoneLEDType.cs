namespace torveNex.Contracts.LED
{
    /// <summary>
    /// Sleep is 0 and is the default effect.
    /// </summary>
    public enum EarphoneLEDType
    {
        Sleep,
        ColorCycle,
        Rainbow,
        Breath,
        Static,
        Flicker,
        MagicFlicker,
        HorizontalRainbow
    }
}
