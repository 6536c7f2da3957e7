/*
 * Describes a lighting device by ID and name with a list of per-channel color entries. The list
 * starts empty, and each entry defaults to index -1 with R, G and B at 1.
 */
using System;
using System.Collections.Generic;

namespace torveNex.Contracts.LED
{
    public class DeviceChannelInfo
    {
        public string Id { get; set; }
        public string DeviceName { get; set; }
        public List<RGBChannelInfo> ChannelInfos { get; set; } = new List<RGBChannelInfo>();
    }

    public class RGBChannelInfo
    {
        public int Index { get; set; } = -1;
        public float R { get; set; } = 1;
        public float G { get; set; } = 1;
        public float B { get; set; } = 1;
    }
}
