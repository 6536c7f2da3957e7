namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 硬件信息
    /// </summary>
    public class NotebookHwInfo
    {
        /// <summary>
        /// CPU温度
        /// </summary>
        public uint CPUTemperature { get; set; }

        /// <summary>
        /// 独立显卡温度。0表示没有
        /// </summary>
        public uint GPUTemperature { get; set; }

        /// <summary>
        /// CPU风扇转速
        /// </summary>
        public uint CPUFanSpeed { get; set; }

        /// <summary>
        /// 独立显卡风扇转速，为0表示没有独显
        /// </summary>
        public uint GPUFanSpeed { get; set; }

        /// <summary>
        /// CPU风扇占空比
        /// </summary>
        public uint CPUFanDuty { get; set; }

        /// <summary>
        /// 独立显卡风扇占空比
        /// </summary>
        public uint GPUFanDuty { get; set; }

        /// <summary>
        /// DRAM usage share. The unit is not documented on this type.
        /// </summary>
        public uint DRAMDuty { get; set; }

        /// <summary>
        /// Free DRAM as a double. The unit is not documented on this type.
        /// </summary>
        public double DRAMFree { get; set; }

        /// <summary>
        /// CPU利用率。
        /// </summary>
        public uint CPUUtil { get; set; }

        /// <summary>
        /// GPU利用率。
        /// </summary>
        public uint GPUUtil { get; set; }
    }

    /// <summary>
    /// 底层原生硬件信息
    /// </summary>
    public class NotebookNativeHwInfo
    {
        /// <summary>
        /// Raw readings with the same layout as NotebookHwInfo, but without the CPU and GPU
        /// utilization fields.
        /// </summary>
        public uint CPUTemperature { get; set; }

        public uint GPUTemperature { get; set; }

        public uint CPUFanSpeed { get; set; }

        public uint GPUFanSpeed { get; set; }

        public uint CPUFanDuty { get; set; }

        public uint GPUFanDuty { get; set; }

        public uint DRAMDuty { get; set; }

        public double DRAMFree { get; set; }
    }
}
