/*
 * Extension methods on ConfigPersister<NotebookFanConfig> and
 * ConfigPersister<WaterCooling_26Config> build the built-in default curves, read stored curve
 * lists with their selected ids, and write them back. The readers fetch values through
 * persister.Get, each call given a getter, a setter and a fallback. They then prepend any default
 * curve missing from the list, matched by Id and Region together, and check each selected id
 * against curves of its own region. A stale id is reset to its default and written back through
 * Update. The savers replace the whole list in one Update and take each selection from curSelected
 * by matching region.
 */
using evreNia.Notebook.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace evreNia.Notebook.Common
{
    /// <summary>
    /// 基于 ConfigPersister 的配置扩展方法,用于处理各种风扇曲线相关的读取与写入
    /// </summary>
    public static class FanConfigExtensions
    {
        /// <summary>
        /// 获取官版默认基础 CPU 与 GPU 曲线集合(默认均采用平衡曲线)
        /// </summary>
        public static List<CustomFanCurveInfo> GetDefaultConfigs(this ConfigPersister<NotebookFanConfig> persister)
        {
            // The CPU and DGPU defaults share BalanceFanCurveId and differ only by Region, which
            // is why every lookup below matches Id and Region together.
            List<CustomFanCurveInfo> fanCurves = new List<CustomFanCurveInfo>();
            // Eight two-value points: the first value runs 35, 40, 50 … 100 and the second 0, 30,
            // 45, 50, 70, 80, 90, 100.
            fanCurves.Add(new CustomFanCurveInfo
            {
                Region = EnumFanControlRegion.CPU,
                Id = ConfigConst.BalanceFanCurveId,
                Temp_FanDutyAry = new uint[][] {
                    new uint[]{ 35, 0 },
                    new uint[]{ 40, 30 },
                    new uint[]{ 50, 45 },
                    new uint[]{ 60, 50 },
                    new uint[]{ 70, 70 },
                    new uint[]{ 80, 80 },
                    new uint[]{ 90, 90 },
                    new uint[]{ 100, 100 }
                }
            });
            // Same points as the CPU curve; new objects and arrays are built on every call, so
            // callers can edit the returned curves without affecting later defaults.
            fanCurves.Add(new CustomFanCurveInfo
            {
                Region = EnumFanControlRegion.DGPU,
                Id = ConfigConst.BalanceFanCurveId,
                Temp_FanDutyAry = new uint[][] {
                    new uint[]{ 35, 0 },
                    new uint[]{ 40, 30 },
                    new uint[]{ 50, 45 },
                    new uint[]{ 60, 50 },
                    new uint[]{ 70, 70 },
                    new uint[]{ 80, 80 },
                    new uint[]{ 90, 90 },
                    new uint[]{ 100, 100 }
                }
            });

            return fanCurves;
        }

        /// <summary>
        /// 获取自定义的曲线列表及两部件当前选中的曲线 ID
        /// </summary>
        /// <param name="curSelected">返回 [0]=CPU 选中ID, [1]=GPU 选中ID</param>
        public static List<CustomFanCurveInfo> GetCustomFanCurves(this ConfigPersister<NotebookFanConfig> persister, out List<Guid> curSelected)
        {
            // The defaults double as the fallback when no list is stored.
            var defaultCurves = persister.GetDefaultConfigs();
            var fanCurves = persister.Get(c => c.FanCurves, (c, v) => c.FanCurves = v, defaultCurves);

            Guid cpuId = persister.Get(c => c.CurCpuCurveId, (c, v) => c.CurCpuCurveId = v, ConfigConst.BalanceFanCurveId);
            Guid gpuId = persister.Get(c => c.CurGpuCurveId, (c, v) => c.CurGpuCurveId = v, ConfigConst.BalanceFanCurveId);

            // 确保默认的两条曲线一定在列表中,且排在最前面
            for (int i = defaultCurves.Count - 1; i >= 0; i--)
            {
                var def = defaultCurves[i];
                // Walking from the last default to the first and inserting each at index 0 keeps
                // their order: with both missing, after i=1 the list is [DGPU, …] and after i=0 it
                // is [CPU, DGPU, …]. A default already present keeps its position.
                if (fanCurves.FirstOrDefault(x => x.Id == def.Id && x.Region == def.Region) == null)
                {
                    fanCurves.Insert(0, def);
                }
            }

            // 校验选中的 ID 是否仍然有效
            if (!fanCurves.Any(x => x.Id == cpuId && x.Region == EnumFanControlRegion.CPU))
            {
                // A selected id with no CPU curve left (for example after that curve was removed)
                // falls back to the balance id and is stored.
                cpuId = ConfigConst.BalanceFanCurveId;
                persister.Update(x => x.CurCpuCurveId = cpuId);
            }
            if (!fanCurves.Any(x => x.Id == gpuId && x.Region == EnumFanControlRegion.DGPU))
            {
                gpuId = ConfigConst.BalanceFanCurveId;
                persister.Update(x => x.CurGpuCurveId = gpuId);
            }

            // Fixed order: [0] is the CPU selection and [1] is the GPU selection.
            curSelected = new List<Guid> { cpuId, gpuId };
            return fanCurves;
        }

        /// <summary>
        /// 保存自定义曲线列表及两部件的选中状态
        /// </summary>
        public static void SaveCustomFanCurves(this ConfigPersister<NotebookFanConfig> persister, List<CustomFanCurveInfo> curves, List<Guid> curSelected)
        {
            persister.Update(x =>
            {
                x.FanCurves = curves;
                // When no id in curSelected names a CPU curve in curves, FirstOrDefault yields
                // Guid.Empty, which the next GetCustomFanCurves replaces with the balance id
                // unless some CPU curve has that id.
                x.CurCpuCurveId = curSelected.FirstOrDefault(id => curves.Any(c => c.Id == id && c.Region == EnumFanControlRegion.CPU));
                // For DGPU the last matching id wins, since the GPU selection follows the CPU one in
                // curSelected.
                x.CurGpuCurveId = curSelected.LastOrDefault(id => curves.Any(c => c.Id == id && c.Region == EnumFanControlRegion.DGPU));
            });
        }

        /// <summary>
        /// 获取官版默认一体式水冷曲线模型(风扇曲线 Region=1,水泵曲线 Region=2,传感器来源 Cpu)
        /// </summary>
        public static List<WaterCoolingCustomCurveInfo> GetDefaultConfigs(this ConfigPersister<WaterCooling_26Config> persister)
        {
            // Unlike the CPU/DGPU pair, the fan and pump defaults have separate ids.
            List<WaterCoolingCustomCurveInfo> fanCurves = new List<WaterCoolingCustomCurveInfo>();
            // 风扇曲线 (Region=1)
            fanCurves.Add(new WaterCoolingCustomCurveInfo
            {
                Region = EnumControlRegion.WaterCooling_26_FAN, // 1
                Id = ConfigConst.DefaultWaterCoolingFanCurveId,
                SensorSource = EnumSensorSource.CPU_BOARD, // Cpu
                Temp_FanDutyAry = new uint[][] {
                    new uint[]{ 0, 0 },
                    new uint[]{ 30, 0 },
                    new uint[]{ 40, 40 },
                    new uint[]{ 50, 40 },
                    new uint[]{ 55, 40 },
                    new uint[]{ 75, 70 },
                    new uint[]{ 80, 70 },
                    new uint[]{ 100, 70 }
                }
            });
            // 水泵曲线 (Region=2)
            fanCurves.Add(new WaterCoolingCustomCurveInfo
            {
                Region = EnumControlRegion.WaterCooling_26_PUMP, // 2
                Id = ConfigConst.DefaultWaterCoolingPumpCurveId,
                SensorSource = EnumSensorSource.CPU_BOARD, // Cpu
                Temp_FanDutyAry = new uint[][] {
                    new uint[]{ 0, 100 },
                    new uint[]{ 30, 100 },
                    new uint[]{ 40, 100 },
                    new uint[]{ 50, 100 },
                    new uint[]{ 60, 100 },
                    new uint[]{ 65, 100 },
                    new uint[]{ 70, 100 },
                    new uint[]{ 100, 100 }
                }
            });

            return fanCurves;
        }

        /// <summary>
        /// 获取水冷曲线集合及当前选中的 ID 数组
        /// </summary>
        /// <param name="curSelected">返回 [0]=风扇选中ID, [1]=水泵选中ID</param>
        public static List<WaterCoolingCustomCurveInfo> GetCustomWaterCoolingCurves(this ConfigPersister<WaterCooling_26Config> persister, out List<Guid> curSelected)
        {
            var defaultCurves = persister.GetDefaultConfigs();
            // The fallback is an empty list rather than the defaults; the loop below adds the
            // defaults either way, so a missing list reads back as just the two defaults.
            var fanCurves = persister.Get(c => c.Curves, (c, v) => c.Curves = v, new List<WaterCoolingCustomCurveInfo>());

            Guid fanId = persister.Get(c => c.CurFanCurveId, (c, v) => c.CurFanCurveId = v, ConfigConst.DefaultWaterCoolingFanCurveId);
            Guid pumpId = persister.Get(c => c.CurPumpCurveId, (c, v) => c.CurPumpCurveId = v, ConfigConst.DefaultWaterCoolingPumpCurveId);

            // 确保默认的水冷曲线位于集合前端
            for (int i = defaultCurves.Count - 1; i >= 0; i--)
            {
                var def = defaultCurves[i];
                if (fanCurves.FirstOrDefault(x => x.Id == def.Id && x.Region == def.Region) == null)
                {
                    fanCurves.Insert(0, def);
                }
            }

            // The same stale-id reset as for CPU/GPU, per region, with each region's own default
            // id.
            if (!fanCurves.Any(x => x.Id == fanId && x.Region == EnumControlRegion.WaterCooling_26_FAN))
            {
                fanId = ConfigConst.DefaultWaterCoolingFanCurveId;
                persister.Update(x => x.CurFanCurveId = fanId);
            }
            if (!fanCurves.Any(x => x.Id == pumpId && x.Region == EnumControlRegion.WaterCooling_26_PUMP))
            {
                pumpId = ConfigConst.DefaultWaterCoolingPumpCurveId;
                persister.Update(x => x.CurPumpCurveId = pumpId);
            }

            // [0] is the fan selection and [1] is the pump selection.
            curSelected = new List<Guid> { fanId, pumpId };
            return fanCurves;
        }

        /// <summary>
        /// 重载 SaveCustomFanCurves 应用于水冷
        /// </summary>
        public static void SaveCustomFanCurves(this ConfigPersister<WaterCooling_26Config> persister, List<WaterCoolingCustomCurveInfo> curves, List<Guid> curSelected)
        {
            persister.Update(x =>
            {
                x.Curves = curves;
                // Each region takes the first id in curSelected that names a curve of that region;
                // if none matches, the value is Guid.Empty, which the next read resets to the
                // default.
                x.CurFanCurveId = curSelected.FirstOrDefault(id => curves.Any(c => c.Id == id && c.Region == EnumControlRegion.WaterCooling_26_FAN));
                x.CurPumpCurveId = curSelected.FirstOrDefault(id => curves.Any(c => c.Id == id && c.Region == EnumControlRegion.WaterCooling_26_PUMP));
            });
        }
    }
}
