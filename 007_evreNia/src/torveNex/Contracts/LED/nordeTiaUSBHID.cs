/*
 * Declares the cdecl entry points of the native USB HID library: setup, device enumeration,
 * sending byte buffers to a device by index or by VID and PID, and registering a receive callback.
 */
using System.Linq.Expressions;
using System.Runtime.InteropServices;

namespace torveNex.Contracts.LED
{
    /// <summary>
    /// nordeTiaUSBHID DLL
    /// </summary>
    public class nordeTiaUSBHID
    {
        public const string nordeTiaUSBHIDAPIPath = "./nordeTiaAudioAPI/nordeTiaUSBHID.dll";
        /// <summary>
        /// For each callback the marshaler copies 5 bytes into the managed array. The caller must
        /// keep the delegate referenced for as long as native code may call it, because the
        /// function pointer alone does not keep it from garbage collection.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int Receive108BCallBackFunc(int count,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 5)]byte[] Receive);

        [DllImport(nordeTiaUSBHIDAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaUSBHID_ReceiveMSG_108B(Receive108BCallBackFunc func);

        [DllImport(nordeTiaUSBHIDAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaUSBHID_Init();

        [DllImport(nordeTiaUSBHIDAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaUSBHID_UnInit();

        [DllImport(nordeTiaUSBHIDAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int nordeTiaUSBHID_GetDeviceCount();

        [DllImport(nordeTiaUSBHIDAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaUSBHID_GetDeviceInfo(int num, ref USBHIDDeviceBuffer buffer);

        /// <summary>
        /// The buffer goes as a pointer, with its length passed separately. USBHIDDevice.SendMSG
        /// uses this call for PID 0x201 and the 108B call for PID 0x200.
        /// </summary>
        [DllImport(nordeTiaUSBHIDAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int nordeTiaUSBHID_SendMSG_6533X(byte[] inbuffer, int inbufferLength, int index);
        [DllImport(nordeTiaUSBHIDAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int nordeTiaUSBHID_SendMSG_108B(byte[] inbuffer, int inbufferLength, int index);

        [DllImport(nordeTiaUSBHIDAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int nordeTiaUSBHID_SendMSG_6533X_VID_PID(byte[] inbuffer, int inbufferLength, int VID, int PID);

        [DllImport(nordeTiaUSBHIDAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int nordeTiaUSBHID_SendMSG_108B_VID_PID(byte[] inbuffer, int inbufferLength, int VID, int PID);
    }
}
