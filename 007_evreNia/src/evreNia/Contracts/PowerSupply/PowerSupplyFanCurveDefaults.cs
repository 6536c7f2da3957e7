/*
 * Provides the 21-point fan speed tables used as defaults for the custom fan curve, with accessors
 * that check bounds. PointCount equals PowerSupplyProtocol.CustomFanCurvePointCount, so
 * DefaultSpeeds has the length PackCustomFanCurve requires. The arrays are readonly only as
 * references: writing an element changes the defaults for every caller.
 */
namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 电源风扇温-速曲线的标准配置常量
    /// </summary>
    public static class PowerSupplyFanCurveDefaults
    {
        /// <summary>默认曲线点数 (21 点)</summary>
        public const int PointCount = 21;

        /// <summary>
        /// 出厂默认最小转速安全百分比曲线
        /// </summary>
        public static readonly byte[] MinSpeedPercents = new byte[]
        {
            0, 0, 0, 0, 0, 22, 24, 26, 28, 30, 32, 36, 40, 45, 52, 60, 70, 80, 90, 95, 100
        };

        /// <summary>
        /// 出厂默认转速曲线
        /// </summary>
        public static readonly byte[] DefaultSpeeds = new byte[]
        {
            0, 0, 0, 0, 0, 22, 24, 26, 28, 30, 32, 36, 40, 45, 52, 60, 70, 80, 90, 95, 100
        };

        /// <summary>
        /// 按点位提取最小转速百分比
        /// </summary>
        public static byte GetMinSpeedPercent(int index)
        {
            // Any index outside 0..20, e.g. -1 or 21, yields 0 instead of throwing.
            if (index < 0 || index >= MinSpeedPercents.Length)
            {
                return 0;
            }
            return MinSpeedPercents[index];
        }

        /// <summary>
        /// 按点位提取默认推荐转速百分比
        /// </summary>
        public static byte GetDefaultSpeed(int index)
        {
            // Same bounds rule as GetMinSpeedPercent: out-of-range indexes give 0.
            if (index < 0 || index >= DefaultSpeeds.Length)
            {
                return 0;
            }
            return DefaultSpeeds[index];
        }
    }
}
