/*
 * One named, Guid-identified water-cooling curve: its points as a jagged uint array, the control
 * region it drives, and its sensor source.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 水冷的自定义风扇曲线池的信息
    /// </summary>
    public class WaterCoolingCustomCurveInfo
    {
        public uint[][] Temp_FanDutyAry { get; set; }

        public EnumControlRegion Region { get; set; }

        public EnumSensorSource SensorSource { get; set; }

        public string Name { get; set; }

        public Guid Id { get; set; }
    }
}
