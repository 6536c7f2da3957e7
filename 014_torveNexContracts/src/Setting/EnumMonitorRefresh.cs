namespace torveNex.Contracts.Setting
{
    /// <summary>
    /// Values are fixed from 0 to 3 and UserDefined is last, so stored numbers keep their meaning
    /// only if the order stays unchanged.
    /// </summary>
    public enum EnumMonitorRefresh
    {
        /// <summary>
        /// 高性能
        /// </summary>
        HighPerformance = 0,
        /// <summary>
        /// 平衡
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 省电
        /// </summary>
        PowerSaving = 2,
        /// <summary>
        /// 自定义
        /// </summary>
        UserDefined = 3,
    }
}
