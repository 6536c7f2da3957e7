using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace GalvaLia
{
    /// <summary>
    /// Counts the wireless network adapters; 0 means airplane mode has nothing to switch.
    /// </summary>
    public class WirelessProbe
    {
        public int GetWirelessDevice()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Count(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
        }
    }

    /// <summary>
    /// Checks that the airplane-mode HID library Features calls sits beside this assembly: 1 if so, 0 if not.
    /// </summary>
    public class AirplaneModeProbe
    {
        public int SetDevCheckResult()
        {
            string folder = Path.GetDirectoryName(typeof(AirplaneModeProbe).Assembly.Location);
            return File.Exists(Path.Combine(folder, "GarneliaAirplanemodehid.dll")) ? 1 : 0;
        }
    }
}
