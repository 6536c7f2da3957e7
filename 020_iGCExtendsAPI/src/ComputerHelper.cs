using Microsoft.Win32;
using System;

namespace iGCExtendsAPI
{
    public static class ComputerHelper
    {
        /// <summary>
        /// 机器码（MachineGuid），读不到时为 null
        /// </summary>
        public static string GetMachineCode()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                return key?.GetValue("MachineGuid")?.ToString();
            }
        }

        /// <summary>
        /// 卸载信息里 DisplayName 含 appName 的程序的 InstallLocation（先 32 位视图）
        /// </summary>
        public static string GetAppInstallPath(string appName)
        {
            foreach (var view in new[] { RegistryView.Registry32, RegistryView.Registry64 })
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var uninstallKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    if (uninstallKey == null) continue;
                    foreach (var sub in uninstallKey.GetSubKeyNames())
                    {
                        using (var k = uninstallKey.OpenSubKey(sub))
                        {
                            var displayName = k?.GetValue("DisplayName") as string;
                            if (!string.IsNullOrEmpty(displayName) && displayName.IndexOf(appName, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                return k.GetValue("InstallLocation") as string;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
