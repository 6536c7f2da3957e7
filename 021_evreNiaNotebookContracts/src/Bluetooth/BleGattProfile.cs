using System;

namespace evreNia.Notebook.Contracts.Bluetooth
{
    /// <summary>
    /// BLE GATT 通道配置
    /// </summary>
    public sealed class BleGattProfile
    {
        /// <summary>
        /// 主服务 UUID
        /// </summary>
        public Guid ServiceUuid { get; set; }

        /// <summary>
        /// 有响应写特征 UUID（写命令使用，最常用）
        /// </summary>
        public Guid? WriteWithResponseUuid { get; set; }

        /// <summary>
        /// 无响应写特征 UUID（写命令使用）
        /// </summary>
        public Guid? WriteWithoutResponseUuid { get; set; }

        /// <summary>
        /// 通知特征 UUID（接收设备广播/推送数据）
        /// </summary>
        public Guid? NotifyUuid { get; set; }
    }
}
