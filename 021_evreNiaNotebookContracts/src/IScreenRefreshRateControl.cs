using System.Collections.Generic;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 扫描频率控制
    /// </summary>
    public interface IScreenRefreshRateControl
    {
        /// <summary>
        /// 获取当前屏幕刷新率模式
        /// </summary>
        /// <returns></returns>
        EnumScreenRefreshRateMode GetRefreshRateMode();

        /// <summary>
        /// 设置屏幕刷新率模式
        /// </summary>
        /// <param name="mode"></param>
        void SetRefreshRateMode(EnumScreenRefreshRateMode mode);

        /// <summary>
        /// 获取系统支持的可用刷新率
        /// </summary>
        /// <returns></returns>
        List<int> GetSupportedRefreshRates();
        /// <summary>
        /// 获取当前刷新率
        /// </summary>
        /// <returns></returns>
        int GetCurrentRefreshRate();

        /// <summary>
        /// 设置屏幕刷新率
        /// </summary>
        /// <param name="rate"></param>
        void SetRefreshRate(int rate);
        /// <summary>
        /// 设置自适应刷新率
        /// </summary>
        /// <param name="acRate"></param>
        /// <param name="dcRate"></param>
        void SetAdaptiveRefreshRate(int acRate, int dcRate);
        /// <summary>
        /// 获取自适应刷新率
        /// </summary>
        /// <param name="acRate"></param>
        /// <param name="dcRate"></param>
        void GetAdaptiveRefreshRate(out int acRate, out int dcRate);
    }
}
