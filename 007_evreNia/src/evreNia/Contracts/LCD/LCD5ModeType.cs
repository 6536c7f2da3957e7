/*
 * Page types 0 to 26. Null (0) is the default and is distinct from None (1). Names after Image
 * reuse earlier pages, and 12 to 26 are pages of their own. Gpu_4 and Gpu_5 reuse GPU1 and GPU3,
 * so once stored they cannot be told apart from Gpu_1 and Gpu_3.
 */
namespace evreNia.Contracts.LCD
{
    public enum LCD5ModeType
    {
        Null = 0,

        None = 1,

        CPU1 = 2,

        CPU5 = 3,

        GPU1 = 4,

        GPU3 = 5,

        General1 = 6,

        General2 = 7,

        Time = 8,

        Img = 9,

        Kudan = 10,

        Vulcan = 11,

        Image = Img,

        // 027 HardwareControl1's LCD5 page: the same pages under its names
        Cpu_1 = CPU1,
        Cpu_3 = CPU5,
        Gpu_1 = GPU1,
        Gpu_3 = GPU3,
        Gpu_4 = GPU1,
        Gpu_5 = GPU3,
        General_1 = General1,
        General_2 = General2,
        Customize = Img,
        Loop_2 = Kudan,
        Loop_3 = Vulcan,
        // its pages that the panel library does not draw
        Closed = 12,
        NoSignal = 13,
        Gpu_2 = 14,
        Mov = 15,
        Gif = 16,
        CpuTemperatureSingle = 17,
        GpuTemperatureSingle = 18,
        CpuLoadSingle = 19,
        GpuLoadSingle = 20,
        MultiFunctionModule1 = 21,
        MultiFunctionModule2 = 22,
        MultiFunctionModule3 = 23,
        MultiFunctionModule4 = 24,
        MultiFunctionModule5 = 25,
        MultiFunctionModule6 = 26
    }
}
