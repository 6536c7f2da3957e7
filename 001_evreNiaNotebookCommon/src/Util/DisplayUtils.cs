/*
 * Wraps user32 display-mode functions for the display selected by a null device name. Reads the
 * current refresh rate, lists the refresh rates offered at the current resolution and colour
 * depth, and sets a new rate by first testing it with CDS_TEST and applying it only if the test
 * succeeds. Query failures fall back to 60 Hz rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// 显示器辅助
    /// </summary>
    public static class DisplayUtils
    {
        /// <summary>
        /// Mode index values for EnumDisplaySettings: -1 reads the active mode, -2 the one stored
        /// in the registry; non-negative indexes walk the mode list.
        /// </summary>
        public const int ENUM_CURRENT_SETTINGS = -1;
        public const int ENUM_REGISTRY_SETTINGS = -2;
        public const int DISP_CHANGE_SUCCESSFUL = 0;
        public const int CDS_TEST = 0x00000002;
        public const int CDS_UPDATEREGISTRY = 0x00000001;
        public const int CDS_GLOBAL = 0x00000008;
        public const int DM_DISPLAYFREQUENCY = 0x400000;

        /// <summary>
        /// Ansi sequential layout with fixed 32-character name fields follows the native
        /// structure's field order; dmSize must hold its marshalled size before each call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DEVMODE
        {
            private const int CCHDEVICENAME = 32;
            private const int CCHFORMNAME = 32;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public string dmDeviceName;

            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern int ChangeDisplaySettings(ref DEVMODE devMode, int flags);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern int ChangeDisplaySettings(IntPtr devMode, int flags);

        public static int GetCurrentRefreshRate()
        {
            DEVMODE vDevMode = new DEVMODE();
            // The API reads dmSize to learn the structure size; every call in this class sets it
            // first.
            vDevMode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            if (DisplayUtils.EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref vDevMode))
            {
                return vDevMode.dmDisplayFrequency;
            }
            return 60;
        }

        public static List<int> GetSupportedRefreshRates()
        {
            // A set, because the mode list repeats the same frequency for modes that differ only
            // in fields not compared here.
            HashSet<int> rates = new HashSet<int>();
            DEVMODE current = new DEVMODE();
            current.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));

            if (!EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref current))
                return new List<int> { 60 };

            DEVMODE vDevMode = new DEVMODE();
            vDevMode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            int i = 0;
            // Indexes count up from 0 until the API returns false, which ends the list.
            while (DisplayUtils.EnumDisplaySettings(null, i, ref vDevMode))
            {
                // 过滤掉非本分辨率、非本色深的模式
                if (vDevMode.dmPelsWidth == current.dmPelsWidth &&
                    vDevMode.dmPelsHeight == current.dmPelsHeight &&
                    vDevMode.dmBitsPerPel == current.dmBitsPerPel)
                {
                    // Frequencies of 0 or 1 mean the hardware default rather than a real rate, so
                    // they are skipped.
                    if (vDevMode.dmDisplayFrequency > 1)
                    {
                        rates.Add(vDevMode.dmDisplayFrequency);
                    }
                }
                i++;
            }
            // 降序排列
            var list = rates.OrderByDescending(x => x).ToList();
            // Example: at 1920x1080 and 32 bits, modes at 60, 144 and 60 Hz give [144, 60]; an
            // empty result becomes [60].
            if (list.Count == 0) list.Add(60);
            return list;
        }

        public static bool SetRefreshRate(int rate)
        {
            DEVMODE vDevMode = new DEVMODE();
            vDevMode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            if (!EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref vDevMode))
                return false;

            // Only the frequency flag is set, so the change keeps resolution and colour depth as
            // read from the current mode.
            vDevMode.dmFields = DM_DISPLAYFREQUENCY;
            vDevMode.dmDisplayFrequency = rate;

            // 测试设置有效性 (确保不会黑屏)
            if (DisplayUtils.ChangeDisplaySettings(ref vDevMode, CDS_TEST) == DISP_CHANGE_SUCCESSFUL)
            {
                // CDS_UPDATEREGISTRY applies the mode and stores it; any result other than success
                // gives false.
                return DisplayUtils.ChangeDisplaySettings(ref vDevMode, CDS_UPDATEREGISTRY) == DISP_CHANGE_SUCCESSFUL;
            }
            return false;
        }
    }
}
