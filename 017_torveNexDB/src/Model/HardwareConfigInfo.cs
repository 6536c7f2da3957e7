using FreeSql.DataAnnotations;

namespace torveNex.DB.Model
{
    /// <summary>
    /// 硬件配置信息
    /// </summary>
    public class HardwareConfigInfo
    {
        /// <summary>
        /// 硬件配置信息ID
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true, IsNullable = false)]
        public int HardwareConfigId { get; set; }
        /// <summary>
        /// 系统名称
        /// </summary> 
        public string SystemName { get; set; }
        /// <summary>
        /// 系统版本
        /// </summary> 
        public string SystemVersions { get; set; }
        /// <summary>
        /// CPU型号
        /// </summary>
        public string CPUName { get; set; }
        /// <summary>
        /// 内存型号
        /// </summary>
        public string DramSeries { get; set; }
        /// <summary>
        /// 内存容量
        /// </summary>
        public double TotalMemory { get; set; }
        /// <summary>
        /// 内存制造商
        /// </summary>
        public string MemoryManufacturer { get; set; }
        /// <summary>
        /// 内存插槽数量
        /// </summary>
        public uint DIMMCount { get; set; }
        /// <summary>
        /// 内存速率
        /// </summary>
        public string ConfiguredClockSpeed { get; set; }
        /// <summary>
        /// 内存类型
        /// </summary>
        public string SMBIOSMemoryType { get; set; }
        /// <summary>
        /// 显卡型号
        /// </summary>
        public string GraphicsCardName { get; set; }
        /// <summary>
        /// 显卡系列
        /// </summary>
        public string NVCardSeries { get; set; }
        /// <summary>
        /// 显卡制造商
        /// </summary>
        public string NVCardManufacturer { get; set; }
        /// <summary>
        /// 显卡显存大小
        /// </summary>
        public int VideoMemory { get; set; }
        /// <summary>
        /// 显示器制造商
        /// </summary>
        public string Manufacturer { get; set; }
        /// <summary>
        /// 显示器名称
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 显示器分辨率X
        /// </summary>
        public int ResolutionRatioX { get; set; }
        /// <summary>
        /// 显示器分辨率Y
        /// </summary>
        public int ResolutionRatioY { get; set; }
        /// <summary>
        /// 显示器刷新率
        /// </summary>
        public string CurrentRefreshRate { get; set; }
        /// <summary>
        /// 硬盘型号
        /// </summary>
        public string DiskName { get; set; }
        /// <summary>
        /// 硬盘空间大小
        /// </summary>
        public double DiskSize { get; set; }
        /// <summary>
        /// 游戏ID
        /// </summary>
        public string GameId { get; set; }
        /// <summary>
        /// 游戏结束时的时间
        /// </summary> 
        public string CreateTime { get; set; }

    }
}
