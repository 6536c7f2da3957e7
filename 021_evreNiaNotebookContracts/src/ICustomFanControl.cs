using System;
using System.Collections.Generic;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 自定义曲线配置
    /// </summary>
    public interface ICustomFanControl : IFanControl, IDisposable
    {
        /// <summary>
        /// 获取自定义曲线默认配置
        /// </summary>
        /// <returns></returns>
        List<CustomFanCurveInfo> GetDefaultConfigs();

        /// <summary>
        /// 设置自定义曲线方案
        /// </summary>
        /// <param name="curves"></param>
        /// <returns></returns>
        bool SetCustomFan(List<CustomFanCurveInfo> curves);

        /// <summary>
        /// 保存曲线
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="curSelected"></param>
        void SaveCustomFanCurves(List<CustomFanCurveInfo> curves, List<Guid> curSelected);

        /// <summary>
        /// 读取曲线
        /// </summary>
        /// <param name="curSelected"></param>
        /// <returns></returns>
        List<CustomFanCurveInfo> GetCustomFanCurves(out List<Guid> curSelected);
    }

}
