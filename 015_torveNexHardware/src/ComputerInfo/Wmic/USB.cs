using System.Linq;
using System.Management;

namespace torveNex.Hardware.ComputerInfo.Wmic
{
    /// <summary>
    /// USB devices present on the machine, looked up through WMI's plug-and-play entities.
    /// </summary>
    public static class USB
    {
        /// <summary>
        /// The plug-and-play ids of the present devices with this vendor and product id (an
        /// empty array when there is none).
        /// </summary>
        public static string[] WhoUsbDevice(ushort vid, ushort pid)
        {
            string id = $"VID_{vid:X4}&PID_{pid:X4}";
            using (var searcher = new ManagementObjectSearcher($"SELECT PNPDeviceID FROM Win32_PnPEntity WHERE PNPDeviceID LIKE '%{id}%'"))
            {
                return searcher.Get().Cast<ManagementBaseObject>().Select(o => o["PNPDeviceID"]?.ToString()).Where(v => v != null).ToArray();
            }
        }
    }
}
