// Stand-in for Hotkey.WPF's ScanerHook: a low-level Windows keyboard hook that reports each new key press as a string —
// held modifiers first (Control, Shift, Alt), then the key, then other keys still held, joined by " + ",
// e.g. "F10", "Control + F10", "Control + F24 + LWin"; key names are WinForms Keys names ("Capital", "MediaPlayPause").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Hotkey.WPF
{
    public class ScanerHook
    {
        public delegate void _RetKey(string key);

        /// <summary>Raised on the thread that called Start (it must pump messages, e.g. the UI thread).</summary>
        public event _RetKey RteKey;

        private static readonly Dictionary<Keys, string> Modifiers = new Dictionary<Keys, string>
        {
            { Keys.LControlKey, "Control" }, { Keys.RControlKey, "Control" },
            { Keys.LShiftKey, "Shift" }, { Keys.RShiftKey, "Shift" },
            { Keys.LMenu, "Alt" }, { Keys.RMenu, "Alt" },
        };

        private readonly HookProc proc;
        private readonly List<Keys> held = new List<Keys>();
        private IntPtr hook;

        public ScanerHook()
        {
            proc = Callback;
        }

        public void Start()
        {
            if (hook == IntPtr.Zero)
                hook = SetWindowsHookEx(13 /* WH_KEYBOARD_LL */, proc, GetModuleHandle(null), 0);
        }

        public void Stop()
        {
            if (hook != IntPtr.Zero && UnhookWindowsHookEx(hook))
                hook = IntPtr.Zero;
            held.Clear();
        }

        private IntPtr Callback(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0)
            {
                var key = (Keys)Marshal.ReadInt32(lParam);
                int message = wParam.ToInt32();
                if (message == 0x100 || message == 0x104) // WM_KEYDOWN, WM_SYSKEYDOWN; auto-repeat of a held key is not reported again
                {
                    held.RemoveAll(k => (GetAsyncKeyState((int)k) & 0x8000) == 0); // released while the hook saw no key-up (e.g. a locked screen)
                    if (!held.Contains(key))
                    {
                        var others = held.ToList();
                        held.Add(key);
                        if (!Modifiers.ContainsKey(key))
                            RteKey?.Invoke(string.Join(" + ", Modifiers.Where(m => others.Contains(m.Key)).Select(m => m.Value).Distinct()
                                .Concat(new[] { key.ToString() })
                                .Concat(others.Where(k => !Modifiers.ContainsKey(k)).Select(k => k.ToString()))));
                    }
                }
                else
                {
                    held.Remove(key);
                }
            }
            return CallNextHookEx(hook, code, wParam, lParam);
        }

        private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);
    }
}
