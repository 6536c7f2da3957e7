/*
 * Windows power plans numbered from zero. Unknown, 0, is the default value.
 */
namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// Windows 电源计划枚举
    /// </summary>
    public enum EnumWinPowerPlan
    {
        Unknown,
        Balanced,
        HighPerformance,
        PowerSaver,
        UltimatePerformance
    }
}
