namespace evreNia.Contracts.LED
{
    /// <summary>
    /// Sleep is 0 and Pulse is 15, so Count is 16. These numbers do not line up with
    /// nordeTiaEasyCalc_LEDType, so the two enums must not be cast into each other.
    /// </summary>
    public enum nordeTiaSpaceCalc_LEDType
    {
        None = -1,
        Sleep = 0,
        SpatialColor,
        Breath,
        ColorCycle,
        Rainbow,
        Music,
        Music2,
        Ocean,
        Music3,
        Music4,
        Aurora,
        Meteor,
        Energy,
        Flame,
        NewStart,
        Pulse,
        Count,
        QiCai = Rainbow,
        // 027 HardwareControl1 版空间灯效
        Electric = Count + 1,
        EnergyCycle,
    }
}
