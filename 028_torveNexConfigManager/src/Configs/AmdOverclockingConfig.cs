namespace torveNex.ConfigManager.Configs
{
    /// <summary>
    /// AMD频率电压设置的配置类
    /// </summary>
    public class AmdOverclockingConfig : IConfig
    {
        /// <summary>
        /// 手动模式电压
        /// </summary>
        public double Voltage_Manual { get; set; } = 1;
        /// <summary>
        /// PBO模式电压
        /// </summary>
        public short Voltage_PBO { get; set; }
        /// <summary>
        /// 手动模式频率
        /// </summary>
        public uint Freq_Manual { get; set; } = 3600;
        /// <summary>
        /// PBO模式频率
        /// </summary>
        public uint Freq_PBO { get; set; }
        /// <summary>
        /// eco模式
        /// </summary>
        public int SeletedECoMode { get; set; } = 0;
    }
}
