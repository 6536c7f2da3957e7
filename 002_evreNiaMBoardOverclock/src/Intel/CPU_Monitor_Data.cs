/*
 * Holds a named snapshot of core temperature, frequency, voltage and utilization as plain decimal
 * fields.
 */
using Intel.Overclocking.SDK.Tuning;

namespace evreNia.MBoard.Overclock.Intel
{
    public class CPU_Monitor_Data
    {
        public string Name;

        public decimal CoreTemperature;

        public decimal CoreFrequency;

        public decimal CoreVoltage;

        public decimal CoreUtilization;
    }
}
