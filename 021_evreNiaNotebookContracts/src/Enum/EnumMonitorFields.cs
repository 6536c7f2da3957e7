namespace evreNia.Notebook.Contracts.Enum
{
    /// <summary>
    /// 状态监控字段
    /// </summary>
    public enum EnumMonitorFields
    {
        /// <summary>
        /// Values are distinct bits so several fields can be OR-ed together; None means nothing is
        /// monitored.
        /// </summary>
        None = 0,//不监控任何字段
        CPUTemperature = 1,//CPU温度
        GPUTemperature = 2,//GPU温度
        CPUFanSpeed = 4,//CPU风扇转速
        GPUFanSpeed = 8,//GPU风扇转速
        DRAMDuty = 16,// 内存/DRAM功耗
        CPUDuty = 32,// CPU功耗
        GPUDuty = 64// GPU功耗
    }
}
