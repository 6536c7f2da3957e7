/*
 * Fixed hardware description: CPU and GPU names, arrays of discrete and integrated GPU names,
 * total DRAM as a uint, and the PC name.
 */
namespace evreNia.Notebook.Contracts
{
    public class HardwareStaticInfo
    {
        public string CPUName { get; set; }

        public string GPUName { get; set; }

        public string[] DGPUNames { get; set; }

        public string[] IGPUNames { get; set; }

        public uint DRAMTotal { get; set; }

        public string PCName { get; set; }
    }
}
