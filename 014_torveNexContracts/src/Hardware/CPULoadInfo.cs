namespace torveNex.Contracts.Hardware
{
    public class CPULoadInfo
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
        /// cpu core clock value, 
        /// </summary>
        public double CoreClockValue
        {
            get;set;
        }
        
        /// <summary>
        /// max cpu clock value
        /// </summary>
        public double CoreClockMax
        {
            get;set;
        }

        public double Volt { get; set; }

        public double VoltMax { get; set; }

        public double PackagePower { get; set; }


        public double PackagePowerMax { get; set; }
    }
}
