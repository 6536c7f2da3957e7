using System;
using evreNia.Notebook.Contracts.WaterCooling;

namespace evreNia.Notebook.Contracts.Bluetooth.WaterCooling
{
    /// <summary>
    /// ParsedData's type depends on InfoType. RawData keeps the undecoded bytes.
    /// </summary>
    public class WaterCoolingNotifyEventArgs : EventArgs
    {
        /// <summary>
        /// 通知类型
        /// </summary>
        public EnumNotifyType InfoType { get; set; }
        /// <summary>
        /// 对象（具体解析后对象）
        /// </summary>
        public object ParsedData { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public byte[] RawData { get; set; }
    }
    /// <summary>
    /// OTA 升级状态变更事件参数。
    /// 当 OTA 进程中设备状态切换（固件更新→重启→完成/失败）时触发。
    /// </summary>
    public sealed class OtaStateNotifiedEventArgs : EventArgs
    {
        /// <summary>
        /// OTA 状态码，直接映射固件定义的 BYTE stateCode 枚举。
        /// </summary>
        public byte StateCode { get; }

        /// <summary>
        /// The code is stored unmapped. Callers interpret it.
        /// </summary>
        public OtaStateNotifiedEventArgs(byte stateCode)
        {
            StateCode = stateCode;
        }
    }
}
