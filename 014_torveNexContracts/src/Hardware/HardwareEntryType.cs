/*
 * Hardware kinds numbered 0 to 8; Cpu, Ram and HddSsd alias CPU, RAM and HDD.
 */
namespace torveNex.Contracts.Hardware
{
    public enum HardwareEntryType
    {
        Mainboard,
        SuperIO,
        CPU,
        RAM,
        GpuNvidia,
        GpuAti,
        TBalancer,
        Heatmaster,
        HDD,
        Cpu = CPU,
        Ram = RAM,
        HddSsd = HDD
    }
}
