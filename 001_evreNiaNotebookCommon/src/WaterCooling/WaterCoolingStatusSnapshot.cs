/*
 * Holds one parsed water-cooling reading: fan speed, duty and mode, pump flow and health, and
 * inlet and outlet temperature. Pump health counts as normal until a reading says otherwise.
 */
using evreNia.Notebook.Contracts.WaterCooling;

namespace evreNia.Notebook.Common.WaterCooling
{
    public sealed class WaterCoolingStatusSnapshot
    {
        public float FanRpm { get; set; }
        public uint FanDuty { get; set; }
        public EnumFanMode? FanMode { get; set; }
        public float PumpLpm { get; set; }
        public bool IsPumpNormal { get; set; } = true;
        public float InletTemp { get; set; }
        public float OutletTemp { get; set; }
    }
}
