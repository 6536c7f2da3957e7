/*
 * Model types 0 to 11. Every name after MOV reuses one of these, so many names share a number; for
 * example, Vulcan (4) is also VulacnOP, STATICPIC, 自定义序列1, Netowork and 炎龙电竞LCD.
 */
namespace evreNia.Contracts.LCD
{
    public enum LCDModelType
    {
        None = 0,

        Custom = 1,

        CPU = 2,

        GPU = 3,

        Vulcan = 4,

        Kudan = 5,

        SingleScreen = 6,

        DoubleScreen = 7,

        Time = 8,

        CustomImg = 9,

        WuShanWuXing = 10,

        /// <summary>
        /// MOV (11) is the only value with no second name.
        /// </summary>
        MOV = 11,

        // 033 版拼写（同标题的模式）
        UserDefined = Custom,
        // the empty slot, which 027's LCD4 page marks None
        NULLPIC = None,
        /// <summary>
        /// SINGLEPIC is CPU (2), not SingleScreen (6).
        /// </summary>
        SINGLEPIC = CPU,
        VulcanAnimationGPU = GPU,
        VulacnOP = Vulcan,
        STATICPIC = Vulcan,
        KudanOP = Kudan,
        ANIMEPIC = Kudan,
        CPUGPUContorl = SingleScreen,
        DoubleCPU = DoubleScreen,
        VideoPIC = Time,
        Picture = CustomImg,
        CPUGPUGraph = CustomImg,
        // 027 HardwareControl1's LCD4 page and its model picker, in the same order
        未开启 = None,
        CPU参数 = CPU,
        GPU参数 = GPU,
        自定义序列1 = Vulcan,
        自定义序列2 = Kudan,
        自定义序列3 = SingleScreen,
        自定义序列4 = DoubleScreen,
        时间序列 = Time,
        自定义 = CustomImg,
        自定义序列5 = WuShanWuXing,
        /// <summary>
        /// CpuDouble is CPU (2), while DoubleCPU above is DoubleScreen (7).
        /// </summary>
        CpuDouble = CPU,
        VIPLightning = GPU,
        Netowork = Vulcan,
        Ram = Kudan,
        CpuSingle = SingleScreen,
        GpuSingle = DoubleScreen,
        CustomPicture = CustomImg,
        西格玛LCD = CPU,
        停翼 = GPU,
        炎龙电竞LCD = Vulcan,
        宝月电竞LCD = Kudan,
        太微电竞LCD = SingleScreen,
        天工电竞LCD = DoubleScreen,
        朱雀电竞LCD = Time,
        白帝电竞LCD = CustomImg,
        青龙电竞LCD = WuShanWuXing
    }
}
