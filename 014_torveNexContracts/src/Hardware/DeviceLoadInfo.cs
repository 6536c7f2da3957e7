/*
 * Carries one snapshot of the processor and graphics names, each with its load and core
 * temperature, as plain properties.
 */
namespace torveNex.Contracts.Hardware
{
    public class DeviceLoadInfo
    {
        public string CPUName { get; set; }
        public double CPULoad { get; set; }
        public double CPUCoreTemp { get; set; }
        public string GPUName { get; set; }
        public double GPULoad { get; set; }
        public double GPUCoreTemp { get; set; }
    }
}
