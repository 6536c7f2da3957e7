namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// NV Power 控制
    /// </summary>
    public interface INVPowerControl
    {
        /// <summary>
        /// 设置 NV Power
        /// </summary>
        /// <param name="flag"></param>
        void SetNVPower(EnumNVPower flag);
        /// <summary>
        /// 获取 NV Power 信息
        /// </summary>
        /// <returns></returns>
        EnumNVPower GetNVPower();

        /// <summary>
        /// 获取系统支持的配置选项
        /// </summary>
        /// <returns></returns>
        EnumNVPower GetSupportedNVPower();
    }
}
