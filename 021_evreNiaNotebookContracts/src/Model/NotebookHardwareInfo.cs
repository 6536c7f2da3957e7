/*
 * One sensor reading for the notebook: CPU and GPU temperatures, fan speeds and fan duties as
 * unsigned integers, plus DRAM duty, DRAM used, and CPU and GPU load as floats.
 */
namespace evreNia.Notebook.Contracts.Model
{
    public class NotebookHardwareInfo
    {
        public uint CPUTemperature { get; set; }

        public uint GPUTemperature { get; set; }

        public uint CPUFanSpeed { get; set; }

        public uint GPUFanSpeed { get; set; }

        public uint CPUFanDuty { get; set; }

        public uint GPUFanDuty { get; set; }

        public float DRAMDuty { get; set; }

        public float DRAMUsed { get; set; }

        public float CPUDuty { get; set; }

        public float GPUDuty { get; set; }
    }
}
