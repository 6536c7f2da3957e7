/*
 * Reads the processor name and the total L3 cache size from WMI once each, caching both in Lazy
 * fields so later calls do not query again. IsAmdX3d and IsAmd are substring checks on the cached
 * name; CcdAffinityService and CpuTopologyDetector use them to decide X3D handling. The L3 size
 * combines two WMI classes and reports failure through the Try pattern instead of an exception.
 */
using System;
using System.Management;

namespace evreNia.AMDX3DCCD
{
    public static class CpuInfoService
    {
        /// <summary>
        /// Concurrent first calls share one LoadCpuName run. Because the loader never throws, the
        /// cached value is either a real name or the placeholder.
        /// </summary>
        private static readonly Lazy<string> CpuNameCache = new Lazy<string>(LoadCpuName);
        /// <summary>
        /// Caches null when neither WMI source yields a positive total.
        /// </summary>
        private static readonly Lazy<int?> TotalL3CacheSizeMbCache = new Lazy<int?>(LoadTotalL3CacheSizeMb);

        public static string GetCpuName()
        {
            return CpuNameCache.Value;
        }

        public static bool IsAmdX3d()
        {
            string name = GetCpuName();
            // The search is case-insensitive on substrings; the placeholder name contains neither
            // term, so a failed lookup yields false.
            bool isAmd = name.IndexOf("AMD", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isX3d = name.IndexOf("X3D", StringComparison.OrdinalIgnoreCase) >= 0;
            return isAmd && isX3d;
        }

        public static bool IsAmd()
        {
            return GetCpuName().IndexOf("AMD", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool TryGetTotalL3CacheSizeMB(out int totalMb)
        {
            int? cachedValue = TotalL3CacheSizeMbCache.Value;
            // A null or non-positive cached value is reported as failure, with totalMb set to 0.
            if (cachedValue.HasValue && cachedValue.Value > 0)
            {
                totalMb = cachedValue.Value;
                return true;
            }

            totalMb = 0;
            return false;
        }

        private static string LoadCpuName()
        {
            try
            {
                // Returns the first processor instance that has a non-empty name; any later
                // instances are not read.
                using (var processorClass = new ManagementClass("Win32_Processor"))
                using (var instances = processorClass.GetInstances())
                {
                    foreach (ManagementObject obj in instances)
                    {
                        string name = obj["Name"] as string;
                        if (!string.IsNullOrEmpty(name))
                        {
                            return name.Trim();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached when WMI throws or when no instance has a name.
            return "Unknown CPU";
        }

        private static int? LoadTotalL3CacheSizeMb()
        {
            // 双来源并取更大值：规避部分笔记本电脑 WMI 报告偏小的问题
            try
            {
                // Sums every Win32_Processor instance's L3CacheSize, given in KB, as whole MB; for
                // example, 98304 KB becomes 96.
                long processorTotal = 0;

                try
                {
                    using (var processorClass = new ManagementClass("Win32_Processor"))
                    using (var instances = processorClass.GetInstances())
                    {
                        foreach (ManagementObject obj in instances)
                        {
                            object val = obj["L3CacheSize"];
                            if (val != null)
                            {
                                long startKb = Convert.ToInt64(val);
                                if (startKb > 0)
                                {
                                    processorTotal += (startKb / 1024L);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                long cacheMemoryTotal = 0;
                try
                {
                    // The second source sums all level-3 Win32_CacheMemory entries, also in KB.
                    using (var searcher = new ManagementObjectSearcher("SELECT InstalledSize, MaxCacheSize, Level FROM Win32_CacheMemory WHERE Level = 3"))
                    using (var instances = searcher.Get())
                    {
                        foreach (ManagementObject obj in instances)
                        {
                            long size = 0;
                            try
                            {
                                object installedSize = obj["InstalledSize"];
                                if (installedSize != null)
                                {
                                    size = Convert.ToInt64(installedSize);
                                }
                            }
                            catch (Exception)
                            {
                            }

                            // MaxCacheSize is used only when InstalledSize is missing, unreadable
                            // or non-positive.
                            if (size <= 0)
                            {
                                try
                                {
                                    object maxCacheSize = obj["MaxCacheSize"];
                                    if (maxCacheSize != null)
                                    {
                                        size = Convert.ToInt64(maxCacheSize);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }

                            if (size > 0)
                            {
                                cacheMemoryTotal += (size / 1024L);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // The larger total wins, so a source that fails (leaving 0) or reports less does
                // not lower the result; for example, 32 and 96 give 96.
                int finalTotal = (int)Math.Max(processorTotal, cacheMemoryTotal);
                // Zero from both sources becomes null, so TryGetTotalL3CacheSizeMB reports
                // failure.
                return finalTotal <= 0 ? (int?)null : finalTotal;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
