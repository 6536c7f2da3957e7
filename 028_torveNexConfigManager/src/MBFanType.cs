namespace torveNex.ConfigManager
{
    /// <summary>
    /// Motherboard fan kinds.
    /// </summary>
    public enum MBFanType
    {
        CPU_CHA,
        AIO,
        VR,
        Default,
        // 笔记本的 CPU、GPU 风扇
        NbCpu,
        NbGpu
    }
}
