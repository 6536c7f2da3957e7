/*
 * Reads and toggles Caps Lock, Num Lock and Scroll Lock through user32: a key's state is the low
 * bit of GetKeyState, and a toggle is a synthesized press followed by a release.
 */
using System.Diagnostics.Eventing.Reader;
using System.Runtime.InteropServices;

namespace evreNia.Notebook.Common.Util
{
    public static class KeyboardStateHelper
    {
        // 虚拟键码常量
        public const int VK_CAPITAL = 0x14;  // Caps Lock
        public const int VK_NUMLOCK = 0x90;  // Num Lock
        public const int VK_SCROLL = 0x91;   // Scroll Lock

        // keybd_event 的标志
        private const uint KEYEVENTF_KEYUP = 0x0002;

        // API声明
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern short GetKeyState(int keyCode);

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);

        // 公共常量字节值
        public const byte VK_CAPITAL_BYTE = (byte)VK_CAPITAL;
        public const byte VK_NUMLOCK_BYTE = (byte)VK_NUMLOCK;
        public const byte VK_SCROLL_BYTE = (byte)VK_SCROLL;

        // 常用方法
        public static bool IsCapsLockOn() => (GetKeyState(VK_CAPITAL) & 1) != 0;
        /// <summary>
        /// Bit 0 of GetKeyState is the toggled (on) state; the sign bit, ignored here, tells
        /// whether the key is held down.
        /// </summary>
        public static bool IsNumLockOn() => (GetKeyState(VK_NUMLOCK) & 1) != 0;
        public static bool IsScrollLockOn() => (GetKeyState(VK_SCROLL) & 1) != 0;

        // 切换按键状态
        public static void ToggleKey(byte vkCode)
        {
            keybd_event(vkCode, 0, 0, 0);           // 按下
            // Without the key-up the key would stay logically down; one press-release pair flips
            // the lock once.
            keybd_event(vkCode, 0, KEYEVENTF_KEYUP, 0);  // 抬起
        }
    }
}
