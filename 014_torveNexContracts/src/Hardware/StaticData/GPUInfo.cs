/*
 * Plain data holder for a graphics adapter's static details: names, identifiers, memory amount and
 * type, driver version and series. It has no logic, and CUDA and SSID are unsigned integers.
 */
namespace torveNex.Contracts.Hardware.StaticData
{
    /// <summary>
    /// 显卡静态信息
    /// </summary>
    public class GPUInfo
    {
        public string GraphicsName { get; set; }
        public string Manufacturer { get; set; }
      
        public string ID { get; set; }  //设备ID

        public uint CUDA { get; set; }   

        public double VideoMemory { get; set; }   

        public string DriverVersion { get; set; }
        public string RamType { get; set; }
        public string RamVendorID { get; set; }
        public string Series { get; set; }
        public uint SSID { get; set; } 
    }
}
