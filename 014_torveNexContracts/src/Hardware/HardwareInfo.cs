using System.Collections.Generic;

namespace torveNex.Contracts.Hardware
{
    /// <summary>
    /// 硬件信息;
    /// </summary>
    public class HardwareInfo
    {
        /// <summary>
        /// 内存信息;
        /// </summary>
        public DRAMLoadInfo DRAMLoadInfo { get; set; }

        /// <summary>
        /// CPU信息;
        /// </summary>
        public CPULoadInfo CPULoadInfo { get; set; }

        /// <summary>
        /// GPU信息;
        /// </summary>
        public List<GPULoadInfo> GPULoadInfo { get; set; }

        /// <summary>
        /// 主板信息;
        /// </summary>
        public MBoardInfo MBLoadInfo { get; set; }

        /// <summary>
        /// 网络信息
        /// </summary>
        public NetworkInfo NetwrokLoadInfo { get; set; }

        /// <summary>
        /// 磁盘信息
        /// </summary>
        public List<DiskInfo> DiskLoadInfo { get; set; }
    }
}
