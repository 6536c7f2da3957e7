using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Tests.Part013
{
    public class PerkeyhookTests
    {
        [Fact]
        public void Program_lights_pressed_keys_and_closes_on_service_message()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Path.GetTempPath(), "perkeyhook-" + Guid.NewGuid().ToString("N")));
            // A virtual display of its own: Xvfb picks a free one and writes its number once it takes
            // connections (xvfb-run's ready signal can race under load), and does not reset, so no
            // other client leaving makes it refuse the program's first connection.
            using (var x = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp -noreset") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    var psi = new ProcessStartInfo("mono", "perkeyhook.exe")
                    {
                        WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true
                    };
                    psi.EnvironmentVariables["DISPLAY"] = ":" + x.StandardOutput.ReadLine();
                    using (var p = Process.Start(psi))
                    {
                        try
                        {
                            // Key down, key up (ignored in ripple mode), extended key (prefix dropped, bit 7 set).
                            p.StandardInput.Write("0 1E\n1 1E\n0 E01D\n");
                            p.StandardInput.Flush();
                            var lines = Task.Run(() => new[] { p.StandardOutput.ReadLine(), p.StandardOutput.ReadLine() });
                            Assert.True(lines.Wait(60000));
                            Assert.Equal(new[] { "SetLEDStatus 7 30 255 0 0", "SetLEDStatus 7 157 255 0 0" }, lines.Result);

                            if (!EventLog.SourceExists("PowerBIOSServer_Out"))
                                EventLog.CreateEventSource("PowerBIOSServer_Out", "OutLog");
                            EventLog.WriteEntry("PowerBIOSServer_Out", "clevokeyboard^202^5");
                            EventLog.WriteEntry("PowerBIOSServer_Out", "clevokeyboard^20e");
                            Assert.True(p.WaitForExit(60000));
                        }
                        finally
                        {
                            if (!p.HasExited) p.Kill();
                        }
                    }
                }
                finally { x.Kill(); }
            }
        }
    }
}
