using System;
using System.Runtime.InteropServices;

namespace torveNex.Utils
{
    /// <summary>
    /// Win32 调用
    /// </summary>
    public static class Win32Api
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("oleacc.dll")]
        public static extern IntPtr GetProcessHandleFromHwnd(IntPtr hwnd);

        [DllImport("kernel32.dll")]
        public static extern int GetProcessId(IntPtr handle);
    }
}
