/*
 * Checks for and installs the serial driver package a power supply needs, by running pnputil.
 * EnsureInstalledAsync first asks IsInstalledAsync, which searches the text of "pnputil
 * /enum-drivers" for the package keyword. Only when that search fails does it run "pnputil
 * /add-driver <inf> /install" with the INF from the application directory. It then waits
 * ReenumerateDelayMs and runs the same check again. Both process helpers run on the thread pool
 * through Task.Run, so the caller is not blocked while pnputil runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 电源配套驱动（CH340 USB-UART）的安装助手。
    /// 流程：先通过 <c>pnputil /enum-drivers</c> 检测本机是否已装好 CH341SER.INF；
    /// 缺失则调 <c>pnputil /add-driver &lt;inf path&gt; /install</c> 静默装入。
    /// </summary>
    public static class PowerSupplyDriverInstaller
    {
        /// <summary>
        /// 驱动装好后留给 Windows PnP 子系统重新枚举设备的宽限期（毫秒）。
        /// </summary>
        private const int ReenumerateDelayMs = 1800;

        /// <summary>
        /// 检查 CH340 的配套驱动是否已安装。
        /// </summary>
        public static async Task<bool> IsInstalledAsync(EnumPowerSupplyRequiredDriver driver)
        {
            var package = PowerSupplyRequiredDriverPackage.GetPackage(driver);
            // A driver with no package entry or no keyword counts as installed, so
            // EnsureInstalledAsync never tries to install it.
            if (package == null || string.IsNullOrEmpty(package.PnputilDetectKeyword))
            {
                return true;
            }
            var output = await RunPnputilAsync("/enum-drivers").ConfigureAwait(false);
            // A plain case-insensitive substring search over the whole listing; e.g. a lowercase
            // form of the keyword anywhere in the output counts as installed.
            return output != null && output.IndexOf(package.PnputilDetectKeyword, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// 确认驱动已装好；没装就尝试静默安装一次。装完后等一段时间让 PnP 子系统反映出来，
        /// 再返回布尔。
        /// </summary>
        public static async Task<bool> EnsureInstalledAsync(EnumPowerSupplyRequiredDriver driver)
        {
            // None means the device needs no driver, so no pnputil call is made at all.
            if (driver == EnumPowerSupplyRequiredDriver.None)
            {
                return true;
            }
            if (await IsInstalledAsync(driver).ConfigureAwait(false))
            {
                return true;
            }
            var package = PowerSupplyRequiredDriverPackage.GetPackage(driver);
            if (package == null)
            {
                return false;
            }
            // The INF path is resolved against the application base directory (base +
            // package.RelativeInfPath); a missing file ends the attempt with false.
            var infFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, package.RelativeInfPath);
            if (!File.Exists(infFile))
            {
                return false;
            }
            // pnputil runs with the INF's own folder as its working directory.
            var driverDir = Path.GetDirectoryName(infFile);
            var args = $"/add-driver \"{infFile}\" /install";
            var exitCode = await RunProcessAsync("pnputil", args, driverDir).ConfigureAwait(false);
            // -1 is what RunProcessAsync returns when the process could not be started or waited
            // on; every other exit code goes on to the delayed recheck.
            if (exitCode == -1)
            {
                return false;
            }
            // The install is checked again after the delay, so the exit code alone does not
            // decide success.
            await Task.Delay(ReenumerateDelayMs).ConfigureAwait(false);
            return await IsInstalledAsync(driver).ConfigureAwait(false);
        }

        /// <summary>
        /// There is no catch here, unlike RunProcessAsync, so a failure to start pnputil faults the
        /// returned task and surfaces from IsInstalledAsync and EnsureInstalledAsync.
        /// </summary>
        private static Task<string> RunPnputilAsync(string arguments)
        {
            return Task.Run(() =>
            {
                using (var proc = new Process())
                {
                    proc.StartInfo.FileName = "pnputil";
                    proc.StartInfo.Arguments = arguments;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.StandardOutputEncoding = Encoding.UTF8;
                    proc.Start();
                    // Reading standard output to the end before WaitForExit keeps pnputil from
                    // stalling on a full output pipe while this thread waits for it to exit.
                    var output = proc.StandardOutput.ReadToEnd();
                    proc.WaitForExit();
                    return output;
                }
            });
        }

        /// <summary>
        /// Output is not redirected and only the exit code is returned; any exception from Start or
        /// WaitForExit is mapped to -1.
        /// </summary>
        private static Task<int> RunProcessAsync(string fileName, string arguments, string workingDirectory)
        {
            return Task.Run(() =>
            {
                using (var proc = new Process())
                {
                    proc.StartInfo.FileName = fileName;
                    proc.StartInfo.Arguments = arguments;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    if (!string.IsNullOrEmpty(workingDirectory))
                    {
                        proc.StartInfo.WorkingDirectory = workingDirectory;
                    }
                    try
                    {
                        proc.Start();
                        proc.WaitForExit();
                        return proc.ExitCode;
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
            });
        }
    }
}
