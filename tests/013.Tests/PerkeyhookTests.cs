using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xunit;

namespace Tests.Part013
{
    public class PerkeyhookTests
    {
        [DllImport("libc")] static extern int kill(int pid, int signal);

        [Fact]
        public void Program_lights_pressed_keys_and_closes_on_service_message()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Path.GetTempPath(), "perkeyhook-" + Guid.NewGuid().ToString("N")));
            // In a process group of its own (the started process is no group leader, so setsid runs
            // xvfb-run in place and its id names the group): a failed run ends Xvfb and mono with it.
            var psi = new ProcessStartInfo("setsid", "xvfb-run -a mono perkeyhook.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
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
                    if (!p.HasExited)
                    {
                        kill(-p.Id, 15);
                        if (!p.WaitForExit(5000)) kill(-p.Id, 9);
                    }
                }
            }
        }
    }
}
