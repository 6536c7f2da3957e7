/*
 * Reads and toggles the precision touchpad's enabled state for the current user. GetTouchPadStatus
 * reads the Enabled value under the PrecisionTouchPad status key in HKCU, and SetTouchPadStatus
 * compares it with the requested state and, only when they differ, sends a synthetic Win+Ctrl+F24
 * key chord through keybd_event.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

namespace evreNia.Notebook.Common.Util
{
    public static class TouchpadHelper
    {



        private const byte VK_LWIN = 0x5B;
        private const byte VK_CONTROL = 0x11;
        private const byte VK_F24 = 0x87;
        private const uint KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);



        public static bool GetTouchPadStatus()
        {
            try
            {
                // 打开触摸板状态注册表键
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\PrecisionTouchPad\Status"))
                {
                    if (key == null)
                    {
                        return true; // 默认开启
                    }

                    // Enabled值：1=开启，0=关闭
                    var value = key.GetValue("Enabled");
                    if (value == null)
                    {
                        return true; // 默认开启
                    }

                    return Convert.ToInt32(value) == 1;
                }
            }
            catch (Exception)
            {
                // Any registry failure is treated like a missing key or value: the touchpad is
                // reported as on.
                return true;
            }
        }

        /// <summary>
        /// 设置触摸板状态
        /// </summary>
        /// <param name="isOn">true=开启触摸板，false=关闭</param>
        public static void SetTouchPadStatus(bool isOn)
        {
            var currentStatus = GetTouchPadStatus();
            // The chord toggles the state rather than setting it, so it is sent only on a
            // mismatch; sending it when the states already match would switch the touchpad away
            // from the requested state.
            if (isOn != currentStatus)
            {
                // 状态不一致时发送快捷键切换
                Send_Win_Ctrl_F24();
            }
        }

        private static void Send_Win_Ctrl_F24()
        {
            // Modifiers go down before F24 and are released in reverse order, so F24 arrives while
            // both Win and Ctrl are held.
            keybd_event(VK_LWIN, 0, 0, 0);        // 按下Win
            keybd_event(VK_CONTROL, 0, 0, 0);     // 按下Control
            keybd_event(VK_F24, 0, 0, 0);         // 按下F24
            keybd_event(VK_F24, 0, KEYEVENTF_KEYUP, 0);     // 释放F24
            keybd_event(VK_CONTROL, 0, KEYEVENTF_KEYUP, 0); // 释放Control
            keybd_event(VK_LWIN, 0, KEYEVENTF_KEYUP, 0);    // 释放Win
        }
    }
}
