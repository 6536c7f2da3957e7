namespace evreNia.Contracts.LCD
{
    /// <summary>
    /// Indices 0 to 5 are GPU sources and 6 to 10 are CPU sources.
    /// </summary>
    public enum LCD5DataType
    {
        GpuLoad = 0,

        GpuTemp = 1,

        GpuFreq = 2,

        GpuFanSpeed = 3,

        GpuVolt = 4,

        GpuVRam = 5,

        CpuLoad = 6,

        CpuTemp = 7,

        CpuFreq = 8,

        CpuVolt = 9,

        CpuRam = 10,

        GpuFanSpeed1 = GpuFanSpeed
    }
}
