/*
 * Keeps power-supply fan curves: a list of named curves, each an array of uint arrays holding
 * temperature and fan values, a Guid for the current curve, and which temperature source drives
 * it. A fixed default curve Id is kept in PowerSupplyFanConfigConst.
 */
using evreNia.Contracts.PowerSupply;
using System;
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs.PowerSupply
{
    /// <summary>
    /// FanCurves starts empty and CurCurveId is not set to DefaultFanCurveId here, so a curve with
    /// that Id exists only once code adds it.
    /// </summary>
    public class PowerSupplyConfig : IConfig
    { /// <summary>
      /// 当前曲线ID
      /// </summary>
        public Guid CurCurveId { get; set; }
        /// <summary>
        /// 温度源类型:电源温度；用户温度
        /// </summary>
        public EnumPowerSupplyTempSource TempSourceType { get; set; }
        /// <summary>
        /// 风扇曲线列表
        /// </summary>
        public List<PowerSupplyFanCurveInfo> FanCurves { get; set; }=new List<PowerSupplyFanCurveInfo>();
    }

    /// <summary>
    /// 电源风扇配置常量
    /// </summary>
    public static class PowerSupplyFanConfigConst
    {
        /// <summary>
        /// 默认风扇曲线ID
        /// </summary>
        public static readonly Guid DefaultFanCurveId = new Guid("8F3A2B1C-4D5E-6F70-8192-A3B4C5D6E7F8");
    }

    /// <summary>
    /// 电源风扇曲线信息
    /// </summary>
    public class PowerSupplyFanCurveInfo
    {
        /// <summary>
        /// 温度和风扇控制数组
        /// </summary>
        public uint[][] Temp_FanDutyAry { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 风扇曲线唯一标识
        /// </summary>
        public Guid Id { get; set; }
    }
}
