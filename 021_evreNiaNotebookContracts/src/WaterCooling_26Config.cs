/*
 * Saved water-cooler settings: fan and pump commands, a separate fan mode, fixed fan and pump
 * duties, the curve list with the selected fan and pump curve Ids, the last connected MAC string
 * (empty by default), and a hyper mode flag that starts true.
 */
using System;
using System.Collections.Generic;

namespace evreNia.Notebook.Contracts
{
    public class WaterCooling_26Config
    {
        public evreNia.Notebook.Contracts.WaterCooling.EnumFanCommand? FanMode { get; set; }

        public evreNia.Notebook.Contracts.WaterCooling.EnumFanMode? TrueFanMode { get; set; }

        public evreNia.Notebook.Contracts.WaterCooling.EnumPumpCommand? PumpMode { get; set; }

        public uint FanDuty { get; set; }

        public uint PumpDuty { get; set; }

        /// <summary>
        /// Null until assigned. CurFanCurveId and CurPumpCurveId default to Guid.Empty.
        /// </summary>
        public List<WaterCoolingCustomCurveInfo> Curves { get; set; }

        public Guid CurFanCurveId { get; set; }

        public Guid CurPumpCurveId { get; set; }

        public string LastConnectMac { get; set; } = string.Empty;

        public bool IsHyperMode { get; set; } = true;
    }
}
