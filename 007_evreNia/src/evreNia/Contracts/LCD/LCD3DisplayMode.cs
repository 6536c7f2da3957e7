/*
 * Numbered display modes, not bits: 0 to 15 and 16 to 21 are the distinct values, and every other
 * name reuses one of them. Movie (0) is also AnimatedImage, FileDataDisplay, None and
 * ImageSequencePlayback, so default(LCD3DisplayMode) matches all five names. A switch can list
 * only one of them.
 */
namespace evreNia.Contracts.LCD
{
    public enum LCD3DisplayMode
    {
        Movie = 0,

        CpuFrequency = 1,

        CpuUsage = 2,

        CpuTemperature = 3,

        GpuFrequency = 4,

        GpuUsage = 5,

        GpuTemperature = 6,

        GpuFanSpeed = 7,

        VRAMFrequency = 8,

        VRAMUsage = 9,

        RAMFrequency = 10,

        RAMUsage = 11,

        RAMTemperature = 12,

        Time = 13,

        SetCustomText = 14,

        GpuFreq = GpuFrequency,

        GpuTemp = GpuTemperature,

        GpuFan = GpuFanSpeed,

        AnimatedImage = Movie,

        FileDataDisplay = Movie,

        /// <summary>
        /// Background is 15, continuing after SetCustomText (14) even though it is declared after
        /// the aliases.
        /// </summary>
        Background = 15,

        // 033 版拼写（同显示文字的模式）
        BAR = CpuFrequency,
        INDICATOR = CpuTemperature,
        FAN_SVE_THRESHOLD = CpuUsage,
        TEMPERATURE = GpuFanSpeed,
        WIRELESS = GpuFrequency,
        PULSE = GpuTemperature,
        RGB_PULSE = GpuUsage,
        BIG_CLOCK = VRAMFrequency,
        CALENDAR = VRAMUsage,
        BLOW_OUT = RAMFrequency,
        SNOWFALL = RAMTemperature,
        AIR_RIPPLE = RAMUsage,
        RGB_FULL_SCREEN = Time,
        // 027 版拼写（显示文字同上面的模式）
        AutoCork2 = CpuFrequency,
        Full = CpuTemperature,
        LeftRightCork2 = CpuUsage,
        LeftRightCork3 = GpuFanSpeed,
        LeftRightCork4 = GpuFrequency,
        LeftRightCork5 = GpuTemperature,
        ThreeCork2 = GpuUsage,
        LeftRightCork2_Fan = VRAMFrequency,
        LeftRightCork3_Fan = VRAMUsage,
        Temperature_Top_Bottom_1 = RAMFrequency,
        Temperature_Top_Bottom_2 = RAMUsage,
        Temperature_Top_Bottom_3 = RAMTemperature,
        Temperature_Top_Bottom_4 = Time,
        Temperature_Top_Bottom_5 = SetCustomText,
        None = Movie,
        CpuUsageRate = CpuUsage,
        GpuUsageRate = GpuUsage,
        MemoryUsageRate = RAMUsage,
        VramUsageRate = VRAMUsage,
        CurrentTime = Time,
        ImageSequencePlayback = Movie,
        /// <summary>
        /// Temperature is 16, a value of its own, whereas TEMPERATURE is 7, the GpuFanSpeed value;
        /// the names differ only in letter case.
        /// </summary>
        Temperature = 16,
        BFanSpeed = 17,
        TFanSpeed = 18,
        NetSpeed = 19,
        VirtualMemoryUsageRate = 20,
        DateShowAndMemoryUsage = 21
    }
}
