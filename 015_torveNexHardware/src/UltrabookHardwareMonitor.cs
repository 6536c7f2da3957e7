/*
 * Polls hardware readings on a dedicated long-running task and republishes them through Rx
 * subjects exposed as observables. Load starts the native notebook timer, then the worker loop,
 * and optionally loads the sensor API; Unload reverses this. Each pass first publishes notebook
 * readings. Only when the sensor API is loaded does it go on to parse sensors, overlay notebook
 * CPU and GPU temperatures, update the shared fan dictionary, and emit DRAM, CPU, GPU, fan and
 * combined snapshots. Static queries such as LoadProcessor hand off to the computer monitor.
 */
using torveNex.Contracts.Hardware;
using evreNia.Contracts.MBFan;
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
    public class UltrabookHardwareMonitor : IHWINFOController
    { 
        /// <summary>
        /// These are plain subjects, so a subscriber receives only values pushed after it
        /// subscribes; nothing is replayed.
        /// </summary>
        private Subject<DRAMLoadInfo> _DRAMLoadInfoSubject = new Subject<DRAMLoadInfo>();

        private Subject<CPULoadInfo> _CPULoadInfoSubject = new Subject<CPULoadInfo>();
 
        private Subject<IEnumerable<GPULoadInfo>> _GPULoadInfosSubject = new Subject<IEnumerable<GPULoadInfo>>();
 
        private Subject<SystemFanInfo> _SystemFanInfoSubject = new Subject<SystemFanInfo>();

        private Subject<HardwareInfo> _HardwareInfoSubject = new Subject<HardwareInfo>();
         
        private Subject<NotebookHardwareInfo> _NotebookHardwareInfoSubject = new Subject<NotebookHardwareInfo>();

        /// <summary>
        /// One instance is reused for every pass, and that same object is pushed to subscribers
        /// each time, so any reference they keep reflects later updates.
        /// </summary>
        private SystemFanInfo systemFanInfo = new SystemFanInfo();

        /// <summary>
        /// A non-null task marks the loop as running; StartTimer and StopTimer use it to guard
        /// against a double start or stop.
        /// </summary>
        private Task _workerTask = null;
        private CancellationTokenSource _cts = null;

        private UltraBookComputerMonitor ComputerMonitor = null;

        private IDisposable _notebookHardwareSensor = null;
        /// <summary>
        /// The worker loop tolerates null here and then skips notebook readings and temperature
        /// overlays.
        /// </summary>
        public INotebookNativeHardwareMonitor NotebookMonitor = null;

        public IObservable<DRAMLoadInfo> DRAMLoadInfoObservable
        {
            get
            {
                return _DRAMLoadInfoSubject.AsObservable();
            }
        }

        public IObservable<CPULoadInfo> CPULoadInfoObservable
        {
            get
            {
                return _CPULoadInfoSubject.AsObservable();
            }
        }

        public IObservable<IEnumerable<GPULoadInfo>> GPULoadInfosObservable
        {
            get
            {
                return _GPULoadInfosSubject.AsObservable();
            }
        }

        public IObservable<SystemFanInfo> SystemFanInfoObservable
        {
            get
            {
                return _SystemFanInfoSubject.AsObservable();
            }
        }
        public IObservable<NotebookHardwareInfo> NotebookHardwareInfoObservable
        {
            get
            {
                return _NotebookHardwareInfoSubject.AsObservable();
            }
        }

        /// <summary>
        /// The sensor library reports no sensor tree, so there are no entries to publish.
        /// </summary>
        public IObservable<IEnumerable<IHardwareEntry>> HardwareEntriesObservable => Observable.Never<IEnumerable<IHardwareEntry>>();

        /// <summary>
        /// Returns a new empty list on each read.
        /// </summary>
        public IEnumerable<IHardwareEntry> HardwareEntries => new List<IHardwareEntry>();

        public IObservable<HardwareInfo> HardwareInfoObservable
        {
            get
            {
                return _HardwareInfoSubject.AsObservable();
            }
        }

        public double MonitorInterval
        {
            get;
            set;
        }

        /// <summary>
        /// False when the computer monitor is absent.
        /// </summary>
        public bool IsLoadHWAPI()
        {
            return ComputerMonitor?.IsLoadHWAPI ?? false;
        }

        /// <summary>
        /// Creates the computer monitor without loading it; the sensor API is loaded later by Load
        /// or LoadHWAPI.
        /// </summary>
        public UltrabookHardwareMonitor(INotebookNativeHardwareMonitor notebookMonitor)
        {
            ComputerMonitor = new UltraBookComputerMonitor();
            NotebookMonitor = notebookMonitor;
        }

        /// <summary>
        /// Runs on the worker task until the token is cancelled: one pass per iteration, followed
        /// by a cancellable wait.
        /// </summary>
        private void WorkerLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // Stays null when there is no notebook monitor, so the overlays below fall back to
                // the parsed values.
                NotebookHardwareInfo notebookHardware = null;
                if (NotebookMonitor != null)
                {
                    notebookHardware = NotebookMonitor.GetHardwareInfo();
                    // Published on every pass, whether or not the sensor API is loaded.
                    _NotebookHardwareInfoSubject.OnNext(notebookHardware);
                }

                // Without the sensor API, this pass publishes only the notebook info.
                if (ComputerMonitor.IsLoadHWAPI)
                {
                    var UltraHardware = ComputerMonitor.HwinfoMonitor.ParseSensors();
                    // Empty defaults mean subscribers still get non-null objects when a section is
                    // missing or parsing returned null.
                    CPULoadInfo cPULoadInfo = new CPULoadInfo();
                    List<GPULoadInfo> gPULoadInfos = new List<GPULoadInfo>();
                    DRAMLoadInfo dRAMLoadInfo = new DRAMLoadInfo();
                    List<DiskInfo> diskInfos = new List<DiskInfo>();
                    NetworkInfo networkInfo = new NetworkInfo();
                    MBoardInfo mBoardInfo = new MBoardInfo();


                    #region HARDWARE INFO

                    if (UltraHardware != null)
                    {
                        #region CPU
                        if (UltraHardware.CPULoadInfo != null)
                        {
                            cPULoadInfo = UltraHardware.CPULoadInfo;
                            // The notebook temperature wins when present; for example, a notebook
                            // reading of 65 replaces a parsed 60, while a null notebook reading
                            // keeps 60.
                            cPULoadInfo.CoreTemp = notebookHardware?.CPUTemperature ?? cPULoadInfo.CoreTemp;
                        }
                        #endregion
                        #region GPU
                        // A null list makes the comparison false, so null and empty lists both
                        // keep the empty default.
                        if (UltraHardware.GPULoadInfo?.Count > 0)
                        {
                            gPULoadInfos = UltraHardware.GPULoadInfo;
                            // Only the first GPU receives the notebook temperature.
                            gPULoadInfos.First().CoreTemp = notebookHardware?.GPUTemperature ?? gPULoadInfos.First().CoreTemp;
                        }
                        #endregion
                        #region DDR RAM
                        if (UltraHardware.DRAMLoadInfo != null)
                        {
                            dRAMLoadInfo = UltraHardware.DRAMLoadInfo;
                        }
                        #endregion
                        #region SSD
                        if (UltraHardware.DiskLoadInfo != null)
                        {
                            diskInfos = UltraHardware.DiskLoadInfo;
                        }
                        #endregion
                        #region NETWORK CARD
                        if (UltraHardware.NetwrokLoadInfo != null)
                        {
                            networkInfo = UltraHardware.NetwrokLoadInfo;
                        }
                        #endregion
                        #region MB
                        if (UltraHardware.MBLoadInfo != null)
                        {
                             mBoardInfo = UltraHardware.MBLoadInfo;
                        }
                        #endregion

                    #region CPU FAN SPEED
                    // The first pass that sees motherboard data only adds the CPU key with 0;
                    // speeds are copied in from the next pass on.
                    if (UltraHardware.MBLoadInfo != null)
                    {
                        if (systemFanInfo.CpuFans.ContainsKey("CPU"))
                        {
                            if (UltraHardware.MBLoadInfo.FanDatas != null)
                            {
                                // Matches fan names containing CPU in any letter case; only the
                                // first match's speed is stored, so further CPU fans are ignored.
                                List<FanData> cpuFans = UltraHardware.MBLoadInfo.FanDatas.Where(p => p.Name.ToUpper().Contains("CPU"))?.ToList();
                                if (cpuFans.Count() > 0 && cpuFans.FirstOrDefault() != null)
                                {
                                    systemFanInfo.CpuFans["CPU"] = Convert.ToInt32(cpuFans.FirstOrDefault().Speed);
                                }
                            }
                        }
                        else
                        {
                            systemFanInfo.CpuFans.Add("CPU", 0);
                        }
                    }
                    #endregion

                    #region GPU FAN SPEED
                    if (UltraHardware.GPULoadInfo != null)
                    {
  
                        // As with the CPU fan, the key is added with 0 on the first pass. From
                        // then on, the first GPU's fans named like GPU supply the speed. Because
                        // zero speeds are filtered out, an all-zero reading leaves the previous
                        // value in place.
                        if (systemFanInfo.GpuFans.ContainsKey("GPU"))
                        {
                            if (UltraHardware.GPULoadInfo != null)
                            {
                                var gpusLoad = UltraHardware.GPULoadInfo.ToList();
                                if (gpusLoad.Count > 0)
                                {
                                    var dic = gpusLoad.FirstOrDefault().FanDatas.Where(p => p.Name.ToUpper().Contains("GPU"))?.ToList();
                                    if (dic.Count > 0)
                                    {
                                        List<FanData> bb = dic.Where(p => p.Speed > 0).ToList();
                                        if (bb.Count > 0)
                                        {
                                            systemFanInfo.GpuFans["GPU"] = Convert.ToInt32(bb.First().Speed);
                                        }
                                    }
                                }
                            }

                          
                        }
                        else
                        {
                            systemFanInfo.GpuFans.Add("GPU", 0);
                        }
                    }
                    #endregion
                    }
                    #endregion

                    // Emitted on every pass while the API is loaded; if parsing returned null, the
                    // empty defaults are sent.
                    _DRAMLoadInfoSubject.OnNext(dRAMLoadInfo);
                    _CPULoadInfoSubject.OnNext(cPULoadInfo);
                    _GPULoadInfosSubject.OnNext(gPULoadInfos);
                    _SystemFanInfoSubject.OnNext(systemFanInfo);

                  

                    // The combined snapshot is the only place disk, network and motherboard data
                    // are published, since they have no subjects of their own.
                    var alldata = new HardwareInfo()
                    {
                        CPULoadInfo = cPULoadInfo,
                        DRAMLoadInfo = dRAMLoadInfo,
                        GPULoadInfo = gPULoadInfos,
                        DiskLoadInfo = diskInfos,
                        NetwrokLoadInfo = networkInfo,
                        MBLoadInfo = mBoardInfo
                    };
                    _HardwareInfoSubject.OnNext(alldata);
                }

                // WaitOne returns true as soon as cancellation signals the handle, so stopping
                // does not wait out a full interval. The interval is cast to whole milliseconds,
                // so 1500.7 becomes 1500.
                if (token.WaitHandle.WaitOne((int)this.MonitorInterval))
                {
                    break;
                } 
            }
        }

        public void Load() => Load(true);

        /// <summary>
        /// The order is native timer, then worker, then sensor API. The worker may therefore run
        /// passes before the API is loaded, and those passes publish only notebook info.
        /// </summary>
        public void Load(bool IsLoadHwinfo = true)
        {
            NotebookMonitor.StartNativeMonitorTimer();
            this.StartTimer();
            if (IsLoadHwinfo)
            {
                ComputerMonitor.Load();
            }
           
          
        }

        /// <summary>
        /// Returns early while a task exists. LongRunning asks the scheduler for a dedicated
        /// thread, because the loop blocks for its whole lifetime.
        /// </summary>
        public void StartTimer()
        {
            if (_workerTask != null)
            {
                return;
            }

            _cts = new CancellationTokenSource();
            _workerTask = Task.Factory.StartNew(() => WorkerLoop(_cts.Token),
                _cts.Token,
                TaskCreationOptions.LongRunning,
                TaskScheduler.Default);
        }

        /// <summary>
        /// Cancels, then blocks until the current pass ends, discarding any exception from the
        /// task; clearing the fields afterwards lets StartTimer launch a new loop.
        /// </summary>
        public void StopTimer()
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
            _cts.Dispose();
            _cts = null;
        }

        /// <summary>
        /// Each static query hands off to the computer monitor and returns null when that monitor
        /// is absent.
        /// </summary>
        public torveNex.Contracts.Hardware.StaticData.SystemInfo LoadSystemInfo()
        {

            return ComputerMonitor?.GetSystemInfo();
        }

        public List<torveNex.Contracts.Hardware.StaticData.DisplayInfo> LoadDisplay()
        {

            return ComputerMonitor?.GetDisplayInfos();
        }

        public torveNex.Contracts.Hardware.StaticData.DisksInfo LoadDisk()
        {
           
            return ComputerMonitor?.GetHardDiskInfo();
        }

        public torveNex.Contracts.Hardware.StaticData.MainboardInfo LoadBaseboard()
        {

            return ComputerMonitor?.GetMainboardInfo();
        }

        public torveNex.Contracts.Hardware.StaticData.CPUInfo LoadProcessor()
        {
            return ComputerMonitor?.GetCPUInfo();

        }

        public torveNex.Contracts.Hardware.StaticData.DRAMsInfo LoadMemory()
        {

            return ComputerMonitor?.GetRAMInfo();
        }

        public List<torveNex.Contracts.Hardware.StaticData.GPUInfo> LoadGraphicsCardInfo()
        {

            return ComputerMonitor?.GetGPUInfos();
        }
 

        /// <summary>
        /// The worker is stopped and awaited before the sensor API is unloaded, so no pass runs
        /// against an unloaded API.
        /// </summary>
        public void Unload()
        {
            NotebookMonitor.StopNativeMonitorTimer();
            this.StopTimer();
            UnloadHWAPI();
        }

        public void Dispose()
        {
            Unload();
            _notebookHardwareSensor?.Dispose();
        }

        public void SetSensorBuffer_CPU(CPULoadInfo data)
        {
        
        }

        public void SetSensorBuffer_GPU(GPULoadInfo data)
        {

        }

        public bool IsHardwareMonitorInit()
        {
            // The wrapper is created by the first sensor API load, so before that this is false.
            return ComputerMonitor?.HwinfoMonitor.hWrapper?.Initialized ?? false;
        }

        public void SetExtendFanData(List<MBoardDataModel> data)
        {
           
        }


        /// <summary>
        /// Loads only the sensor API, leaving the native timer and the worker untouched.
        /// </summary>
        public void LoadHWAPI()
        {
            ComputerMonitor.Load();
        }

        /// <summary>
        /// Unloads only the sensor API; the worker and the native timer keep running.
        /// </summary>
        public void UnloadHWAPI()
        {
            ComputerMonitor.UnLoad();
        }
     

    }
}
