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
    }
}
