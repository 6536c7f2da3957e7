/*
 * Holds one set of CPU and GPU readings: temperatures, fan speeds and fan duties, each a plain
 * settable integer with no range checks.
 */
namespace evreNia.Selvorio
{
    public class SelvorioDeviceInfo
    {
        public int CPUTemperature { get; set; }

        public int GPUTemperature { get; set; }

        public int CPUFanSpeed { get; set; }

        public int GPUFanSpeed { get; set; }

        public int CPUFanDuty { get; set; }

        public int GPUFanDuty { get; set; }
    }
}
