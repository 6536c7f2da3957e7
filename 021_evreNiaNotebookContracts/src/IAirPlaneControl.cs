namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 飞行模式控制
    /// </summary>
    public interface IAirPlaneControl
    {
        /// <summary>
        /// 设置飞行状态
        /// </summary>
        /// <param name="flag"></param>
        void SetAirPlane(EnumAirPlane flag);
        /// <summary>
        /// 获取飞行状态
        /// </summary>
        /// <returns></returns>
        EnumAirPlane GetAirPlane();

        /// <summary>
        /// 获取系统支持的配置选项
        /// </summary>
        /// <returns></returns>
        EnumAirPlane GetSupportedAirPlane();
    }
}
