using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 风扇控制
    /// </summary>
    public interface IFanControl
    {
        /// <summary>
        /// 获取风扇转速
        /// </summary>
        /// <param name="cpuFanSpeed"></param>
        /// <param name="gpuFanSpeed"></param>
        void GetFanSpeed(out uint cpuFanSpeed, out uint gpuFanSpeed);

        /// <summary>
        /// 设置风扇转速并返回 CPU 最终落地转速
        /// </summary>
        /// <param name="cpuFanSpeed"></param>
        /// <param name="gpuFanSpeed"></param>
        /// <returns>返回设置后最终的 CPU 实际风扇转速</returns>
        uint SetFanSpeed(uint cpuFanSpeed, uint gpuFanSpeed);

        /// <summary>
        /// 获取风扇模式
        /// </summary>
        /// <returns></returns>
        EnumFanMode GetFanMode();

        /// <summary>
        /// 设置风扇模式
        /// </summary>
        /// <param name="mode"></param>
        void SetFanMode(EnumFanMode mode);

        /// <summary>
        /// 风扇配置变化事件
        /// </summary>
        event EventHandler<NotebookFanConfig> OnFanConfigChanged;
    }
}
