using System;

namespace evreNia.Notebook.Contracts.Model
{
    /// <summary>
    /// 型号 硬件信息
    /// </summary>
    public class NotebookHardwareInfo
    {
        /// <summary>
        /// CPU温度
        /// </summary>
        public Int32? CPUTemperature { get; set; }

        /// <summary>
        /// GPU温度
        /// </summary>
        public Int32? GPUTemperature { get; set; }

        /// <summary>
        /// CPU风扇转速
        /// </summary>
        public Int32? CPUFanSpeed { get; set; }

        /// <summary>
        /// GPU风扇转速
        /// </summary>
        public Int32? GPUFanSpeed { get; set; }

        /// <summary>
        /// 内存功耗
        /// </summary>
        public Int32? DRAMDuty { get; set; }

        /// <summary>
        /// CPU功耗
        /// </summary>
        public Int32? CPUDuty { get; set; }

        /// <summary>
        /// GPU功耗
        /// </summary>
        public Int32? GPUDuty { get; set; }

        /// <summary>
        /// PL1 and PL2 power-limit settings are nullable, so models without them leave them unset.
        /// </summary>
        public CoreBoostInfo? CpuPL1UI { get; set; }
        public CoreBoostInfo? CpuPL2UI { get; set; }
    }

    /// <summary>
    /// Describes one adjustable value: a range from MinValue to MaxValue in Step increments, for
    /// example 15 to 65 in steps of 5 gives 11 settings.
    /// </summary>
    public class CoreBoostInfo
    { 
        /// <summary>
        /// Display label for the setting.
        /// </summary>
        public String? Text { get; set; }

        /// <summary>
        /// 最小值
        /// </summary>
        public Int32? MinValue { get; set; }

        /// <summary>
        /// Value to return to on reset; it should lie between MinValue and MaxValue.
        /// </summary>
        public Int32? DefaultValue { get; set; }
        /// <summary>
        /// 最大值
        /// </summary>
        public Int32? MaxValue { get; set; }

        /// <summary>
        /// 每次增减step
        /// </summary>
        public Int32? Step { get; set; }

        /// <summary>
        /// 设置或获取 CPU 功耗值
        /// </summary>
        public Int32? CurrentValue{ get; set; }
    }
}
