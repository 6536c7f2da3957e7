namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// GPU 配置工具
    /// </summary>
    public interface IGPUControl
    {
        /// <summary>
        /// 获取 GPU 开关机模式
        /// </summary>
        /// <returns></returns>
        EnumGPUMode GetGPUMode();
        /// <summary>
        /// 设置 GPU 开关机模式
        /// </summary>
        /// <param name="mode"></param>
        void SetGPUMode(EnumGPUMode mode);

        /// <summary>
        /// 获取系统支持的配置选项
        /// </summary>
        /// <returns></returns>
        EnumGPUMode GetSupportedGPUMode();
    }
}
