using System.Collections.Generic;

namespace torveNex.Contracts.Hardware.StaticData
{
    /// <summary>
    /// 内存数据：
    /// </summary>
    public class DRAMsInfo
    {
        public string Channels;     //通道；单通道、双通道等
        public string Timings;//内存时序；CL
        public string Freq;


        /// <summary>
        /// 内存大小；
        /// </summary>
        public string DRAMSize { get; set; }

        /// <summary>
        /// 内存条数据集；
        /// </summary>
        public List<DRAMInfo> dRAMSubsetInfos { get; set; } = new List<DRAMInfo>();
    }
}
