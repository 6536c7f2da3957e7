/*
 * Keeps fixed values shared by the notebook contracts: three well-known curve Guids for the
 * balance fan curve and the default water-cooling fan and pump curves, and a table that maps each
 * listed system mode to its localized display name.
 */
using System;
using System.Collections.Generic;

namespace evreNia.Notebook.Contracts
{
    public class ConfigConst
    {
        /// <summary>
        /// 平衡模式风扇ID
        /// </summary>
        public static readonly Guid BalanceFanCurveId = new Guid("424C784F-A5AE-4630-A798-B30593B0F37D");

        /// <summary>
        /// 水冷机1.0默认水冷风扇曲线
        /// </summary>
        public static readonly Guid DefaultWaterCoolingFanCurveId = new Guid("0268097B-8ED8-4D36-A1BF-93FBE6779FAF");

        /// <summary>
        /// 水冷机1.0默认水冷泵曲线
        /// </summary>
        public static readonly Guid DefaultWaterCoolingPumpCurveId = new Guid("F84C5BE7-23EA-4DEE-844A-596EC686DAF8");

        /// <summary>
        /// The values are delegates, not strings, so each call reads NotebookResources again and
        /// follows the UI culture current at that moment. Looking up a mode missing from this table
        /// with the indexer throws KeyNotFoundException, so callers that may pass other values
        /// should use TryGetValue.
        /// </summary>
        public static readonly Dictionary<EnumSysMode, Func<string>> SysModeMap = new Dictionary<EnumSysMode, Func<string>>
        {
            { EnumSysMode.安静模式, () => NotebookResources.QuietMode },
            { EnumSysMode.省电模式, () => NotebookResources.PowerSavingMode },
            { EnumSysMode.超长续航, () => NotebookResources.UltraLongBatteryLifeMode},
            { EnumSysMode.平衡模式, () => NotebookResources.BalanceMode },
            { EnumSysMode.静音游戏, () => NotebookResources.SilentGameMode },
            { EnumSysMode.娱乐模式, () => NotebookResources.EntertainmentMode },
            { EnumSysMode.性能模式, () => NotebookResources.PerformanceMode },
            { EnumSysMode.狂暴性能, () => NotebookResources.RageMode },
            { EnumSysMode.超能模式, () => NotebookResources.SuperMode },
        };
    }
}
