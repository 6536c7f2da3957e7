namespace torveNex.Contracts.Hardware.StaticData
{
    /// <summary>
    /// 主板信息
    /// </summary>
    public class MainboardInfo
    {
        /// <summary>
        /// 主板名称;
        /// </summary>
        public string MainboardName { get; set; }

        /// <summary>
		/// 制造商 
		/// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// 主板版本
        /// </summary>
        public string SMBIOSBIOSVersion { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public string SMBIOSDate { get; set; }



        /// <summary>
        /// 芯片组
        /// </summary>
        public string ChipSet { get; set; }

        /// <summary>
        /// PC名称
        /// </summary>
        public string PCName { get; set; }

        /// <summary>
        /// 机箱类型
        /// </summary>
        public string PCCaseType { get; set; }

        /// <summary>
        /// 主板版本
        /// </summary>
        public string MainboardVersion { get; set; }

        /// <summary>
        /// 主板名称和芯片组
        /// </summary>
        public string MainboardNameAndVersion { get; set; }
    }
}
