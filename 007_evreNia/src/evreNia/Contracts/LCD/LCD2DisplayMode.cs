namespace evreNia.Contracts.LCD
{
    /// <summary>
    /// Bit flags; All = 255 sets all eight bits from 1 to 128.
    /// </summary>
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
        // 027 版拼写
        CpuTemperature = CPUTemperature,
        GpuTemperature = Temp,
        GpuFrequency = CoreFre,
        CpuFrequency = 2048,
        Time = 4096,
        CustomContent = 8192,
        Model_Image = 16384,
        Model_Status = 32768,
        Model_Lighting = 65536,
        Model_Moving = 131072,
        Model_Animation = 262144,
        Model_Free = 524288,
        Model_Video = 1048576,
        Model_Window = 2097152
    }
}
