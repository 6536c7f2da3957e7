/*
 * Declares P/Invoke entry points into the native LCD3 update library, loaded from a path relative
 * to the process, together with window-message numbers and a port limit. The flash, erase and
 * SD-write calls take a window handle, main_hwnd, and the WM_USER-based constants give the message
 * numbers.
 */
using System;

namespace torveNex.App.FWUpdate
{
    public class FWUpdateLCD3API
    {
        public const string DllPath = ".\\evreNia\\evreNia.LCD3Update.dll";
        //-------------------------------------------------------------------------
        // Declare Windows message
        public const int WM_User = 0x0400;
        /// <summary>
        /// The custom message IDs count up from WM_USER (0x0400), for example
        /// WM_USER_SEND_MESSAGE_PERCENT is 0x0404.
        /// </summary>
        public const int WM_UPDATE_WIDGET_TOOLTIP = (WM_User + 1);
        public const int WM_USER_ENABLE_BUTTON = (WM_User + 2);
        public const int WM_USER_SEND_MESSAGE = (WM_User + 3);
        public const int WM_USER_SEND_MESSAGE_PERCENT = (WM_User + 4);

        // Declare define num/para
        public const int COMPortCountMax = 100;

        [System.Runtime.InteropServices.DllImport(DllPath)]
        public static extern bool LoadDLL(string path);

        [System.Runtime.InteropServices.DllImport(DllPath)]
        public static extern bool UnloadDLL();

        [System.Runtime.InteropServices.DllImport(DllPath)]
        public static extern void ProgramFlashData(IntPtr main_hwnd, int nProgramAddress, string strFilePath, int nDelay);

        [System.Runtime.InteropServices.DllImport(DllPath)]
        public static extern void EraseFlashData(IntPtr main_hwnd, uint dwEraseAddress, uint dwEraseSize, int nDelay);

        /// <summary>
        /// Passes an array of COM port numbers, with nDeviceCount by reference so the native side
        /// can read and change it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DllPath)]
        public static extern void DoInitComPort(int[] arryCOM, ref int nDeviceCount);

        [System.Runtime.InteropServices.DllImport(DllPath)]
        public static extern void DoInsertComPort(int nCOM);

        [System.Runtime.InteropServices.DllImport(DllPath)]
        public static extern void DoDeleteComPort(int nCOM);

        [System.Runtime.InteropServices.DllImport(DllPath)]
        public static extern void DoRemovedDevice(int[] arryCOM, ref int nDeviceCount);

        [System.Runtime.InteropServices.DllImport(DllPath)]
        public static extern void WriteSDFile(IntPtr main_hwnd, string strSDFilePath);

        [System.Runtime.InteropServices.DllImport(DllPath)]
        public static extern void ProgramFlashDataBin(IntPtr main_hwnd, int nStartAddress, uint dwFlashBurnFileSize, byte[] pBuffer, int nDelay);
    }
}
