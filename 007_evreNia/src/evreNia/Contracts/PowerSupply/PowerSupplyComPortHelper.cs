/*
 * Enumerates Windows PnP entities through WMI and turns each one into a PowerSupplyComPortInfo.
 * The COM port comes from the caption, and the VID and PID come from the PNP device ID.
 * GetAllComDevices lists every entity whose caption carries a "(COMx)" group.
 * GetPnPDevicesByVidPid narrows the query to one VID and an allowed PID set, and keeps devices
 * without a port with an empty PortName. GetComPortsByVidPid reuses that result and drops the
 * entries without a port. All three swallow WMI errors and errors on single devices, so a failure
 * shows up as a shorter or empty list rather than an exception.
 */
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;

namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 电源设备 PnP 列表中的统一条目（端口 + VID + PID）
    /// </summary>
    public class PowerSupplyComPortInfo
    {
        /// <summary>端口名称 (例如 "COM3"，可能为空字符串)</summary>
        public string PortName { get; set; }
        /// <summary>VID (例如 "1A86")；无法解析时为 "N/A"</summary>
        public string Vid { get; set; }
        /// <summary>PID (例如 "7522")；无法解析时为 "N/A"</summary>
        public string Pid { get; set; }
        /// <summary>原始 PNP 设备 ID</summary>
        public string DeviceId { get; set; }
    }

    /// <summary>
    /// 电源设备的 PnP 枚举助手
    /// </summary>
    public static class PowerSupplyComPortHelper
    {
        /// <summary>
        /// 列出当前系统所有"Win32_PnPEntity 中描述包含 (COMx) 的设备"。
        /// </summary>
        public static List<PowerSupplyComPortInfo> GetAllComDevices()
        {
            // The list is returned even if the query throws partway through, so callers get
            // whatever devices were read before the failure.
            var list = new List<PowerSupplyComPortInfo>();

            try
            {
                // The LIKE pattern only preselects captions that contain "(COM" and end with ")";
                // the regex below decides the real port name.
                const string querySql =
                    "SELECT DeviceID, Caption, PNPDeviceID FROM Win32_PnPEntity WHERE Caption LIKE '%(COM%)'";

                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(querySql))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        // An exception while reading one entity skips only that entity, and the
                        // enumeration continues with the next.
                        try
                        {
                            string caption = obj["Caption"]?.ToString() ?? "";
                            string pnpId = obj["PNPDeviceID"]?.ToString() ?? "";

                            string portName = "";
                            // Takes the first "(COM<digits>)" group, e.g. caption "USB Serial
                            // Device (COM3)" gives "COM3". A caption such as "(COM)" passes the
                            // WQL filter but fails here and is dropped below.
                            Match comMatch = Regex.Match(caption, @"\((COM\d+)\)");
                            if (comMatch.Success)
                            {
                                portName = comMatch.Groups[1].Value;
                            }

                            // Captures only the first VID_/PID_ occurrence followed by exactly
                            // four hex digits, keeping the letter case found in the device ID;
                            // when a part is missing it becomes "N/A" below.
                            Match vidMatch = Regex.Match(pnpId, @"VID_([0-9a-fA-F]{4})");
                            Match pidMatch = Regex.Match(pnpId, @"PID_([0-9a-fA-F]{4})");

                            // Entities whose port could not be parsed are skipped, so every entry
                            // this method returns has a non-empty PortName.
                            if (string.IsNullOrEmpty(portName))
                            {
                                continue;
                            }

                            list.Add(new PowerSupplyComPortInfo
                            {
                                PortName = portName,
                                Vid = vidMatch.Success ? vidMatch.Groups[1].Value : "N/A",
                                Pid = pidMatch.Success ? pidMatch.Groups[1].Value : "N/A",
                                DeviceId = pnpId
                            });
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }

            return list;
        }

        /// <summary>
        /// 查找匹配特定 VID 及 PID 列表且已映射到串口的设备。
        /// 背后走 <see cref="GetPnPDevicesByVidPid"/>。
        /// </summary>
        /// <param name="vid">VID 十六进制字符串 (例如 "1A86")</param>
        /// <param name="pids">PID 可变长度数组 (例如 "7523", "7522")</param>
        public static List<PowerSupplyComPortInfo> GetComPortsByVidPid(string vid, params string[] pids)
        {
            var result = new List<PowerSupplyComPortInfo>();
            // Inherits the input checks of GetPnPDevicesByVidPid (an invalid vid or empty pids
            // gives an empty list) and keeps its enumeration order.
            foreach (var info in GetPnPDevicesByVidPid(vid, pids))
            {
                if (!string.IsNullOrEmpty(info.PortName))
                {
                    result.Add(info);
                }
            }
            return result;
        }

        /// <summary>
        /// 不带端口过滤的版本：返回所有匹配 VID/PID 的条目，包含还没映射到 COMx 的设备（PortName 为空字符串）。
        /// </summary>
        public static List<PowerSupplyComPortInfo> GetPnPDevicesByVidPid(string vid, params string[] pids)
        {
            var result = new List<PowerSupplyComPortInfo>();
            // A missing VID, or a null or empty PID list, returns an empty list without running
            // any query.
            if (string.IsNullOrEmpty(vid) || pids == null || pids.Length == 0)
            {
                return result;
            }
            // Anything but exactly four hex digits is rejected here, so only such a value is ever
            // inserted into the WQL text built below.
            if (!Regex.IsMatch(vid, "^[0-9a-fA-F]{4}$"))
            {
                return result;
            }

            try
            {
                string vidUpper = vid.ToUpperInvariant();
                // In WQL LIKE, "_" matches any single character and "%" any run of characters, so
                // this preselect can return extra entities; the regex checks below decide what
                // actually matches.
                string querySql = $"SELECT DeviceID, Caption, PNPDeviceID FROM Win32_PnPEntity WHERE PNPDeviceID LIKE '%VID_{vidUpper}%'";

                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(querySql))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        try
                        {
                            string caption = obj["Caption"]?.ToString() ?? "";
                            string pnpId = obj["PNPDeviceID"]?.ToString() ?? "";

                            Match vidMatch = Regex.Match(pnpId, @"VID_([0-9a-fA-F]{4})");
                            Match pidMatch = Regex.Match(pnpId, @"PID_([0-9a-fA-F]{4})");

                            // Entities lacking either ID part are skipped here, unlike
                            // GetAllComDevices, which keeps them with "N/A".
                            if (!vidMatch.Success || !pidMatch.Success)
                            {
                                continue;
                            }
                            // Compared case-insensitively against the caller's vid, so "1a86"
                            // matches an ID containing "VID_1A86".
                            if (!string.Equals(vidMatch.Groups[1].Value, vid, System.StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }

                            // Linear scan of pids with case-insensitive comparison; e.g. pids
                            // {"7522", "7523"} accepts an ID containing "PID_7523". Null entries
                            // in pids never match.
                            bool pidAllowed = false;
                            foreach (var validPid in pids)
                            {
                                if (string.Equals(pidMatch.Groups[1].Value, validPid, System.StringComparison.OrdinalIgnoreCase))
                                {
                                    pidAllowed = true;
                                    break;
                                }
                            }
                            if (!pidAllowed)
                            {
                                continue;
                            }

                            // PortName stays "" when the caption has no "(COMx)" group, and such
                            // entries are still returned.
                            string portName = "";
                            Match comMatch = Regex.Match(caption, @"\((COM\d+)\)");
                            if (comMatch.Success)
                            {
                                portName = comMatch.Groups[1].Value;
                            }

                            // Vid and Pid are the text captured from the device ID, not the
                            // caller's arguments, so their case follows the ID.
                            result.Add(new PowerSupplyComPortInfo
                            {
                                PortName = portName,
                                Vid = vidMatch.Groups[1].Value,
                                Pid = pidMatch.Groups[1].Value,
                                DeviceId = pnpId
                            });
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }
    }
}
