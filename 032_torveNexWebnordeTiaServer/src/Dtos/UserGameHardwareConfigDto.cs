namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 游戏硬件配置
    /// </summary>
    public class UserGameHardwareConfigDto
    {
        /// <summary>
        /// 系统名称
        /// </summary>
        public string SystemName { get; set; }

        /// <summary>
        /// win系统版本信息
        /// </summary>
        public string SystemVersions { get; set; }

        /// <summary>
        /// cpu型号信息
        /// </summary>
        public string CPUName { get; set; }

        /// <summary>
        /// 内存条型号信息
        /// </summary>
        public string DramSeries { get; set; }

        /// <summary>
        /// 内存总大小
        /// </summary>
        public string TotalMemory { get; set; }

        /// <summary>
        /// 内存条生产商
        /// </summary>
        public string MemoryManufacturer { get; set; }

        /// <summary>
        /// 内存条数量
        /// </summary>
        public string DIMMCount { get; set; }

        /// <summary>
        /// 内存条频率
        /// </summary>
        public string ConfiguredClockSpeed { get; set; }

        /// <summary>
        /// 内存条类型
        /// </summary>
        public string SMBIOSMemoryType { get; set; }

        /// <summary>
        /// 显卡名称信息
        /// </summary>
        public string GraphicsCardName { get; set; }

        /// <summary>
        /// 显卡型号
        /// </summary>
        public string NVCardSeries { get; set; }
        /// <summary>
        /// 显卡生产商
        /// </summary>
        public string NVCardManufacturer { get; set; }

        /// <summary>
        /// 显存大小
        /// </summary>
        public string VideoMemory { get; set; }

        /// <summary>
        /// 显示器制造类型
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// 显示器显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// x轴宽度
        /// </summary>
        public string ResolutionRatioX { get; set; }

        /// <summary>
        /// y轴高度
        /// </summary>
        public string ResolutionRatioY { get; set; }

        /// <summary>
        /// 刷新率
        /// </summary>
        public string CurrentRefreshRate { get; set; }

        /// <summary>
        /// 硬盘使用量
        /// </summary>
        public string DiskName { get; set; }

        /// <summary>
        /// 硬盘空间
        /// </summary>
        public string DiskSize { get; set; }
    }
}
