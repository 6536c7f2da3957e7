namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 电池充电控制
    /// </summary>
    public interface IBatteryChargeControl
    {
        /// <summary>
        /// 获取电池充电模式
        /// </summary>
        /// <param name="initCharge"></param>
        /// <param name="stopCharge"></param>
        /// <returns></returns>
        EnumBatteryChargeMode GetBatteryChargeMode(out uint initCharge,out uint stopCharge);
        /// <summary>
        /// 设置电池充电模式
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="initCharge"></param>
        /// <param name="stopCharge"></param>
        void SetBatteryChargeMode(EnumBatteryChargeMode mode, uint initCharge = 0, uint stopCharge = 0);

        /// <summary>
        /// 获取系统支持的充电模式
        /// </summary>
        /// <returns></returns>
        EnumBatteryChargeMode GetSupportedBatteryChargeMode();
    }
}
