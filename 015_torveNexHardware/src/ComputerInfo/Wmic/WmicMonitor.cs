using torveNex.Contracts.Hardware.StaticData;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace torveNex.Hardware.ComputerInfo.Wmic
{
    /// <summary>
    /// Static inventory read through WMI, the fallback when the sensor library is not loaded.
    /// Every call queries WMI afresh.
    /// </summary>
    public class WmicMonitor
    {
        private static List<ManagementBaseObject> Query(string wql)
        {
            using (var searcher = new ManagementObjectSearcher(wql))
            {
                return searcher.Get().Cast<ManagementBaseObject>().ToList();
            }
        }

        private static string First(string wql, string property)
        {
            return Query(wql).Select(o => o[property]?.ToString()?.Trim()).FirstOrDefault(v => !string.IsNullOrEmpty(v));
        }

        public SystemInfo GetSystemLoadInfo()
        {
            return new SystemInfo
            {
                SystemName = First("SELECT Caption FROM Win32_OperatingSystem", "Caption"),
                SystemVersions = First("SELECT Version FROM Win32_OperatingSystem", "Version"),
                DisplayVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DisplayVersion", null)?.ToString()
            };
        }

        /// <summary>
        /// The monitor id is the second part of the PnP path, for example "AOC2790" from
        /// "DISPLAY\AOC2790\5&amp;1". Refresh rate and resolution come from the first video
        /// controller that reports a refresh rate.
        /// </summary>
        public List<DisplayDetails> GetDisplayDetails()
        {
            var video = Query("SELECT * FROM Win32_VideoController").FirstOrDefault(v => v["CurrentRefreshRate"] != null);
            return Query("SELECT * FROM Win32_DesktopMonitor")
                .Select(m => new DisplayDetails
                {
                    MonitorID = m["PNPDeviceID"]?.ToString().Split('\\').ElementAtOrDefault(1),
                    RefreshRate = video?["CurrentRefreshRate"]?.ToString(),
                    ResolutionX = Convert.ToInt32(m["ScreenWidth"] ?? video?["CurrentHorizontalResolution"]),
                    ResolutionY = Convert.ToInt32(m["ScreenHeight"] ?? video?["CurrentVerticalResolution"])
                })
                .Where(d => !string.IsNullOrEmpty(d.MonitorID))
                .ToList();
        }

        public string GetCpuName()
        {
            return First("SELECT Name FROM Win32_Processor", "Name");
        }

        public IEnumerable<string> GetIntel_Nvidia_AMDGPUs()
        {
            return Query("SELECT Name FROM Win32_VideoController")
                .Select(v => v["Name"]?.ToString())
                .Where(n => n != null && new[] { "INTEL", "NVIDIA", "AMD" }.Any(n.ToUpper().Contains))
                .ToList();
        }

        /// <summary>
        /// Chassis types 8 to 14 (portable, laptop, notebook, hand held, docking station, all in
        /// one, sub notebook) count as "Notebook", anything else as "Desktop".
        /// </summary>
        public MainboardInfo GetMainboardInfo()
        {
            var board = Query("SELECT * FROM Win32_BaseBoard").FirstOrDefault();
            var bios = Query("SELECT * FROM Win32_BIOS").FirstOrDefault();
            var chassis = Query("SELECT ChassisTypes FROM Win32_SystemEnclosure").Select(o => o["ChassisTypes"] as ushort[]).FirstOrDefault();
            var info = new MainboardInfo
            {
                MainboardName = board?["Product"]?.ToString(),
                Manufacturer = board?["Manufacturer"]?.ToString(),
                MainboardVersion = board?["Version"]?.ToString(),
                SMBIOSBIOSVersion = bios?["SMBIOSBIOSVersion"]?.ToString(),
                SMBIOSDate = bios?["ReleaseDate"]?.ToString(),
                PCName = First("SELECT Model FROM Win32_ComputerSystem", "Model"),
                PCCaseType = chassis != null && chassis.Any(t => t >= 8 && t <= 14) ? "Notebook" : "Desktop"
            };
            info.MainboardNameAndVersion = string.IsNullOrEmpty(info.MainboardVersion) ? info.MainboardName : info.MainboardName + " " + info.MainboardVersion;
            return info;
        }
    }
}
