/*
 * Holds one set of overclocking and fan values as plain properties; numbers start at zero and
 * flags at false.
 */
using System.Collections.Generic;
using torveNex.Contracts.OC;

namespace torveNex.ConfigManager
{
    public class OCConfig : IConfig
    {
        public int GpuClockOffset { get; set; }
        public int MemClockOffset { get; set; }
        public int VolOffset { get; set; }
        public int Temp { get; set; }
        public int Power { get; set; }
        /// <summary>
        /// Each lock flag is stored separately from its LockGpuFre or LockMemFre value, and nothing
        /// here keeps the two consistent.
        /// </summary>
        public bool IsLockGpuFre { get; set; }
        public bool IsLockMemFre { get; set; }
        public int LockGpuFre { get; set; }
        public int LockMemFre { get; set; }
        public int VolPercentage { get; set; }
        public bool IsAutoFan { get; set; }

        //风扇信息
        public List<FanMode> FansMode { get; set; } = new List<FanMode>(); //采用系统，还是自定义

        /// <summary>
        /// The fan lists start empty rather than null, and nothing keeps their lengths matched.
        /// </summary>
        public List<List<Point>> FansCurve { get; set; } = new List<List<Point>>(); //自定义曲线数据

        /// <summary>
        /// 风扇速度(百分比)
        /// </summary>
        public List<int> FansLevel { get; set; } = new List<int>();

        // 027 HardwareControl1 版：所有风扇统一设置、超频安全时间与超频状态
        public bool IsCheckAllFans { get; set; }
        public FanMode AllFansMode { get; set; }
        public List<Point> AllFansCurve { get; set; } = new List<Point>();
        public int AllFanPWM { get; set; }
        public int OCSafeSecond { get; set; }
        public int OCState { get; set; }
        public bool OCFieldTipFlag { get; set; }
    }
}
