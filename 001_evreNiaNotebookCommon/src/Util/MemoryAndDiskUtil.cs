using System;
using System.Diagnostics;
using System.IO;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// Installed memory (GB), drive fill and the disk busy time.
    /// </summary>
    public class MemoryAndDiskUtil
    {
        private PerformanceCounter _diskTime;

        public int TotalMemory => (int)WMIUtils.GetStaticInfo().DRAMTotal;

        public double StorageInUsePercentage(char drive)
        {
            var info = new DriveInfo(drive + ":\\");
            return (info.TotalSize - info.TotalFreeSpace) * 100d / info.TotalSize;
        }

        public int DiskActiveTime
        {
            get
            {
                _diskTime = _diskTime ?? new PerformanceCounter("PhysicalDisk", "% Disk Time", "_Total");
                return (int)Math.Min(100f, _diskTime.NextValue());
            }
        }
    }
}
