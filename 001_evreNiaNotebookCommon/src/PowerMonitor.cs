using System.Runtime.InteropServices;

namespace evreNia.Notebook.Common
{
    /// <summary>
    /// AC line and battery level from GetSystemPowerStatus.
    /// </summary>
    public static class PowerMonitor
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct SystemPowerStatus
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte SystemStatusFlag;
            public int BatteryLifeTime;
            public int BatteryFullLifeTime;
        }

        [DllImport("kernel32.dll")]
        private static extern bool GetSystemPowerStatus(out SystemPowerStatus status);

        public static bool IsACStatus()
        {
            try { return GetSystemPowerStatus(out var s) && s.ACLineStatus == 1; } catch { return true; }
        }

        /// <summary>
        /// 0-100, or 255 when unknown.
        /// </summary>
        public static int GetBatteryLevel()
        {
            try { return GetSystemPowerStatus(out var s) ? s.BatteryLifePercent : 255; } catch { return 255; }
        }
    }
}
