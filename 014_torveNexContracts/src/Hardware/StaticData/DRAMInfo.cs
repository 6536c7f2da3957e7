namespace torveNex.Contracts.Hardware.StaticData
{
    /// <summary>
    /// 内存条静态数据
    /// </summary>
    public class DRAMInfo
    {

        //内存条编号
        public int MemIndex;
        public string MemSize;

        public string MemBrand;         //内存品牌
        public string MemPN;            //型号

        public string MemFreqInfo;      //频率信息
        public string MemDDRType;       //DDR类型


        /// <summary>
        /// 用于内存超频的内存条序列
        /// </summary>
        public string DramSeries { get; set; }
    }
}
