using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// white-led接口
    /// </summary>
    public interface IWhiteLEDControl
    {
        /// <summary>
        /// 获取亮度
        /// </summary>
        /// <returns></returns>
        uint GetKeyBri();

        /// <summary>
        /// 设置亮度
        /// </summary>
        /// <param name="bri"></param>
        void SetKeyBri(uint bri);

        /// <summary>
        /// 获取支持的亮度大小
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        uint GetSupportedBriMax(EnumLEDModule module);

        /// <summary>
        /// LED 配置设置事件
        /// </summary>
        event EventHandler<INotebookLEDConfig> OnLEDConfigChanged;
    }
}
