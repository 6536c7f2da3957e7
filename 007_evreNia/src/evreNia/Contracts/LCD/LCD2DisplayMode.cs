/*
 * Display modes as single bits without [Flags]: 1 to 128, which All (255) sums, then 256, 512,
 * 1024, 2048 and 8192 outside All. Every other name reuses one of these; for example, Temp,
 * Temperature, IMAGE, GPUTemperature, GpuTemperature and Model_Video are all 8.
 */
namespace evreNia.Contracts.LCD
{
    public enum LCD2DisplayMode
    {
        FanSpeed = 1,

        MemUsage = 2,

        CoreFre = 4,

        Temp = 8,

        SystemInfo = 16,

        GPULoad = 32,

        UserImage = 64,

        GameMode = 128,

        All = 255,

        Freq = CoreFre,

        RamUsage = MemUsage,

        Temperature = Temp,

        Movie = UserImage,

        // 033 版拼写（同显示文字的模式）
        WIRELESS = CoreFre,
        /// <summary>
        /// TEMPERATURE is 1, the FanSpeed bit, while Temperature is 8; the two names differ only in
        /// letter case.
        /// </summary>
        TEMPERATURE = FanSpeed,
        BIG_CLOCK = GPULoad,
        CALENDAR = MemUsage,
        FULL_SCREEN = SystemInfo,
        IMAGE = Temp,
        GPUTemperature = Temp,
        GPUUsage = GPULoad,
        GraphicsMemory = MemUsage,
        Image = UserImage,
        CPUTemperature = 256,
        CPUUsage = 512,
        RAM = 1024,
        // 027 版拼写；A 代的 Model_* 按 Converter 给它们的显示文字对上屏上的模式（系统时间即系统信息屏）
        CpuTemperature = CPUTemperature,
        GpuTemperature = Temp,
        GpuFrequency = CoreFre,
        CpuFrequency = 2048,
        Time = SystemInfo,
        CustomContent = 8192,
        Model_Image = CoreFre,
        Model_Status = FanSpeed,
        Model_Lighting = GameMode,
        Model_Moving = GPULoad,
        Model_Animation = MemUsage,
        Model_Free = SystemInfo,
        Model_Video = Temp,
        Model_Window = UserImage
    }
}
