/*
 * Holds a graphics driver version string and a driver URL string, with no logic.
 */
namespace torveNex.Contracts.Driver
{
    /// <summary>
    /// 显卡驱动数据
    /// </summary>
    public class NVIDIADriverInfo
    {
        public string DriverVersion { get; set; }
        public string DriverUrl { get; set; }


    }
}
