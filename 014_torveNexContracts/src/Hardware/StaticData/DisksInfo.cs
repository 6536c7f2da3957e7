using System.Collections.Generic;

namespace torveNex.Contracts.Hardware.StaticData
{
    /// <summary>
    /// 磁盘静态数据总汇;
    /// </summary>
    public class DisksInfo
    {
        /// <summary>
        /// 磁盘总大小;
        /// </summary>
        public double DiskSpaces { get; set; }

        /// <summary>
        /// 磁盘剩余空间;
        /// </summary>
        public double DiskFreeSpaces { get; set; }

        
        /// <summary>
        /// 单块磁盘信息集合;
        /// </summary>
        public List<DiskInfo> DiskInfos { get; set; } = new List<DiskInfo>();
    }
}
