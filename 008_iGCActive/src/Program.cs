/*
 * Starts or brings forward a single program. It takes a named mutex, and if it is the first holder
 * it asks a running instance over the pipe to activate its main window. If that fails, it finds
 * the executable through the machine's uninstall registry entries and launches it with an
 * elevation request. If the mutex already exists, it exits at once without sending anything.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading;


namespace iGCActive
{
    internal class Program
    {
        public static string iGCName = "torveNex";
        public static string iGCLiteName = "iGC.Lite";
        private const string iGCLitePipeName = "{E589ECC1-C5EA-4CF9-8C62-C904FB503ECD}";
        private const string iGCPipeName = "{148BBAEE-9E39-48C1-A9F4-37E4E943FD85}";
        const string mutexName = "{43BCAE17-6ECE-4F23-9744-7FF1DBEA6A95}";
        const string liteMutexName = "{16779760-D7AF-4419-B70C-A50675A42D61}";
        private static Mutex mutex;
        static void Main(string[] args)
        {
            var name = iGCName;
            var mutexName = Program.mutexName;
            var PipeName = iGCPipeName;

            try
            {
                // Passing true for initial ownership and reading createdNew tells whether another
                // process already holds this name; only the process that created it goes on.
                mutex = new Mutex(true, mutexName, out bool createdNew);
                if (createdNew == false)
                {
                    Environment.Exit(0);
                }
                Pipe Pipe = new Pipe(PipeName);
                // With a one-second connect timeout, having no listening server makes Connect
                // throw, which lands in the catch below and starts the program instead.
                Pipe.SendData("ActiveMainWindow", 1000);

            }
            catch (Exception ex)
            {
                Console.WriteLine("发送激活指令失败：" + ex.Message);
                RuniGC(name);
            }
            Environment.Exit(0);
        }

        /// <summary>
        /// Returns the first matching install folder from the 32-bit registry view, and consults
        /// the 64-bit view only when that search yields null.
        /// </summary>
        public static string FindAppInstallPath64(string appName)
        {
            // 优先搜索 32 位视图（许多安装程序电注册表是 32位的）
            return SearchInView(appName, RegistryView.Registry32)
                   ?? SearchInView(appName, RegistryView.Registry64);
        }
        private static string SearchInView(string appName, RegistryView view)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(
                RegistryHive.LocalMachine, view))
            using (var uninstallKey = baseKey.OpenSubKey(
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
            {
                if (uninstallKey == null) return null;

                foreach (var sub in uninstallKey.GetSubKeyNames())
                {
                    using (var k = uninstallKey.OpenSubKey(sub))
                    {
                        var displayName = k?.GetValue("DisplayName") as string;
                        var installLocation = k?.GetValue("InstallLocation") as string;
                        // A case-insensitive substring match, so the first subkey whose
                        // DisplayName contains the name and whose InstallLocation holds the exe is used.
                        if (!string.IsNullOrEmpty(displayName)
                            && displayName.IndexOf(appName,
                                   StringComparison.OrdinalIgnoreCase) >= 0
                            && !string.IsNullOrEmpty(installLocation)
                            && File.Exists(Path.Combine(installLocation, $"{appName}.exe")))
                        {
                            return installLocation;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Any failure, including a declined elevation prompt or no install folder found, is
        /// swallowed, so the process still exits quietly afterwards.
        /// </summary>
        static void RuniGC(string name)
        {
            try
            {
                string installPath = FindAppInstallPath64(name);
                if (string.IsNullOrEmpty(installPath))
                    return;
                // For the name torveNex and a folder C:\App this gives C:\App\torveNex.exe, the
                // same file SearchInView already checked exists.
                string exePath = Path.Combine(installPath, $"{name}.exe");
                if (!string.IsNullOrEmpty(exePath) && File.Exists(exePath))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = exePath,
                        UseShellExecute = true,       // 使用系统的 Shell 启动
                        Verb = "runas"                // 请求管理员权限
                    });
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
