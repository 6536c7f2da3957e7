using System;

namespace torveNex.Contracts.Hardware.StaticData
{
    /// <summary>
    /// 磁盘静态数据;
    /// </summary>
    public class DiskInfo
    {
        /// <summary>
        /// 磁盘编号;
        /// </summary>
        public int DiskIndex { get; set; }

        /// <summary>
        /// 磁盘名称;
        /// </summary>
        public string DiskNames { get; set; }

        /// <summary>
        /// 磁盘大小;
        /// </summary>
        public double DiskSizes { get; set; }

        /// <summary>
        /// 磁盘剩余大小;
        /// </summary>
        public double FreeSpaces { get; set; }

        /// <summary>
        /// 版本;
        /// </summary>
        public string Version { get; set; }

    }
}
