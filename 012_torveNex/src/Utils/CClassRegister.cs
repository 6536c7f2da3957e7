using System;
using System.Runtime.InteropServices;

namespace torveNex.Utils
{
    public delegate long MessageCallbackProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// 注册 / 注销消息窗口的窗口类，窗口过程为给定的回调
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

        public CClassRegister(string className, MessageCallbackProc proc)
        {
            this.className = className;
            this.proc = proc;
        }

        public bool Register()
        {
            var wc = new WNDCLASSEX { cbSize = Marshal.SizeOf(typeof(WNDCLASSEX)), lpfnWndProc = proc, lpszClassName = className };
            return RegisterClassEx(ref wc) != 0;
        }

        public void Unregister() => UnregisterClass(className, IntPtr.Zero);
    }
}
