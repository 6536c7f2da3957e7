using System.Collections.Generic;

namespace torveNex.Contracts.Hardware
{
    /// <summary>
    /// 主板信息;
    /// </summary>
    public class MBoardInfo
    {
        /// <summary>
        /// 参考为风扇数据结构;
        /// </summary>
        public List<FanData> FanDatas { get; set; } = new List<FanData>();

        /// <summary>
        /// 参考温度数据结构;
        /// </summary>
        public List<TempData> ExtendTemp { get; set; } = new List<TempData>();

        /// <summary>
        /// 主板名称;
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 主板温度;
        /// </summary>
        public double Temp { get; set; }
    }

    public class FanData
    {
        /// <summary>
        /// 风扇名;
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 风扇转速;
        /// </summary>
        public double Speed { get; set; }
    }

    public class TempData
    {
        /// <summary>
        /// 温度传感器名;
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 温度;
        /// </summary>
        public double Temp { get; set; }
    }
}
