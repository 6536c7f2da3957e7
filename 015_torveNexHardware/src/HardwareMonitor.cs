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
        /// The sensor library reports no sensor tree, so there are no entries to publish.
        /// </summary>
        public IObservable<IEnumerable<IHardwareEntry>> HardwareEntriesObservable => Observable.Never<IEnumerable<IHardwareEntry>>();
        public IEnumerable<IHardwareEntry> HardwareEntries => new List<IHardwareEntry>();

        /// <summary>
        /// A second call while running does nothing.
        /// </summary>
        public void Load()
        {
            if (_workerTask != null)
            {
                return;
            }
            _computerMonitor.Load();
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            _workerTask = Task.Factory.StartNew(() =>
            {
                do
                {
                    Poll();
                }
                while (!token.WaitHandle.WaitOne((int)MonitorInterval));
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
        /// "GPU". A fan that is not found keeps its last speed.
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

            if (info.DRAMLoadInfo != null) _DRAMLoadInfoSubject.OnNext(info.DRAMLoadInfo);
            if (info.CPULoadInfo != null) _CPULoadInfoSubject.OnNext(info.CPULoadInfo);
            if (info.GPULoadInfo != null) _GPULoadInfosSubject.OnNext(info.GPULoadInfo);

            var cpuFan = info.MBLoadInfo?.FanDatas.FirstOrDefault(p => p.Name.ToUpper().Contains("CPU"));
            if (cpuFan != null) _systemFanInfo.CpuFans["CPU"] = Convert.ToInt32(cpuFan.Speed);
            var gpuFan = info.GPULoadInfo?.FirstOrDefault()?.FanDatas.FirstOrDefault(p => p.Name.ToUpper().Contains("GPU") && p.Speed > 0);
            if (gpuFan != null) _systemFanInfo.GpuFans["GPU"] = Convert.ToInt32(gpuFan.Speed);
            _SystemFanInfoSubject.OnNext(_systemFanInfo);

            _HardwareInfoSubject.OnNext(info);
        }

        public SystemInfo LoadSystemInfo() => _computerMonitor.GetSystemInfo();
        public DisksInfo LoadDisk() => _computerMonitor.GetHardDiskInfo();
        public MainboardInfo LoadBaseboard() => _computerMonitor.GetMainboardInfo();
        public CPUInfo LoadProcessor() => _computerMonitor.GetCPUInfo();
        public DRAMsInfo LoadMemory() => _computerMonitor.GetRAMInfo();
        public List<GPUInfo> LoadGraphicsCardInfo() => _computerMonitor.GetGPUInfos();
    }
}
