/*
 * Holds one LED device in two shapes: a managed record with strings and a channel array of any
 * length, and a marshalling buffer with fixed 128-byte name and ID arrays, an int DeviceType and
 * exactly 16 channel slots.
 */
using System.Runtime.InteropServices;

namespace evreNia.Contracts.LED
{
    public struct nordeTiaLEDDevice
    {
        public string Name;
        public string DeviceID;
        public nordeTiaLEDDeviceType DeviceType;
        public int DeviceIndex;
        public int DeviceFlag;
        public int BusIndex;
        public int ChannelCount;
        public nordeTiaLEDChannel[] Channel;
        public nordeTiaLEDCalcMode LEDCalcMode;
        public bool PMode;
        public bool Win11Support;
    }




    public struct nordeTiaLEDDevice_Buffer
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] DeviceID;
        /// <summary>
        /// This is a plain int, unlike DeviceType in nordeTiaLEDDevice, so it needs a cast to
        /// nordeTiaLEDDeviceType.
        /// </summary>
        public int DeviceType;
        public int DeviceIndex;
        public int DeviceFlag;
        public int BusIndex;
        public int ChannelCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public nordeTiaLEDChannel[] Channel;
        public nordeTiaLEDCalcMode LEDCalcMode;
        /// <summary>
        /// In the buffer, each bool marshals by default as a 4-byte Win32 BOOL rather than one
        /// byte.
        /// </summary>
        public bool PMode;
        public bool Win11Support;
    }

}
