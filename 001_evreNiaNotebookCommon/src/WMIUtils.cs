using evreNia.Notebook.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace evreNia.Notebook.Common
{
    /// <summary>
    /// WMI look-ups: static hardware identity, memory load and the panel brightness (root\WMI).
    /// </summary>
    public static class WMIUtils
    {
        private static List<string> Query(string wql, string property, string scope = @"root\CIMV2")
        {
            using (var searcher = new ManagementObjectSearcher(scope, wql))
            {
                return searcher.Get().Cast<ManagementBaseObject>().Select(o => o[property]?.ToString()).Where(v => v != null).ToList();
            }
        }

        /// <summary>
        /// A PCName set in the common config takes the place of the WMI model name.
        /// </summary>
        public static HardwareStaticInfo GetStaticInfo()
        {
            var info = new HardwareStaticInfo();
            try
            {
                info.CPUName = Query("SELECT Name FROM Win32_Processor", "Name").FirstOrDefault()?.Trim();
                var gpus = GetIntel_Nvidia_AMDGPUs();
                info.IGPUNames = gpus.iNvGpuName == null ? new string[0] : new[] { gpus.iNvGpuName };
                info.DGPUNames = gpus.iNvOrAmdGpuName == null ? new string[0] : new[] { gpus.iNvOrAmdGpuName };
                info.GPUName = gpus.iNvOrAmdGpuName ?? gpus.iNvGpuName;
                info.DRAMTotal = (uint)Math.Round(ulong.Parse(Query("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem", "TotalPhysicalMemory").First()) / 1073741824d);
                info.PCName = Query("SELECT Model FROM Win32_ComputerSystem", "Model").FirstOrDefault()?.Trim();
            }
            catch (Exception)
            {
            }
            string pcName = Const.CommonConfig.Value.Get(c => c.PCName, (c, v) => c.PCName = v, string.Empty);
            if (!string.IsNullOrEmpty(pcName)) info.PCName = pcName;
            return info;
        }

        /// <summary>
        /// The Intel (integrated) and the NVIDIA or AMD (discrete) adapter names; null where there is none.
        /// </summary>
        public static (string iNvGpuName, string iNvOrAmdGpuName) GetIntel_Nvidia_AMDGPUs()
        {
            var names = Query("SELECT Name FROM Win32_VideoController", "Name");
            return (names.FirstOrDefault(n => n.IndexOf("Intel", StringComparison.OrdinalIgnoreCase) >= 0),
                    names.FirstOrDefault(n => n.IndexOf("NVIDIA", StringComparison.OrdinalIgnoreCase) >= 0 || n.IndexOf("AMD", StringComparison.OrdinalIgnoreCase) >= 0 || n.IndexOf("Radeon", StringComparison.OrdinalIgnoreCase) >= 0));
        }

        public static double GetSystemMemoryUsagePercent(out string error)
        {
            error = null;
            try
            {
                double total = double.Parse(Query("SELECT TotalVisibleMemorySize FROM Win32_OperatingSystem", "TotalVisibleMemorySize").First());
                double free = double.Parse(Query("SELECT FreePhysicalMemory FROM Win32_OperatingSystem", "FreePhysicalMemory").First());
                return (total - free) * 100d / total;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Current panel brightness, or -1 when it can't be read.
        /// </summary>
        public static int GetMonitorBri(out string error)
        {
            error = null;
            try
            {
                return int.Parse(Query("SELECT CurrentBrightness FROM WmiMonitorBrightness", "CurrentBrightness", @"root\WMI").First());
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return -1;
            }
        }

        public static bool SetMonitorBri(uint brightness, out string error)
        {
            error = null;
            try
            {
                using (var searcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM WmiMonitorBrightnessMethods"))
                {
                    foreach (ManagementObject o in searcher.Get())
                    {
                        o.InvokeMethod("WmiSetBrightness", new object[] { (uint)1, (byte)Math.Min(brightness, 100u) });
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }
    }
}
