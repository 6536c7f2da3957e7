/*
 * Polls hardware sensors and system usage once a second and exposes each reading as a bindable
 * property. Temperatures and fan speeds come from IHardwareMonitorControl when the API implements
 * it. Memory, disk, CPU and GPU load and frequency come from the MemoryAndDiskUtil and
 * CPUAndGPUUtil helpers. Initialize performs one refresh immediately and then starts the timer,
 * which keeps calling RefreshData until Dispose stops it.
 */
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Common.ViewModel;
using System;
using System.Diagnostics;
using System.Management;
using System.Timers;
using Timer = System.Timers.Timer;
using evreNia.Notebook.Common.Util;

namespace evreNia.Notebook.Common.ViewModel
{
    [Obsolete("性能太差，废弃")]
    public class HardwareMonitorViewModel : NotebookViewModelBase, IDisposable
    {
        private readonly IHardwareMonitorControl _monitorControl;
        private readonly MemoryAndDiskUtil _memoryDiskUtil;
        private readonly CPUAndGPUUtil _cpuGpuUtil;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so RefreshData and its
        /// property-change notifications run off the thread that called Initialize.
        /// </summary>
        private readonly Timer _timer;
        private bool _isSupported;
        private uint _cpuTemp;
        private uint _gpuTemp;
        private uint _cpuFanSpeed;
        private uint _gpuFanSpeed;
        private int _cpuUsage;
        private int _gpuUsage;
        private uint _cpuFrequency;
        private uint _gpuFrequency;
        private int _memoryUsage;
        private int _totalMemory;
        private int _diskUsage;
        private int _diskActiveTime;
        public HardwareMonitorViewModel(INotebookAPI notebookAPI)
        {
            var sw = Stopwatch.StartNew();
            _monitorControl = notebookAPI as IHardwareMonitorControl;
            _memoryDiskUtil = new MemoryAndDiskUtil();
            sw.Restart();
            _cpuGpuUtil = new CPUAndGPUUtil();
            // The interval is 1000 ms, giving one refresh per second once started.
            _timer = new Timer(1000);
            _timer.Elapsed += (s, e) => RefreshData();
        }

        public void Initialize(NotebookCapabilities capabilities, NotebookState state)
        {
            // IsSupported reflects only the sensor interface; the usage figures below are still
            // collected when it is false.
            IsSupported = _monitorControl != null;
            // This first refresh runs synchronously, so the properties hold values before the
            // first timer tick.
            RefreshData();
            _timer.Start();
        }

        private void RefreshData()
        {
            // Any exception ends the current tick early, and properties not yet reached keep their
            // previous values until a later tick.
            try
            {
                if (_monitorControl != null)
                {
                    CpuTemp = _monitorControl.GetCPUTem();
                    GpuTemp = _monitorControl.GetGPUTem();
                    CpuFanSpeed = _monitorControl.GetCpufanSpeed();
                    GpuFanSpeed = _monitorControl.GetGpufanSpeed();
                }

                // The (int) casts drop fractional parts, so a load of 57.9 percent shows as 57.
                MemoryUsage = (int)WMIUtils.GetSystemMemoryUsagePercent(out _);
                TotalMemory = _memoryDiskUtil.TotalMemory;
                // Only drive C is measured for disk usage.
                DiskUsage = (int)_memoryDiskUtil.StorageInUsePercentage('C');
                DiskActiveTime = _memoryDiskUtil.DiskActiveTime;
                CpuUsage = (int)_cpuGpuUtil.GetCpuLoad();
                CpuFrequency = _cpuGpuUtil.GetCpuFrequency();
                GpuUsage = (int)_cpuGpuUtil.GetGpuLoad();
                GpuFrequency = _cpuGpuUtil.GetGpuFrequency();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }
        /// <summary>
        /// A fixed literal rather than a NotebookResources lookup, so it does not follow a language
        /// change.
        /// </summary>
        public string TitleText { get; } = "硬件监控";

        public uint CpuTemp
        {
            get => _cpuTemp;
            set => SetProperty(ref _cpuTemp, value);
        }

        public uint GpuTemp
        {
            get => _gpuTemp;
            set => SetProperty(ref _gpuTemp, value);
        }

        public uint CpuFanSpeed
        {
            get => _cpuFanSpeed;
            set => SetProperty(ref _cpuFanSpeed, value);
        }

        public uint GpuFanSpeed
        {
            get => _gpuFanSpeed;
            set => SetProperty(ref _gpuFanSpeed, value);
        }

        public int CpuUsage
        {
            get => _cpuUsage;
            set => SetProperty(ref _cpuUsage, value);
        }

        public int GpuUsage
        {
            get => _gpuUsage;
            set => SetProperty(ref _gpuUsage, value);
        }

        public uint CpuFrequency
        {
            get => _cpuFrequency;
            set => SetProperty(ref _cpuFrequency, value);
        }

        public uint GpuFrequency
        {
            get => _gpuFrequency;
            set => SetProperty(ref _gpuFrequency, value);
        }

        public int MemoryUsage
        {
            get => _memoryUsage;
            set => SetProperty(ref _memoryUsage, value);
        }

        public int TotalMemory
        {
            get => _totalMemory;
            set => SetProperty(ref _totalMemory, value);
        }

        public int DiskUsage
        {
            get => _diskUsage;
            set => SetProperty(ref _diskUsage, value);
        }

        public int DiskActiveTime
        {
            get => _diskActiveTime;
            set => SetProperty(ref _diskActiveTime, value);
        }

        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
        }

        public void Dispose()
        {
            // Stopping the timer before disposing it prevents further Elapsed callbacks; the
            // CPU/GPU helper is disposed as well.
            _timer?.Stop();
            _timer?.Dispose();
            _cpuGpuUtil?.Dispose();
        }
    }
}
