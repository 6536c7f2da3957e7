/*
 * Describes one named, Guid-identified fan curve: its points as a jagged uint array, and the fan
 * control region it targets.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    public class CustomFanCurveInfo
    {
        public uint[][] Temp_FanDutyAry { get; set; }

        public EnumFanControlRegion Region { get; set; }

        public string Name { get; set; }

        public Guid Id { get; set; }
    }
}
