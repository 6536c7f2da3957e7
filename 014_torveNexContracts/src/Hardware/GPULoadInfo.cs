/*
 * Per-GPU reading snapshot with core load, temperature, clock and voltage, plus memory load,
 * temperature and clocks, power and fan data; IHardwareMonitor publishes sequences of these.
 */
namespace torveNex.Contracts.Hardware
{
    public class GPULoadInfo
    {
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        ///  value 0-100
        /// </summary>
        public double Load
        {
            get;
            set;
        }
        /// <summary>
        /// celsius
        /// </summary>
        public double CoreTemp
        {
            get;
            set;
        }

        /// <summary>
        /// gpu core clock value, 
        /// </summary>
        public double CoreClockValue
        {
            get;set;
        }
        
        /// <summary>
        /// max gpu clock value
        /// </summary>
        public double CoreClockMax
        {
            get;set;
        }

        public double CoreVolt { get; set; }

        public double CoreVoltMax { get; set; }

        public double MemoryLoad { get; set; }

        public double MemoryTemp { get; set; }

        public double Power { get; set; }

        /// <summary>
        /// Not initialized here, so it is null until a producer assigns a list; check it before
        /// iterating.
        /// </summary>
        public System.Collections.Generic.List<FanData> FanDatas { get; set; }


        public double MemoryClockValue { get; set; }
        public double MemoryClockMax { get; set; }
        public double PowerMax { get; set; }
        /// <summary>
        /// The only unsigned reading in this class, so it cannot go below 0.
        /// </summary>
        public uint Used { get; set; }
    }
}
