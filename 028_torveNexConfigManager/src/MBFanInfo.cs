using evreNia.Contracts.MBFan;
using System.Collections.Generic;

namespace torveNex.ConfigManager
{
    /// <summary>
    /// 单个主板风扇的保存设置
    /// </summary>
    public class MBFanInfo
    {
        public string FanName { get; set; }
        /// <summary>
        /// 0：曲线；1：固定转速
        /// </summary>
        public int FanMode { get; set; }
        /// <summary>
        /// 固定转速 [0,100]
        /// </summary>
        public int FixedSpeed { get; set; }
        public List<Point> PointList { get; set; }
    }
}
