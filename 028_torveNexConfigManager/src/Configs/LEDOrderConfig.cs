/*
 * Stores, per device ID, whether it has several channels and, for each channel, which colour
 * letter each of its three positions carries. A fresh ChannelInfo has Index -1 and R, G, B set to
 * "R", "G", "B", the unchanged order.
 */
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    public class LEDOrderConfig : IConfig
    {
        #region Fields

        public List<DeviceOrderModel> DeviceOrders { get; set; } = new List<DeviceOrderModel>();
        #endregion
    }

    public class DeviceOrderModel
    {
        public string DeviceID { get; set; }

        public bool IsMultiChannel { get; set; }

        public List<ChannelInfo> DeviceChannel { get; set; } = new List<ChannelInfo> { };
    }

    public class ChannelInfo
    {
        public int Index { get; set; } = -1;
        /// <summary>
        /// A通道颜色，默认为红色
        /// </summary>
        public string R { get; set; } = "R";

        /// <summary>
        /// B通道颜色，默认为绿色
        /// </summary>
        public string G { get; set; } = "G";

        /// <summary>
        /// C通道颜色，默认为蓝色
        /// </summary>
        public string B { get; set; } = "B";
    }
}
