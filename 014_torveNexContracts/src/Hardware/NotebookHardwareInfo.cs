namespace torveNex.Contracts.Hardware
{
    /// <summary>
    /// Model representing the data for a NoteBook
    /// </summary>
    public class NotebookHardwareInfo
    {
        /// <summary>
        /// Specifies the CPU temperatures in celsius
        /// </summary>
        public uint CPUTemperature { get; set; }

        /// <summary>
        /// Specifies the GPU temperatures in celsius
        /// </summary>
        public uint GPUTemperature { get; set; }

        /// <summary>
        /// Specifies the RPM value on fan 1
        /// </summary>
        public uint CPUFanSpeed { get; set; }

        /// <summary>
        /// Specifies the RPM value on fan 2
        /// </summary>
        public uint GPUFanSpeed { get; set; }

       

        public uint CPUFanDuty { get; set; }

        public uint GPUFanDuty { get; set; }

        public float DRAMDuty { get; set; }

        public float DRAMUsed { get; set; }

        public float CPUDuty { get; set; }

        public float GPUDuty { get; set; }

    }
}
