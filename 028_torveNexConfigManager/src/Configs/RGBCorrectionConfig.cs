/*
 * Holds per-device channel info for RGB correction; the list starts null.
 */
using torveNex.Contracts.LED;
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    public class RGBCorrectionConfig : IConfig
    {
        public List<DeviceChannelInfo> DeviceChannelInfos { get; set; }
    }
}
