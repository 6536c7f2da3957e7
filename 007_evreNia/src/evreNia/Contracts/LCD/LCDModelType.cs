namespace evreNia.Contracts.LCD
{
    /// <summary>
    /// Numeric values are fixed, so do not renumber them if they are stored or sent.
    /// </summary>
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

        MOV = 11,

        // 033 版拼写（同标题的模式）
        UserDefined = Custom,
        // the empty slot, which 027's LCD4 page marks None
        NULLPIC = None,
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
        CPUGPUGraph = CustomImg
    }
}
