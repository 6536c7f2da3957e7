/*
 * Abstract base class for BLE advertisement data: company ID, raw bytes, signal strength and
 * update time. Device SDKs subclass it.
 */
using System;

namespace evreNia.Notebook.Contracts.Bluetooth
{
    /// <summary>
    /// 蓝牙广播数据抽象基类（设备层契约）
    /// 各设备 SDK 实现具体子类，携带设备专属解析字段（温度、模式等）
    /// </summary>
    public abstract class BleAdvertisementData
    {
        public ushort CompanyId { get; set; }
        public byte[] RawData { get; set; }
        public int RSSI { get; set; }
        public DateTime UpdateAt { get; set; }
    }
}
