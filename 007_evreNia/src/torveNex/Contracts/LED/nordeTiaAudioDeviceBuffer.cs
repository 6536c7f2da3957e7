/*
 * Internal marshalling layouts for an audio device record, with three 128-byte text arrays, and
 * for an EQ setting held as exactly ten ints.
 */
using System.Runtime.InteropServices;

namespace torveNex.Contracts.LED
{
    internal struct nordeTiaAudioDeviceBuffer
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Device_Name;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Driver_Ver;


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Firmware_Ver;


        /// <summary>
        /// Both enums are int-backed, so Device_Type and Chip_Type each marshal as 4 bytes.
        /// </summary>
        public DeviceType Device_Type;


        public ChipType Chip_Type;

        public int Device_Index;
    }

    internal struct nordeTiaAudioEQ_SliderBuffer
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public int[] Buffer;
    }
}
