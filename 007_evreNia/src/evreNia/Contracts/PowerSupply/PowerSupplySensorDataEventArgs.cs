/*
 * Wraps a PowerSupplySensorData snapshot in EventArgs so that subscribers to a sensor update
 * receive the reading; the reference is stored as given, with no null check.
 */
using System;

namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 电源传感器数据事件参数类，用于在传感器数据更新时传递相关数据
    /// </summary>
    public class PowerSupplySensorDataEventArgs : EventArgs
    {
        /// <summary>
        /// 获取传感器数据对象
        /// </summary>
        public PowerSupplySensorData Data { get; private set; }

        /// <summary>
        /// 初始化事件参数实例
        /// </summary>
        /// <param name="data">传感器数据对象</param>
        public PowerSupplySensorDataEventArgs(PowerSupplySensorData data)
        {
            Data = data;
        }
    }

}
