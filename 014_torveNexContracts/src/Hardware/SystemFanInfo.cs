using System.Collections.Generic;

namespace torveNex.Contracts.Hardware
{
    public class SystemFanInfo
    {
        /// <summary>
        /// cpu fans sensor name and value
        /// </summary>
        public Dictionary<string,long> CpuFans { get; set; } = new Dictionary<string, long>();
        /// <summary>
        ///  gpu fans sensor name and value
        /// </summary>
        public Dictionary<string, long> GpuFans { get; set; } = new Dictionary<string, long>();
        
    }
}
