/*
 * Holds the event-argument types raised by the power supply device class. Connection changes carry
 * a port name, data events carry the parsed sensor or device-info object, and error events carry a
 * message with an optional exception.
 */
using System;

namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 设备连接状态改变事件参数
    /// </summary>
    public class PowerSupplyConnectionChangedEventArgs : EventArgs
    {
        /// <summary>设备所在串口名。为 "" 表示设备断开；非空表示设备接入到该串口（可能是首次探测到，也可能是从其他串口切换过来）。</summary>
        public string PortName { get; private set; }

        /// <summary>是否已连接（PortName 非空）</summary>
        public bool IsConnected { get { return !string.IsNullOrEmpty(PortName); } }

        public PowerSupplyConnectionChangedEventArgs(string portName)
        {
            // Null is stored as "", so IsConnected is false for both null and "", and handlers
            // never see a null PortName.
            PortName = portName ?? "";
        }
    }

    /// <summary>
    /// 电源数据接收事件参数
    /// </summary>
    public class PowerSupplySensorDataEventArgs : EventArgs
    {
        /// <summary>电源实时数据</summary>
        public PowerSupplySensorData Data { get; private set; }

        public PowerSupplySensorDataEventArgs(PowerSupplySensorData data)
        {
            // Stores the reference as given, so every handler of one event shares the object the
            // parser produced.
            Data = data;
        }
    }

    /// <summary>
    /// 电源设备信息接收事件参数
    /// </summary>
    public class PowerSupplyDeviceInfoEventArgs : EventArgs
    {
        /// <summary>设备信息实体</summary>
        public PowerSupplyDeviceInfo Info { get; private set; }

        public PowerSupplyDeviceInfoEventArgs(PowerSupplyDeviceInfo info)
        {
            Info = info;
        }
    }

    /// <summary>
    /// 错误事件参数
    /// </summary>
    public class PowerSupplyErrorEventArgs : EventArgs
    {
        /// <summary>
        /// 错误描述
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 异常详情 (如果有)
        /// </summary>
        public Exception Exception { get; set; }

        public PowerSupplyErrorEventArgs(string message, Exception exception = null)
        {
            // exception defaults to null for protocol errors that have no exception behind them,
            // such as the frame and CRC failures reported by the receive parser.
            Message = message;
            Exception = exception;
        }
    }
}
