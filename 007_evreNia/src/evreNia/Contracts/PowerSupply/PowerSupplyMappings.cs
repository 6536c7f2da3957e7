/*
 * Maps USB VID/PID pairs to the driver package a power supply needs. ResolveRequiredDriver scans
 * the fixed Rules table for a case-insensitive VID match and then a matching PID.
 * GetRequiredDrivers applies it to a list of enumerated devices and collapses the results into a
 * distinct list with None left out.
 */
using System.Collections.Generic;
using System.Linq;

namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 单条 VID/PID → 配套驱动映射规则。
    /// </summary>
    public sealed class PowerSupplyDeviceDriverRule
    {
        public string Vid { get; private set; }
        public string[] Pids { get; private set; }
        public EnumPowerSupplyRequiredDriver RequiredDriver { get; private set; }

        public PowerSupplyDeviceDriverRule(
            string vid,
            EnumPowerSupplyRequiredDriver requiredDriver,
            params string[] pids)
        {
            // Null arguments become "" and an empty array, so the lookups below never dereference
            // null; a rule with an empty Vid can never match, because ResolveRequiredDriver
            // rejects empty input first.
            Vid = vid ?? string.Empty;
            Pids = pids ?? new string[0];
            RequiredDriver = requiredDriver;
        }
    }

    /// <summary>
    /// 电源 PC 端业务逻辑映射表（纯数据层）。
    /// <para>
    /// 只作为一个简单的 LUT 使用：通过 <c>PowerSupplyDeviceDriverRule</c>
    /// 暴露「多对一 PID → 同一个驱动」的关系。
    /// </para>
    /// </summary>
    public static class PowerSupplyMappings
    {
        public const string PSU_VID = "1A86"; // 电源 CH340 VID

        public const string PID_7522 = "7522";
        public const string PID_7523 = "7523";

        /// <summary>
        /// CH340 映射表：VID 只有一个，PID 有 7522 或 7523 两种。
        /// </summary>
        private static readonly PowerSupplyDeviceDriverRule[] Rules =
        {
            new PowerSupplyDeviceDriverRule(PSU_VID, EnumPowerSupplyRequiredDriver.CH340, PID_7522, PID_7523),
        };

        /// <summary>
        /// 把一批电源设备的 VID/PID 去重映射成业务层要消费的驱动列表。
        /// </summary>
        public static IReadOnlyList<EnumPowerSupplyRequiredDriver> GetRequiredDrivers(
            IEnumerable<PowerSupplyComPortInfo> devices)
        {
            var driverSet = new HashSet<EnumPowerSupplyRequiredDriver>();
            if (devices == null)
            {
                // A null sequence yields an empty list rather than null.
                return new List<EnumPowerSupplyRequiredDriver>();
            }

            foreach (var device in devices)
            {
                // Null devices, and the "N/A" IDs produced by GetAllComDevices, both resolve to
                // None and are skipped.
                var driver = ResolveRequiredDriver(device?.Vid, device?.Pid);
                if (driver != EnumPowerSupplyRequiredDriver.None)
                {
                    // The set removes duplicates: devices 1A86:7522 and 1A86:7523 map to the same
                    // driver and produce a single entry.
                    driverSet.Add(driver);
                }
            }

            return driverSet.ToList();
        }

        /// <summary>
        /// 给一个 VID/PID 对，遍历规则表返回它依赖的驱动类型。
        /// </summary>
        public static EnumPowerSupplyRequiredDriver ResolveRequiredDriver(string vid, string pid)
        {
            // Empty input returns None before any rule is scanned.
            if (string.IsNullOrEmpty(vid) || string.IsNullOrEmpty(pid))
            {
                return EnumPowerSupplyRequiredDriver.None;
            }

            foreach (var rule in Rules)
            {
                if (!string.Equals(rule.Vid, vid, System.StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                foreach (var knownPid in rule.Pids)
                {
                    if (string.Equals(knownPid, pid, System.StringComparison.OrdinalIgnoreCase))
                    {
                        // The first rule whose VID and PID both match wins; later rules are not
                        // consulted.
                        return rule.RequiredDriver;
                    }
                }
            }

            return EnumPowerSupplyRequiredDriver.None;
        }
    }
}
