/*
 * Five base values 0 to 4; every later name reuses one of them. For example, Nvidia,
 * VulcanAnimationGPU4 and DoubleGPU all equal Kudan (4), and 自动 equals None (0).
 */
namespace evreNia.Contracts.LCD
{
    public enum ConcentrationType
    {
        None = 0,

        AMD = 1,

        Inter = 2,

        Vulcan = 3,

        Kudan = 4,

        // 033 版拼写
        Intel = Inter,
        Vulcn = Vulcan,
        VulcanAnimationCPU1 = AMD,
        VulcanAnimationCPU2 = Inter,
        VulcanAnimationGPU3 = Vulcan,
        VulcanAnimationGPU4 = Kudan,
        // 027 HardwareControl1's LCD4 page: the GPU page's two themes
        自动 = None,
        Nvidia = Kudan,
        SingleGPU = Vulcan,
        DoubleGPU = Kudan
    }
}
