/*
 * Carries a power supply serial number string to event subscribers; the value is set once in the
 * constructor and stored as given, null included.
 */
using System;

namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 电源序列号事件参数类，用于传递PSU序列号数据
    /// </summary>
    public class PowerSupplySerialNumberEventArgs : EventArgs
    {
        /// <summary>
        /// 获取PSU序列号
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// 初始化PSU序列号事件参数实例
        /// </summary>
        /// <param name="serialNumber">PSU序列号</param>
        public PowerSupplySerialNumberEventArgs(string serialNumber)
        {
            SerialNumber = serialNumber;
        }
    }
}
