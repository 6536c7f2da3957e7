/*
 * USB HID device record: a fixed 128-byte name followed by index, VID and PID ints.
 */
using System.Runtime.InteropServices;

namespace torveNex.Contracts.LED
{
    public struct USBHIDDeviceBuffer
    {

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Device_Name;

        public int index;
        public int VID;
        public int PID;
    }
}
