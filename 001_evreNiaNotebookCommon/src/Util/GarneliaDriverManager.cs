/*
 * Installs the control driver for a given SDK type and checks whether a device of a given name is
 * present. Installation builds a cmd command that changes into the SDK's driver folder under the
 * application base directory and runs that SDK's installer with -i; the check runs a WMI query on
 * Win32_PnPEntity. Execute runs any command through a hidden cmd.exe, captures standard output and
 * swallows start or read errors, returning what was read so far.
 */
using evreNia.Notebook.Contracts;
using System;
using System.Diagnostics;
using System.Management;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// 蓝天驱动管理类
    /// 用于安装和卸载蓝天控制驱动
    /// </summary>
    public class GarneliaDriverManager
    {
        /// <summary>
        /// 安装Clevo驱动
        /// </summary>
        /// <param name="sdkType">SDK类型</param>
        /// <exception cref="ArgumentException">没有对应类型的驱动安装包异常</exception>
        public void InstallGarnelia(EnumNotebookSDK sdkType)
        {
            if (sdkType == EnumNotebookSDK.Garnelia2024)
            {
                // cd /d also switches drive; && runs the installer only when the cd succeeded, so
                // a missing folder means the installer never starts.
                string dosCommand = @"cd /d """ + AppDomain.CurrentDomain.BaseDirectory
                    + @"evreNia\Notebook\NotebookSDK\" + sdkType.ToString() + @"\GarneliaDCHUDriver"""
                    + @" && InstallDCHUDriver.exe" + " -i";
                // The captured output is discarded; the call blocks until the installer's cmd
                // exits.
                Execute(dosCommand);
            }
            else if (sdkType == EnumNotebookSDK.ClevoenEC)
            {
                // Same folder layout under this SDK's own folder, but with a different installer
                // executable.
                string dosCommand = @"cd /d """ + AppDomain.CurrentDomain.BaseDirectory
                    + @"evreNia\Notebook\NotebookSDK\" + sdkType.ToString() + @"\GarneliaDCHUDriver"""
                    + @" && SetupInf.exe" + " -i";
                Execute(dosCommand);
            }
            else
            {
                throw new ArgumentException("No driver of " + sdkType.ToString());
            }
        }

        /// <summary>
        /// 卸载蓝天驱动
        /// </summary>
        private void UnInstallGarnelia()
        {
            // The uninstaller is the one InstallGarnelia runs from the Garnelia2024 driver folder.
            string dosCommand = @"cd /d """ + AppDomain.CurrentDomain.BaseDirectory
                + @"evreNia\Notebook\NotebookSDK\" + EnumNotebookSDK.Garnelia2024.ToString() + @"\GarneliaDCHUDriver"" && InstallDCHUDriver.exe" + " -u";
            Execute(dosCommand);
        }

        /// <summary>
        /// 检查是否安装Clevo驱动
        /// </summary>
        /// <param name="deviceName">驱动设备名称</param>
        /// <returns>true 已安装，false 没有安装</returns>
        public bool IsInstallGarnelia(string deviceName = "Acpi Bridge")
        {
            if (!string.IsNullOrEmpty(deviceName))
            {
                // Escapes for a WQL string literal; backslashes go first so the backslash added
                // before a quote is not doubled. Example: a'b\c becomes a\'b\\c.
                string escapedName = deviceName.Replace("\\", "\\\\").Replace("'", "\\'");
                string wmiQuery = "SELECT * FROM Win32_PnPEntity WHERE Name = '" + escapedName + "'";
                using (var searcher = new ManagementObjectSearcher(wmiQuery))
                {
                    var devices = searcher.Get();
                    // Presence of any matching entity counts as installed; the device's status is
                    // not checked.
                    if (devices.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 执行Dos命令
        /// </summary>
        /// <param name="dosCommand">dos命令</param>
        /// <param name="outtime">超时，单位毫秒</param>
        public string Execute(string dosCommand, int outtime = 0)
        {
            string output = "";
            // Null or empty commands return an empty string without starting a process.
            if (dosCommand != null && dosCommand != "")
            {
                Process pro = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "cmd.exe";
                // /c makes cmd exit after the command, so WaitForExit can return.
                startInfo.Arguments = "/c" + dosCommand;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardInput = false;
                // Standard error is not redirected, so it is not part of the returned text.
                startInfo.RedirectStandardOutput = true;
                startInfo.CreateNoWindow = true;
                pro.StartInfo = startInfo;

                try
                {
                    if (pro.Start())
                    {
                        if (outtime == 0)
                        {
                            // An outtime of 0 means wait with no limit. Output is read before the
                            // wait so the child never blocks on a full pipe buffer.
                            output = pro.StandardOutput.ReadToEnd();
                            pro.WaitForExit();
                        }
                        else
                        {
                            pro.WaitForExit(outtime);
                            // ReadToEnd blocks until the process closes stdout, so with a timeout it
                            // can still wait past outtime.
                            output = pro.StandardOutput.ReadToEnd();
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Close frees the Process handle; it does not stop a command still running
                    // after a timeout.
                    if (pro != null) pro.Close();
                }
            }
            return output;
        }
    }
}
