/*
 * Memory reading snapshot: amounts, load, temperature, voltage and frequency with their maxima;
 * each property is a settable double that stays 0 until a producer sets it.
 */
namespace torveNex.Contracts.Hardware
{
    public class DRAMLoadInfo
    {
        public double TotalMemory
        {
            get;set;
        }

        public double UsedMemory
        {
            get;set;
        }

        public double AvailableMemory
        {
            get;set;
        }

        public double Load { get; set; }

        public double Temp { get; set; }

        public double Volt { get; set; }

        public double Freq { get; set; }

        public double FreqMax { get; set; }
        public double VoltMax { get; set; }
    }
}
