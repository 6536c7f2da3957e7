using evreNia.Notebook.Contracts.Bluetooth;

namespace evreNia.Bluetooth.WaterCooling
{
    /// <summary>
    /// 扫描广播原始内容解析包
    /// </summary>
    public class WaterCoolingAdvData : BleAdvertisementData
    {
        /// <summary> 长度 </summary>
        public byte Length { get; set; }

        /// <summary> 类型 </summary>
        public byte Type { get; set; }

        /// <summary> 设备厂商 </summary>
        public byte Vid { get; set; }

        /// <summary> 设备id </summary>
        public ushort Pid { get; set; }

        /// <summary> mac地址 </summary>
        public string ClassicMac { get; set; }

        /// <summary> 功能信道字段 </summary>
        public byte Fmsk { get; set; }

        /// <summary> 白名单业务代码 </summary>
        public uint Bid { get; set; }
    }
}
