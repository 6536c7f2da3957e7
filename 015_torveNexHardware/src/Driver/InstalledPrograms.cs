/*
 * Lists installed programs by reading the uninstall entries under HKEY_LOCAL_MACHINE, first in the
 * 32-bit and then in the 64-bit registry view. An entry is kept when IsProgramVisible accepts it,
 * or when its key has one particular fixed name, which is kept even though it failed that check.
 * Each result holds only a name and a version.
 */
using torveNex.Contracts.Driver;
using Microsoft.Win32;
using System.Collections.Generic;

namespace torveNex.Hardware.Driver
{
    public static class InstalledPrograms
    {
        #region 本地变量
        /// <summary>
        /// 注册表Key
        /// </summary>
        private const string registry_key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        #endregion

        /// <summary>
        /// 获取当前安装了的程序
        /// </summary>
        /// <returns>返回安装了程序列表</returns>
        public static List<DriverSoftwareInfo> GetInstalledPrograms()
        {
            List<DriverSoftwareInfo> list = new List<DriverSoftwareInfo>();
            // The two lists are joined without removing entries that appear in both views.
            list.AddRange(GetInstalledProgramsFromRegistry(RegistryView.Registry32));
            list.AddRange(GetInstalledProgramsFromRegistry(RegistryView.Registry64));
            return list;
        }

        private static IEnumerable<DriverSoftwareInfo> GetInstalledProgramsFromRegistry(RegistryView registryView)
        {
            List<DriverSoftwareInfo> list = new List<DriverSoftwareInfo>();
            using (RegistryKey registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView).OpenSubKey(registry_key))
            {
                string[] subKeyNames = registryKey.GetSubKeyNames();
                foreach (string keyName in subKeyNames)
                {
                    using (RegistryKey subKey = registryKey.OpenSubKey(keyName))
                    {
                        // Each subkey is opened and disposed in turn; only the visibility check or
                        // the fixed key name decides whether it is listed.
                        if (IsProgramVisible(subKey))
                        {
                            DriverSoftwareInfo item = new DriverSoftwareInfo
                            {
                                DriverName = (string)subKey.GetValue("DisplayName"),
                                DriverVersion = (string)subKey.GetValue("DisplayVersion")
                            };
                            list.Add(item);
                        }
                        else if (keyName == "{B2FE1952-0186-46C3-BAEC-A80AA35AC5B8}_Display.Driver")
                        {
                            // For this one key the key name itself becomes DriverName, and only
                            // DisplayVersion is read from the entry.
                            DriverSoftwareInfo displayDriver = new DriverSoftwareInfo
                            {
                                DriverName = "{B2FE1952-0186-46C3-BAEC-A80AA35AC5B8}_Display.Driver",
                                DriverVersion = (string)subKey.GetValue("DisplayVersion")
                            };
                            list.Add(displayDriver);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// An entry counts as visible only when it has a non-empty DisplayName, no ReleaseType, no
        /// ParentDisplayName and no SystemComponent value at all. Any SystemComponent value, even
        /// 0, hides it.
        /// </summary>
        private static bool IsProgramVisible(RegistryKey subkey)
        {
            string displayName = (string)subkey.GetValue("DisplayName");
            string releaseType = (string)subkey.GetValue("ReleaseType");
            string uninstallString = (string)subkey.GetValue("UninstallString");
            object systemComponent = subkey.GetValue("SystemComponent");
            string parentDisplayName = (string)subkey.GetValue("ParentDisplayName");
            if (!string.IsNullOrEmpty(displayName) && string.IsNullOrEmpty(releaseType) && string.IsNullOrEmpty(parentDisplayName))
            {
                return systemComponent == null;
            }
            return false;
        }
    }
}
