using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 灭灯配置
    /// </summary>
    public interface ILEDAutoOffControl
    {
        /// <summary>
        /// 设置灭灯机制
        /// </summary>
        /// <param name="device"></param>
        /// <param name="state"></param>
        /// <param name="timeSpan"></param>
        void SetLEDAutoOff(EnumLEDModule device, EnumLEDAutoOff state, TimeSpan timeSpan);
        /// <summary>
        /// 获取灭灯机制
        /// </summary>
        /// <param name="device"></param>
        /// <param name="timeSpan"></param>
        /// <returns></returns>
        EnumLEDAutoOff GetLEDAutoOff(EnumLEDModule device, out TimeSpan timeSpan);

        /// <summary>
        /// 获取灭灯支持的机制
        /// </summary>
        /// <param name="device"></param>
        /// <param name="timeSpans"></param>
        /// <returns></returns>
        EnumLEDAutoOff GetSupportedLEDAutoOff(EnumLEDModule device, out TimeSpan[] timeSpans);
    }
}
