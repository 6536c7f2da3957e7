using torveNex.Contracts.Hardware;
using torveNex.Contracts.Hardware.StaticData;
using torveNex.Hardware.ComputerInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace torveNex.Hardware
{
    /// <summary>
    /// Which hardware groups the desktop monitor publishes. Every group is on unless turned off.
    /// FanControllerEnabled stands for external fan controllers, which the sensor library does not
    /// report.
    /// </summary>
    public class HardwareMonitorConfig
    {
        public bool CPUEnabled { get; set; } = true;
        public bool GPUEnabled { get; set; } = true;
        public bool MainboardEnabled { get; set; } = true;
        public bool HDDEnabled { get; set; } = true;
        public bool RAMEnabled { get; set; } = true;
        public bool FanControllerEnabled { get; set; } = true;
    }

    /// <summary>
    /// The desktop monitor. The static inventory comes from ComputerMonitor; after Load a worker
    /// polls its sensor library every MonitorInterval milliseconds and publishes the enabled groups.
    /// </summary>
    public class HardwareMonitor : IHardwareMonitor, IDisposable
    {
        private readonly HardwareMonitorConfig _config;
        private readonly ComputerMonitor _computerMonitor = new ComputerMonitor();
        private readonly Subject<DRAMLoadInfo> _DRAMLoadInfoSubject = new Subject<DRAMLoadInfo>();
        private readonly Subject<CPULoadInfo> _CPULoadInfoSubject = new Subject<CPULoadInfo>();
        private readonly Subject<IEnumerable<GPULoadInfo>> _GPULoadInfosSubject = new Subject<IEnumerable<GPULoadInfo>>();
        private readonly Subject<SystemFanInfo> _SystemFanInfoSubject = new Subject<SystemFanInfo>();
        private readonly Subject<HardwareInfo> _HardwareInfoSubject = new Subject<HardwareInfo>();
        private readonly Subject<IEnumerable<IHardwareEntry>> _HardwareEntriesSubject = new Subject<IEnumerable<IHardwareEntry>>();
        private List<IHardwareEntry> _hardwareEntries = new List<IHardwareEntry>();
        private readonly SystemFanInfo _systemFanInfo = new SystemFanInfo();
        private CancellationTokenSource _cts;
        private Task _workerTask;

        public HardwareMonitor(HardwareMonitorConfig config)
        {
            _config = config;
        }

        public double MonitorInterval { get; set; } = 1000;

        public IObservable<DRAMLoadInfo> DRAMLoadInfoObservable => _DRAMLoadInfoSubject.AsObservable();
        public IObservable<CPULoadInfo> CPULoadInfoObservable => _CPULoadInfoSubject.AsObservable();
        public IObservable<IEnumerable<GPULoadInfo>> GPULoadInfosObservable => _GPULoadInfosSubject.AsObservable();
        public IObservable<SystemFanInfo> SystemFanInfoObservable => _SystemFanInfoSubject.AsObservable();
        public IObservable<HardwareInfo> HardwareInfoObservable => _HardwareInfoSubject.AsObservable();

        /// <summary>
        /// Each poll's readings as hardware groups with their sensors (see Entries); HardwareEntries
        /// holds the last poll's: the Monitor screen lays itself out from it once the splash's Load returns.
        /// </summary>
        public IObservable<IEnumerable<IHardwareEntry>> HardwareEntriesObservable => _HardwareEntriesSubject.AsObservable();
        public IEnumerable<IHardwareEntry> HardwareEntries => _hardwareEntries;

        /// <summary>
        /// The first poll runs before Load returns. A second call while running does nothing.
        /// </summary>
        public void Load()
        {
            if (_workerTask != null)
            {
                return;
            }
            _computerMonitor.Load();
            Poll();
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            _workerTask = Task.Factory.StartNew(() =>
            {
                while (!token.WaitHandle.WaitOne((int)MonitorInterval))
                {
                    Poll();
                }
            }, token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// The worker is stopped before the sensor library is unloaded.
        /// </summary>
        public void Unload()
        {
            if (_workerTask == null)
            {
                return;
            }
            _cts.Cancel();
            try
            {
                _workerTask.Wait();
            }
            catch { }
            _workerTask = null;
            _computerMonitor.UnLoad();
        }

        public void Dispose()
        {
            Unload();
        }

        /// <summary>
        /// A failed poll (null) publishes nothing. The CPU fan is the first board fan whose name
        /// contains "CPU"; the GPU fan is the first turning fan of the first GPU whose name contains
        /// "GPU". Each is keyed by its sensor name; a fan that is not found keeps its last speed.
        /// </summary>
        private void Poll()
        {
            var info = _computerMonitor.HwinfoMonitor?.ParseSensors();
            if (info == null)
            {
                return;
            }
            if (!_config.CPUEnabled) info.CPULoadInfo = null;
            if (!_config.GPUEnabled) info.GPULoadInfo = null;
            if (!_config.RAMEnabled) info.DRAMLoadInfo = null;
            if (!_config.MainboardEnabled) info.MBLoadInfo = null;
            if (!_config.HDDEnabled) info.DiskLoadInfo = null;
            _hardwareEntries = Entries(info);

            if (info.DRAMLoadInfo != null) _DRAMLoadInfoSubject.OnNext(info.DRAMLoadInfo);
            if (info.CPULoadInfo != null) _CPULoadInfoSubject.OnNext(info.CPULoadInfo);
            if (info.GPULoadInfo != null) _GPULoadInfosSubject.OnNext(info.GPULoadInfo);

            var cpuFan = info.MBLoadInfo?.FanDatas.FirstOrDefault(p => p.Name.ToUpper().Contains("CPU"));
            if (cpuFan != null) _systemFanInfo.CpuFans[cpuFan.Name] = Convert.ToInt32(cpuFan.Speed);
            var gpuFan = info.GPULoadInfo?.FirstOrDefault()?.FanDatas.FirstOrDefault(p => p.Name.ToUpper().Contains("GPU") && p.Speed > 0);
            if (gpuFan != null) _systemFanInfo.GpuFans[gpuFan.Name] = Convert.ToInt32(gpuFan.Speed);
            _SystemFanInfoSubject.OnNext(_systemFanInfo);

            _HardwareInfoSubject.OnNext(info);
            _HardwareEntriesSubject.OnNext(_hardwareEntries);
        }

        /// <summary>
        /// The poll's readings as sensor groups, named as the Monitor screen reads them: the CPU's
        /// "CPU Core" clock, load and temperature; each card's core and memory clocks and loads,
        /// power, temperature, voltage and fans (NVIDIA cards as GpuNvidia); the board with its
        /// sensor chip's fans and temperatures; the memory's "Load" and "Usage" (GB, from the
        /// library's MB); each drive's temperature and remaining life. Loads, levels and
        /// temperatures range to 100; the others to the poll's peak where it keeps one.
        /// </summary>
        private static List<IHardwareEntry> Entries(HardwareInfo info)
        {
            var entries = new List<IHardwareEntry>();
            var cpu = info.CPULoadInfo;
            if (cpu != null)
            {
                entries.Add(new HardwareEntry("/cpu/0", cpu.Name, HardwareEntryType.CPU)
                    .Add(SensorEntryType.Clock, "CPU Core", cpu.CoreClockValue, cpu.CoreClockMax)
                    .Add(SensorEntryType.Load, "CPU Core", cpu.Load, 100)
                    .Add(SensorEntryType.Temperature, "CPU Core", cpu.CoreTemp, 100)
                    .Add(SensorEntryType.Voltage, "CPU Core", cpu.Volt, cpu.VoltMax)
                    .Add(SensorEntryType.Power, "CPU Package", cpu.PackagePower, Math.Max(cpu.PackagePower, cpu.PackagePowerMax)));
            }
            var gpus = info.GPULoadInfo;
            for (int i = 0; gpus != null && i < gpus.Count; i++)
            {
                var gpu = gpus[i];
                var entry = new HardwareEntry($"/gpu/{i}", gpu.Name, gpu.Name?.ToUpper().Contains("NVIDIA") == true ? HardwareEntryType.GpuNvidia : HardwareEntryType.GpuAti)
                    .Add(SensorEntryType.Clock, "Core Clock", gpu.CoreClockValue, gpu.CoreClockMax)
                    .Add(SensorEntryType.Clock, "Memory Clock", gpu.MemoryClockValue, gpu.MemoryClockMax)
                    .Add(SensorEntryType.Load, "Core Load", gpu.Load, 100)
                    .Add(SensorEntryType.Load, "Memory Load", gpu.MemoryLoad, 100)
                    .Add(SensorEntryType.SmallData, "Memory Usage", gpu.Used, gpu.Used)
                    .Add(SensorEntryType.Power, "Power", gpu.Power, gpu.PowerMax)
                    .Add(SensorEntryType.Temperature, "Temp", gpu.CoreTemp, 100)
                    .Add(SensorEntryType.Voltage, "Core Vol", gpu.CoreVolt, gpu.CoreVoltMax);
                foreach (var fan in gpu.FanDatas ?? new List<FanData>())
                {
                    entry.Add(SensorEntryType.Fan, fan.Name, fan.Speed, fan.Speed);
                }
                entries.Add(entry);
            }
            var mb = info.MBLoadInfo;
            if (mb != null)
            {
                var board = new HardwareEntry("/mainboard", mb.Name, HardwareEntryType.Mainboard);
                var chip = new HardwareEntry("/mainboard/superio", mb.Name, HardwareEntryType.SuperIO, board)
                    .Add(SensorEntryType.Temperature, "Mainboard", mb.Temp, 100);
                foreach (var temp in mb.ExtendTemp)
                {
                    chip.Add(SensorEntryType.Temperature, temp.Name, temp.Temp, 100);
                }
                foreach (var fan in mb.FanDatas)
                {
                    chip.Add(SensorEntryType.Fan, fan.Name, fan.Speed, fan.Speed);
                }
                board.SubHardware.Add(chip);
                entries.Add(board);
            }
            var dram = info.DRAMLoadInfo;
            if (dram != null)
            {
                entries.Add(new HardwareEntry("/ram", "Memory", HardwareEntryType.RAM)
                    .Add(SensorEntryType.Load, "Load", dram.Load, 100)
                    .Add(SensorEntryType.Data, "Usage", dram.UsedMemory / 1024, dram.TotalMemory / 1024));
            }
            var disks = info.DiskLoadInfo;
            for (int i = 0; disks != null && i < disks.Count; i++)
            {
                entries.Add(new HardwareEntry($"/hdd/{i}", disks[i].Name, HardwareEntryType.HDD)
                    .Add(SensorEntryType.Temperature, "Temperature", disks[i].Temp, 100)
                    .Add(SensorEntryType.Level, "Remaining Life", disks[i].Life, 100));
            }
            return entries;
        }

        public SystemInfo LoadSystemInfo() => _computerMonitor.GetSystemInfo();
        public DisksInfo LoadDisk() => _computerMonitor.GetHardDiskInfo();
        public MainboardInfo LoadBaseboard() => _computerMonitor.GetMainboardInfo();
        public CPUInfo LoadProcessor() => _computerMonitor.GetCPUInfo();
        public DRAMsInfo LoadMemory() => _computerMonitor.GetRAMInfo();
        public List<GPUInfo> LoadGraphicsCardInfo() => _computerMonitor.GetGPUInfos();
    }
}
