namespace torveNex.Contracts.Hardware.StaticData
{
    /// <summary>
    /// CPU基本信息;
    /// </summary>
    public class CPUInfo
    {
        /// <summary>
        /// 型号;
        /// </summary>
        public string CPUName { get; set; }
        public string CPUThreadCount { get; set; }
        public string CPUNumberOfCores { get; set; }

        /// <summary>
        /// Code Name;
        /// </summary>
        public string CPUCode { get; set; }
        /// <summary>
        /// 基础频率;
        /// </summary>
        public string CPUBaseFreq { get; set; }
        /// <summary>
        /// 睿频;
        /// </summary>
        public string CPU_TurboFreq { get; set; }
        /// <summary>
        /// TDP;
        /// </summary>
        public string CPU_TDP { get; set; }

        /// <summary>
        /// 三级缓存大小;
        /// </summary>
        public string CPU_L3 { get; set; }

        /// <summary>
        /// 制程;
        /// </summary>
        public string CPU_NM { get; set; }
    }
}
