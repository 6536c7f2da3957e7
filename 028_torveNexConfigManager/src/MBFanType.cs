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
        NbGpu,
        // 主板风扇页（027 B 代）：CPU 与机箱风扇
        CPU = CPU_CHA
    }
}
