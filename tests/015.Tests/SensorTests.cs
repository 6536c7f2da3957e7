using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using torveNex.Contracts.Hardware;
using torveNex.Hardware;
using Xunit;

namespace Tests.Part015
{
    /// <summary>
    /// The desktop monitor over the sensor-library stand-in, which serves report.xml and
    /// sensors.json from HWINFO_STANDIN_DIR.
    /// </summary>
    public class SensorTests
    {
        static string P(string entry, string desc) => $"<Property><Entry>{entry}</Entry><Description>{desc}</Description></Property>";
        static string Node(string name, string body) => $"<SubNode><NodeName>{name}</NodeName>{body}</SubNode>";

        static readonly string Report = "<HWINFO><COMPUTER>" + P("Operating System", "Windows 11") + "<SubNodes>"
            + "<CPU>" + Node("Intel Core i7-12700K", P("Number of CPU Cores", "12") + P("CPU Turbo Max", "4900 MHz")) + "</CPU>"
            + "<MOBO>" + P("Motherboard Chipset", "Intel Z790 (Rev 11)") + Node("SMBIOS DMI",
                Node("BIOS", P("BIOS Release Date", "05/01/2024") + P("BIOS Version", "1.02"))
                + Node("System Enclosure", P("Case Type", "Notebook"))
                + Node("Mainboard", P("Mainboard Manufacturer", "Colorful Technology") + P("Mainboard Name", "BATTLE-AX B550M-T PRO V14") + P("Mainboard Version", "V14"))) + "</MOBO>"
            + "<MEMORY>" + P("Total Memory Size", "16 GBytes") + "</MEMORY>"
            + "<VIDEO><SubNode>" + P("Video Chipset", "NVIDIA GeForce RTX 4070") + P("Video Memory", "12288 MBytes") + P("GPU Type", "Discrete") + "</SubNode></VIDEO>"
            + "<DRIVES><SubNode><SubNode>" + P("Drive Model", "Samsung SSD 980") + "</SubNode></SubNode></DRIVES>"
            + "<MONITOR/></SubNodes></COMPUTER></HWINFO>";

        static string S(string name, double value) => $"{{\"Name\":\"{name}\",\"Value\":{value}}}";

        static string Sensors(double cpuVolt) => "["
            + "{\"Name\":\"cpu [#0]: intel core i7-12700k: dts\",\"Temp\":[" + S("Core Max", 71) + "]},"
            + "{\"Name\":\"cpu [#0]: intel core i7-12700k\",\"Usage\":[" + S("Total CPU Usage", 37) + "],\"Clock\":[" + S("Core 0 Clock", 4700) + "],\"Volt\":[" + S("Core 0 VID", cpuVolt) + "],\"Power\":[" + S("CPU Package Power", 95) + "]},"
            + "{\"Name\":\"system: desktop\",\"Other\":[" + S("Physical Memory Used", 9000) + "," + S("Physical Memory Available", 7000) + "]},"
            + "{\"Name\":\"memory timings\",\"Clock\":[" + S("Memory Clock", 2400) + "]},"
            + "{\"Name\":\"gpu [#0]: nvidia geforce rtx 4070\",\"Usage\":[" + S("GPU Core Load", 80) + "],\"Other\":[" + S("GPU Memory Allocated", 2048) + "],\"Fan\":[" + S("GPU Fan1", 1500) + "]},"
            + "{\"Name\":\"BATTLE-AX B550M-T PRO V14 (nuvoton)\",\"Fan\":[" + S("CPUFANIN", 1200) + "," + S("SYSFANIN", 800) + "]},"
            + "{\"Name\":\"s.m.a.r.t.: samsung ssd 980\",\"Temp\":[" + S("Drive Temperature", 40) + "]}]";

        static HardwareMonitor Start(List<HardwareInfo> polls, out SystemFanInfo fans)
        {
            var dir = Path.Combine(Path.GetTempPath(), "hwinfo015");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "report.xml"), Report);
            File.WriteAllText(Path.Combine(dir, "sensors.json"), Sensors(1.3));
            Environment.SetEnvironmentVariable("HWINFO_STANDIN_DIR", dir);
            var monitor = new HardwareMonitor(new HardwareMonitorConfig()) { MonitorInterval = 50 };
            SystemFanInfo last = null;
            monitor.HardwareInfoObservable.Subscribe(p => { lock (polls) polls.Add(p); });
            monitor.SystemFanInfoObservable.Subscribe(p => last = p);
            monitor.Load();
            // the first poll has run when Load returns: the Monitor screen lays itself out from it
            lock (polls) Assert.NotEmpty(polls);
            fans = last;
            return monitor;
        }

        [Fact]
        public void Report_and_sensors_become_inventory_and_load_streams()
        {
            var polls = new List<HardwareInfo>();
            var monitor = Start(polls, out var fans);
            var info = polls[0];
            Assert.Equal(new[] { "Intel Core i7-12700K", "37", "71", "4900", "95" },
                new object[] { info.CPULoadInfo.Name, info.CPULoadInfo.Load, info.CPULoadInfo.CoreTemp, info.CPULoadInfo.CoreClockMax, info.CPULoadInfo.PackagePower }.Select(Convert.ToString));
            Assert.Equal(16000, info.DRAMLoadInfo.TotalMemory);
            Assert.Equal(2400, info.DRAMLoadInfo.Freq);
            Assert.Equal((80.0, 2048u, 1500.0), (info.GPULoadInfo[0].Load, info.GPULoadInfo[0].Used, info.GPULoadInfo[0].FanDatas[0].Speed));
            Assert.Equal(new[] { "CPU_FAN", "CHA_FAN" }, info.MBLoadInfo.FanDatas.Select(f => f.Name));
            Assert.Equal(40, info.DiskLoadInfo.Single().Temp);
            // keyed by the sensor names, as the System info screen lists them
            Assert.Equal((1200L, 1500L), (fans.CpuFans["CPU_FAN"], fans.GpuFans["GPU Fan1"]));
            // the groups the Monitor screen lays out, from the same poll
            var entries = monitor.HardwareEntries.ToDictionary(h => h.HardwareType);
            Assert.Equal(new[] { HardwareEntryType.CPU, HardwareEntryType.GpuNvidia, HardwareEntryType.Mainboard, HardwareEntryType.RAM, HardwareEntryType.HDD }, entries.Keys.ToArray());
            Assert.Equal(37f, entries[HardwareEntryType.CPU].SensorEntries.Single(s => s.SensorType == SensorEntryType.Load && s.Name == "CPU Core").Value);
            Assert.Equal(new[] { "CPU_FAN", "CHA_FAN" }, entries[HardwareEntryType.Mainboard].SubHardware.Single().SensorEntries.Where(s => s.SensorType == SensorEntryType.Fan).Select(s => s.Name));

            Assert.Equal("12", monitor.LoadProcessor().CPUNumberOfCores);
            var board = monitor.LoadBaseboard();
            Assert.Equal(("Intel Z790", "Colorful", "BATTLE-AX B550M-T PRO V14", "Notebook"), (board.ChipSet, board.Manufacturer, board.MainboardNameAndVersion, board.PCCaseType));
            Assert.Equal("16", monitor.LoadMemory().DRAMSize);
            Assert.Equal(12, monitor.LoadGraphicsCardInfo().Single().VideoMemory);
            monitor.Unload();
        }

        [Fact]
        public void Peaks_only_rise_across_polls()
        {
            var polls = new List<HardwareInfo>();
            var monitor = Start(polls, out _);
            File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("HWINFO_STANDIN_DIR"), "sensors.json"), Sensors(1.1));
            Assert.True(SpinWait.SpinUntil(() => { lock (polls) return polls.Any(p => p.CPULoadInfo.Volt == 1.1); }, 5000));
            monitor.Unload();
            var low = polls.First(p => p.CPULoadInfo.Volt == 1.1).CPULoadInfo;
            Assert.Equal(1.3, low.VoltMax);
        }

        [Fact]
        public void Notebook_monitor_keeps_publishing_when_no_card_has_readings()
        {
            var dir = Path.Combine(Path.GetTempPath(), "hwinfo015nogpu");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "report.xml"), Report);
            File.WriteAllText(Path.Combine(dir, "sensors.json"), Sensors(1.3).Replace("gpu [#0]", "video"));
            Environment.SetEnvironmentVariable("HWINFO_STANDIN_DIR", dir);
            var monitor = new UltrabookHardwareMonitor(null) { MonitorInterval = 50 };
            Assert.False(monitor.IsHardwareMonitorInit());
            var polls = new List<HardwareInfo>();
            monitor.HardwareInfoObservable.Subscribe(p => { lock (polls) polls.Add(p); });
            monitor.LoadHWAPI();
            monitor.StartTimer();
            Assert.True(SpinWait.SpinUntil(() => { lock (polls) return polls.Count >= 2; }, 5000));
            monitor.StopTimer();
            monitor.UnloadHWAPI();
            Assert.Empty(polls[0].GPULoadInfo);
        }
    }
}
