/*
 * Readings numbered 0 to 10, then 11 to 15 as values of their own; the other names reuse them.
 * Fan2_RPM and GpuFanSpeed1 both equal GpuFanSpeed (3), while Fan1_RPM is the separate value 13.
 */
namespace evreNia.Contracts.LCD
{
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

        GpuFanSpeed1 = GpuFanSpeed,

        // 027 HardwareControl1's LCD5 page
        CPU_Temp = CpuTemp,
        CPU_Load = CpuLoad,
        CPU_Freq = CpuFreq,
        GPU_Temp = GpuTemp,
        GPU_Load = GpuLoad,
        Fan2_RPM = GpuFanSpeed,
        // readings the panel library has no source for
        CPU_Power = 11,
        GPU_Power = 12,
        Fan1_RPM = 13,
        Memory_freq = 14,
        FPS = 15
    }
}
