using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests.Part035
{
    // Runs the program against stubs/pnputil, a driver store in a folder, put first on PATH.
    public class InstallDCHUDriverTests
    {
        private static string Run(string dir, string arg)
        {
            var stub = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(stub, "stubs", "pnputil"))) stub = Path.GetDirectoryName(stub);
            var psi = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstallDCHUDriver.exe") + " " + arg)
            { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
            psi.EnvironmentVariables["PATH"] = Path.Combine(stub, "stubs", "pnputil") + ":" + Environment.GetEnvironmentVariable("PATH");
            psi.EnvironmentVariables["PNPUTIL_STORE"] = Path.Combine(dir, "store");
            using (var p = Process.Start(psi)) { var output = p.StandardOutput.ReadToEnd(); p.WaitForExit(); return output; }
        }

        private static string[] Drivers(string dir, int count)
        {
            // The program starts pnputil and does not wait for it.
            for (int i = 0; i < 100 && Directory.GetFiles(Path.Combine(dir, "store"), "oem*.inf").Length != count; i++) Thread.Sleep(50);
            return Directory.GetFiles(Path.Combine(dir, "store"), "oem*.inf").Select(File.ReadAllText).ToArray();
        }

        [Fact]
        public void InstallAddsBothBridgesAndUninstallRemovesThem()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "store"));
            File.WriteAllText(Path.Combine(dir, "AcpiBridge.inf"), "%Dev%=Install,ACPI\\CLV0001\n");
            File.WriteAllText(Path.Combine(dir, "AcpiBridge1.inf"), "%Dev%=Install,ACPI\\CLV0002\n");

            Run(dir, "-i");
            Assert.Equal(2, Drivers(dir, 2).Length);

            Run(dir, "-u");
            Assert.Empty(Drivers(dir, 0));
        }

        [Fact]
        public void NoArgumentPrintsUsage()
        {
            Assert.Contains("InstallDCHUDriver.exe -i", Run(Path.GetTempPath(), ""));
        }
    }
}
