using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 硬件监控能力（0-31）
    /// </summary>
    [Flags]
    public enum EnumHardwareMonitorCapability
    {
        /// <summary>
        /// Zero means no monitoring is available. The bits below combine.
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 支持CPU温度
        /// </summary>
        CpuTemp = 1,
        /// <summary>
        /// 支持GPU温度
        /// </summary>
        GpuTemp = 2,
        /// <summary>
        /// 支持CPU风扇转速
        /// </summary>
        CpuFanSpeed = 4,
        /// <summary>
        /// 支持GPU风扇转速
        /// </summary>
        GpuFanSpeed = 8,
        None = UnSupported,
        SupportReadCpuTemperature = CpuTemp,
        SupportReadGpuTemperature = GpuTemp,
        SupportReadCpuFan = CpuFanSpeed,
        SupportReadGpuFan = GpuFanSpeed,
        All = CpuTemp | GpuTemp | CpuFanSpeed | GpuFanSpeed,
        CPUTemperatureMoniter = CpuTemp,
        CPUFanMoniter = CpuFanSpeed,
        CPU = CpuTemp,
        GPU = GpuTemp,
        CPU_Fan = CpuFanSpeed,
        GPU_Fan = GpuFanSpeed,
        CpuTemperature = CpuTemp
    }

    /// <summary>
    /// Values come back as raw uint readings. Units are not fixed by this contract.
    /// </summary>
    public interface IHardwareMonitorControl
    {
        /// <summary>
        /// 获取cpu温度数据
        /// </summary>
        /// <returns></returns>
        uint GetCPUTem();
        /// <summary>
        /// 获取gpu温度数据
        /// </summary>
        /// <returns></returns>
        uint GetGPUTem();
        /// <summary>
        /// 获取cpu风扇转速数据
        /// </summary>
        /// <returns></returns>
        uint GetCpufanSpeed();
        /// <summary>
        /// 获取gpu风扇转速数据
        /// </summary>
        /// <returns></returns>
        uint GetGpufanSpeed();

        /// <summary>
        /// 获取 CPU 风扇占空比
        /// </summary>
        /// <param name="speed">传入 RPM 转速；若为 null，由实现自行读取</param>
        uint GetCpuFanDuty(uint? speed = null);

        /// <summary>
        /// 获取 GPU 风扇占空比
        /// </summary>
        /// <param name="speed">传入 RPM 转速；若为 null，由实现自行读取</param>
        uint GetGpuFanDuty(uint? speed = null);
        /// <summary>
        /// 获取支持的信息
        /// </summary>
        /// <returns></returns>
        EnumHardwareMonitorCapability GetSupportedHardwareMonitor();
    }

    /// <summary>
    /// RefreshHardwareMonitor updates the readings the Get methods return.
    /// </summary>
    public interface IHardwareMonitorRefresh : IHardwareMonitorControl
    {
        void RefreshHardwareMonitor();
    }
}
