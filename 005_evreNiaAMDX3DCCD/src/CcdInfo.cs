/*
 * Holds one CCD's logical processors, their affinity mask and CPU set ids, and its L3 size in
 * bytes, plus display text derived from these.
 */
using System;
using System.Collections.Generic;

namespace evreNia.AMDX3DCCD
{
    public class CcdInfo
    {
        public int Index { get; set; }
        public long AffinityMask { get; set; }
        public List<int> LogicalCoreIndices { get; set; } = new List<int>();
        public uint[] CpuSetIds { get; set; }
        public long L3CacheSize { get; set; }
        public bool Has3DVCache { get; set; }

        /// <summary>
        /// Integer division truncates: 33,554,432 bytes gives 32, and anything under 1 MiB gives 0.
        /// </summary>
        public int L3CacheMB => (int)(L3CacheSize / (1024 * 1024));

        public string DisplayName => Has3DVCache 
            ? $"CCD{Index}: {L3CacheMB}MB L3 (X3D)" 
            : $"CCD{Index}: {L3CacheMB}MB L3";

        public string CoreRangeText
        {
            get
            {
                if (LogicalCoreIndices == null || LogicalCoreIndices.Count == 0)
                    return "";
                
                // Only the first and last entries are read; [0,1,2,3] yields "0-3" and [5] yields
                // "5".
                int start = LogicalCoreIndices[0];
                int end = LogicalCoreIndices[LogicalCoreIndices.Count - 1];
                
                return start == end ? $"{start}" : $"{start}-{end}";
            }
        }
    }
}
