/*
 * Holds one motherboard fan's controller name, board label, control mode, and its curve or fixed
 * speed.
 */
using torveNex.ConfigManager;
using torveNex.Contracts.MBFan;
using System.Collections.Generic;
using Point = System.Windows.Point;

namespace torveNex.Service.MBFan
{
    public class FanInfo
    {
        public string FanName { get; set; }
        public string FanSilkName { get; set; }

        /// <summary>
        /// The fan service treats true as curve control and false as FixedSpeed.
        /// </summary>
        public bool FanMode { get; set; } = true;

        public int FixedSpeed { get; set; }
        public List<Point> FansCurve { get; set; } = new List<Point>();
    }
}
