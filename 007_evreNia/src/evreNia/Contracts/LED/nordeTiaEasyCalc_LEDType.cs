namespace evreNia.Contracts.LED
{
    /// <summary>
    /// Sleep is 0 because None takes -1, so Pulse is 17 and Count is 18. Count is a sentinel for
    /// sizing and range checks, not an effect, and new effects belong before it.
    /// </summary>
    public enum nordeTiaEasyCalc_LEDType
    {
        None = -1,
        Sleep,
        Static,
        Breath,
        ColorCycle,
        Rainbow,
        Tune,
        Flicker,
        Lightning,
        StarryNight,
        ImmersiveGameplay,
        Music,
        MusicA,
        RazerConnect,
        StatusDisplay,
        MusicC,
        MusicD,
        NewStart,
        Pulse,
        Count,
        // Lite 版灯效名
        Steady = Static,
        Lighting = Lightning,
        Cycle = ColorCycle,
        IDLE = Count + 1,
        UD,
        LR,
        Jump,
        Raining,
        Waving,
        CFC,
        FC,
        FS,
        GCardAD,
        CPU,
        GPU,
        // 029 版灯效名
        Use_NONE = None,
        Use_STATUS_DISPLAY_MONITORING = StatusDisplay,
        Use_TEMPERATURE_TIER4 = GPU + 1,
        // 旧版灯效名（evreNia_LEDCalc_LightingEffect）
        Fixed = Static,
        Breathing = Breath,
        Flash = Flicker,
        // 034 版灯效名
        NONE = None,
        STATUS_DISPLAY = StatusDisplay,
        // 027 的 CoreController：无灯效（关灯）
        LEDTypeInvalid = None,
    }
}
