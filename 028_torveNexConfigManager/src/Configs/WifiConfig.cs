/*
 * Stores a list of remembered Wi-Fi networks, each with SSID, signal strength, MAC address and
 * password; the list starts empty.
 */
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    public class WifiConfig : IConfig
    {
        public List<WIFIInfo> WIFIInfos { get; set; } = new List<WIFIInfo>();
    }

    public class WIFIInfo
    {
        /// <summary>
        /// 热点名称
        /// </summary>
        public string Ssid { get; set; }
        /// <summary>
        /// 强度
        /// </summary>
        public int Rssi { get; set; }
        /// <summary>
        /// Mac地址
        /// </summary>
        public string Mac { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }
    }
}
