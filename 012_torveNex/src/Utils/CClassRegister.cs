using System;
using System.Runtime.InteropServices;

namespace torveNex.Utils
{
    public delegate long MessageCallbackProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// 注册 / 注销消息窗口的窗口类，窗口过程为给定的回调。
    /// The caller creates its window with the process handle, not a module handle, so the class is
    /// registered for this module as an application-global class, which CreateWindowEx finds
    /// whatever instance handle it is given.
    /// </summary>
    public class CClassRegister
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASSEX
        {
            public int cbSize, style;
            public MessageCallbackProc lpfnWndProc;
            public int cbClsExtra, cbWndExtra;
            public IntPtr hInstance, hIcon, hCursor, hbrBackground;
            public string lpszMenuName, lpszClassName;
            public IntPtr hIconSm;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern ushort RegisterClassEx(ref WNDCLASSEX wc);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool UnregisterClass(string className, IntPtr instance);

        private readonly string className;
        private readonly MessageCallbackProc proc;
        private readonly IntPtr instance = Marshal.GetHINSTANCE(typeof(CClassRegister).Module);
        private const int CS_GLOBALCLASS = 0x4000;

        public CClassRegister(string className, MessageCallbackProc proc)
        {
            this.className = className;
            this.proc = proc;
        }

        public bool Register()
        {
            var wc = new WNDCLASSEX { cbSize = Marshal.SizeOf(typeof(WNDCLASSEX)), style = CS_GLOBALCLASS, lpfnWndProc = proc, hInstance = instance, lpszClassName = className };
            return RegisterClassEx(ref wc) != 0;
        }

        public void Unregister() => UnregisterClass(className, instance);
    }
}
