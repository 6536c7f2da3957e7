using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// GPU 模式
    /// </summary>
    [Flags]
    public enum EnumGPUMode
    {
        /// <summary>
        /// 不支持
        /// </summary>
        UnSupported = 0,

        /// <summary>
        /// Optimus
        /// </summary>
        Optimus=1,
        /// <summary>
        /// 独显直连
        /// </summary>
        DGPU = 2,
        /// <summary>
        /// 强制集显
        /// </summary>
        IGPU = 4,
        /// <summary>
        /// DDS模式
        /// </summary>
        DDS=8,
        NULL = UnSupported,
        Only_Dgpu = DGPU,
        Only_Igpu = IGPU,
        None = UnSupported,
        dGPU = DGPU,
        Discrete = DGPU,
        iGPU = IGPU,
        Integrated = IGPU,
        IntegratedGraphics = IGPU,
        MS_Hybrid = Optimus,
        Auto = Optimus,
        Dynamic = DDS,
        CPU = 16,
        Hybrid = Optimus,
        Standard = DGPU,
        Advanced = Optimus,
        Eco = IGPU,
        Optino = Optimus,
        Auto_Switching = Optimus,
        Amd = IGPU,
        // 027's notebook wrapper
        Undefined = UnSupported,
        UnSwitched = Optimus
    }
}
