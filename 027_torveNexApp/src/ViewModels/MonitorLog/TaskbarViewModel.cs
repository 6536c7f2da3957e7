/*
 * Runs a taskbar hardware monitor. A subscription to the hardware monitor's observable turns each
 * CPU, GPU, memory and network reading into display strings and temperatures. A one-second timer
 * then pushes those strings, plus a star icon chosen by temperature band, into native taskbar item
 * slots through TaskbarAPI. Enable decides whether the taskbar window is open, how many slots it
 * has and its colour mode, and starts the update timer plus a half-second timer that re-adjusts
 * the window position. The subscription, Enable and UpdateTaskbar each take lockObj around the
 * shared state, and settings are loaded on first view load and saved and reapplied through
 * MonitorChanged.
 */
namespace torveNex.App.ViewModels.MonitorLog
{
    using Contracts.Hardware;
    using ConfigManager;
    using Microsoft.Win32;
    using Stylet;
    using System;
    using System.IO;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Timers;
    using Timer = System.Timers.Timer;
    using System.Threading;
    using System.Threading.Tasks;

    public class TaskbarViewModel : Screen
    {
        private bool _isEnable;
        private bool _monitorCPU;
        private bool _monitorGPU;
        private bool _monitorMEM;
        private bool _monitorNET;
        private IHardwareMonitor _hardwareMonitor;
        private IConfigManager<TaskbarMonitorConfig> _taskbarMonitorConfig;
        /// <summary>
        /// Holds the same constructor argument as _monitorController; ConfigInit and ConfigSave
        /// report the open state through this field.
        /// </summary>
        private readonly ISmartMonitorController monitorController;
        private ILanguageManager _languageManager1;
        private Timer _UpdateTimer;
        private Timer _SpaceUpdTimer;
        private System.Threading.Timer _LoaddingTimer;
        private readonly ISmartMonitorController _monitorController;
        private bool _Loadding;
        /// <summary>
        /// True while the last memory reading had a temperature above 0; UpdateTaskbar uses it to
        /// pick a memory slot width of 150 or 110.
        /// </summary>
        private bool MemTempFlag = true;
        /// <summary>
        /// Starts true, so the first Enable that gets past its checks opens the taskbar window; it
        /// is reset to true wherever the window is closed.
        /// </summary>
        private bool IsCloseTaskBar = true;
        /// <summary>
        /// Icon paths are built from the working directory at construction time, not from the
        /// executable's folder, so they change if the process starts elsewhere.
        /// </summary>
        public string StarNormalURI = Directory.GetCurrentDirectory() + "\\Resource\\Taskbar\\star_normal.png";
        public string StarHeatURI = Directory.GetCurrentDirectory() + "\\Resource\\Taskbar\\star_heat.png";
        public string StarWarnURI = Directory.GetCurrentDirectory() + "\\Resource\\Taskbar\\star_warn.png";

        /// <summary>
        /// Guards the data strings, temperatures, ItemCount and LogoState against the subscription
        /// thread and the timer threads, which run concurrently.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// Placeholder texts stay in the slots until the first matching reading arrives, or for
        /// good if no observable is available.
        /// </summary>
        private string CPUData = "CPU Loading......";
        private string GPUData = "GPU Loading......";
        private string MEMData = "MEM Loading......";
        private string NETData = "NET Loading......";
        /// <summary>
        /// Number of enabled readings, counted only in Enable; UpdateTaskbar picks its slot layout
        /// from this value, so it goes stale if the Monitor flags change without another Enable
        /// call.
        /// </summary>
        private int ItemCount;

        /// <summary>
        /// Slot widths in the units TaskbarAPI takes; UpdateTaskbar rewrites the CPU, GPU and
        /// memory widths on every tick, and the network width stays at 140.
        /// </summary>
        private int CPUWidth = 160;
        private int GPUWidth = 160;
        private int MemWidth = 150;
        private int NetWidth = 140;

        private double CPUTemp;
        private double GPUTemp;

        /// <summary>
        /// Last icon band sent: 0 normal, 1 heat, 2 warn; Enable sets -1 so the next update resends
        /// the icon whatever the band.
        /// </summary>
        private int LogoState=0;
        /// <summary>
        /// Makes OnViewLoaded run its setup only once, even if the view is loaded again.
        /// </summary>
        private bool Init = false;

        public bool IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                if (_isEnable == value)
                {
                    return;
                }

                _isEnable = value;
                OnPropertyChanged(nameof(IsEnable));
            }
        }

        public bool MonitorCPU
        {
            get
            {
                return _monitorCPU;
            }
            set
            {
                if (_monitorCPU == value)
                {
                    return;
                }

                _monitorCPU = value;
                OnPropertyChanged(nameof(MonitorCPU));
            }
        }

        public bool MonitorGPU
        {
            get
            {
                return _monitorGPU;
            }
            set
            {
                if (_monitorGPU == value)
                {
                    return;
                }

                _monitorGPU = value;
                OnPropertyChanged(nameof(MonitorGPU));
            }
        }

        public bool MonitorMEM
        {
            get
            {
                return _monitorMEM;
            }
            set
            {
                if (_monitorMEM == value)
                {
                    return;
                }

                _monitorMEM = value;
                OnPropertyChanged(nameof(MonitorMEM));
            }
        }

        public bool MonitorNET
        {
            get
            {
                return _monitorNET;
            }
            set
            {
                if (_monitorNET == value)
                {
                    return;
                }

                _monitorNET = value;
                OnPropertyChanged(nameof(MonitorNET));
            }
        }

        private ILanguageManager _languageManager
        {
            get
            {
                return _languageManager1;
            }
            set
            {
                if (Equals(_languageManager1, value))
                {
                    return;
                }

                _languageManager1 = value;
                OnPropertyChanged(nameof(_languageManager));
            }
        }

        public Timer UpdateTimer
        {
            get
            {
                return _UpdateTimer;
            }
            set
            {
                if (Equals(_UpdateTimer, value))
                {
                    return;
                }

                _UpdateTimer = value;
                OnPropertyChanged(nameof(UpdateTimer));
            }
        }

        public Timer SpaceUpdTimer
        {
            get
            {
                return _SpaceUpdTimer;
            }
            set
            {
                if (Equals(_SpaceUpdTimer, value))
                {
                    return;
                }

                _SpaceUpdTimer = value;
                OnPropertyChanged(nameof(SpaceUpdTimer));
            }
        }

        public System.Threading.Timer LoaddingTimer
        {
            get
            {
                return _LoaddingTimer;
            }
            set
            {
                if (Equals(_LoaddingTimer, value))
                {
                    return;
                }

                _LoaddingTimer = value;
                OnPropertyChanged(nameof(LoaddingTimer));
            }
        }

        public bool Loadding
        {
            get
            {
                return _Loadding;
            }
            set
            {
                if (_Loadding == value)
                {
                    return;
                }

                _Loadding = value;
                OnPropertyChanged(nameof(Loadding));
            }
        }



        /// <summary>
        /// Receives the shared services, builds the timers without starting them, and subscribes to
        /// hardware readings. UpdateTimer and SpaceUpdTimer are started later, only by Enable or
        /// Open.
        /// </summary>
        public TaskbarViewModel(IHardwareMonitor hardwareMonitor, IConfigManager<TaskbarMonitorConfig> taskbarMonitorConfig, 
            ILanguageManager languageManager, ISmartMonitorController monitorController)
        {
            _hardwareMonitor = hardwareMonitor;
            _taskbarMonitorConfig = taskbarMonitorConfig;
            _languageManager = languageManager;
            this.monitorController = monitorController;

            // Fires UpdateTaskbar every 1000 ms, so the taskbar shows the newest strings at most
            // about one second after they are built.
            UpdateTimer = new Timer(1000);
            UpdateTimer.Elapsed += UpdateTimer_Elapsed;

            SpaceUpdTimer = new Timer(500);
            SpaceUpdTimer.Elapsed += SpaceUpdTimer_Elapsed;

            // The single-argument System.Threading.Timer constructor leaves the timer unscheduled,
            // so the callback runs only after Change is called on it.
            LoaddingTimer = new System.Threading.Timer(LoaddingTimerCallback);

            _monitorController = monitorController;

            // With no observable, nothing subscribes, and the slots keep their placeholder texts
            // and temperatures of 0.
            if (_hardwareMonitor.HardwareInfoObservable != null)
            {
                // lock is re-entrant on one thread, so a reading pushed synchronously during
                // Subscribe can take lockObj again inside the callback without blocking.
                lock (lockObj)
                {
                    _hardwareMonitor.HardwareInfoObservable.Subscribe(p =>
                {

                    // Readings are dropped while the monitor is disabled, so the strings keep
                    // their last values until it is enabled again.
                    if (!IsEnable)
                    {
                        return;
                    }

                    lock (lockObj)
                    try
                    {
                        // The CPU clock is divided by 1000 and rounded to two decimals, so 4350
                        // becomes 4.35 GHz; temperature and load are rounded to whole numbers.
                        if (MonitorCPU && p.CPULoadInfo != null)
                        {
                            CPUData = $"{Language.TaskbarMonitor_BS0009}: P{Math.Round(p.CPULoadInfo.CoreClockValue / 1000,2)}GHz "
                                                         + $"{Math.Round(p.CPULoadInfo.CoreTemp, 0)}℃ "
                                                         + $"{Math.Round(p.CPULoadInfo.Load, 0)}%";
                            CPUTemp = p.CPULoadInfo.CoreTemp;
                        }
                        if (MonitorGPU && p.GPULoadInfo != null)
                        {
                            GPULoadInfo one;
                            // Only the first GPU in the list is shown; an empty list leaves
                            // GPUData and GPUTemp unchanged.
                            one = p.GPULoadInfo.FirstOrDefault();
                            if(one!=null)
                            {
                                GPUData = $"{Language.TaskbarMonitor_BS0010}: {Math.Round(one.CoreClockValue, 0)}MHz "
                                                     + $"{Math.Round(one.CoreTemp, 0)}℃ "
                                                     + $"{Math.Round(one.Load, 0)}%";
                                GPUTemp = one.CoreTemp;
                               
                            }
                        }
                        if (MonitorMEM && p.DRAMLoadInfo != null)
                        {
                            // A memory temperature of 0 or less leaves the degree field out and
                            // clears MemTempFlag, which narrows the memory slot. Used memory is
                            // divided by 1024 and rounded to one decimal, so 12800 shows as 12.5
                            // GB.
                            if (p.DRAMLoadInfo.Temp > 0)
                            {
                                MEMData = $"{Language.TaskbarMonitor_BS0011}: {Math.Round(p.DRAMLoadInfo.UsedMemory / MB, 1)}GB "
                                                          +$"{Math.Round(p.DRAMLoadInfo.Temp, 0)}℃ "
                                                          + $"{Math.Round(p.DRAMLoadInfo.Load, 0)}%";
                                MemTempFlag = true;
                            }
                            else {
                                MEMData = $"{Language.TaskbarMonitor_BS0011}: {Math.Round(p.DRAMLoadInfo.UsedMemory / MB, 1)}GB "
                                                          + $"{Math.Round(p.DRAMLoadInfo.Load, 0)}%";
                                MemTempFlag = false;

                            }
   
                        }
                        // The network string is rebuilt on every reading, even when MonitorNET is
                        // off. Any exception thrown while building the strings is caught below, so
                        // the strings not yet updated keep their previous values.
                        double U = p.NetwrokLoadInfo.UploadSpeed;
                        double D = p.NetwrokLoadInfo.DownloadSpeed;
                       
                        // GetNetSpeed rescales the value in place and returns the unit, whose enum
                        // name becomes the suffix; a download of 2048 shows as 2MB.
                        string SpeedDUnit = GetNetSpeed(ref D,true).ToString();
                        string SpeedUUnit = GetNetSpeed(ref U, true).ToString();
                        NETData = $"{Language.TaskbarMonitor_BS0012}: ↓ {D}{SpeedDUnit} ↑ {U}{SpeedUUnit}";
                    }
                    catch (Exception e)
                    {

                    }
                });

                }
            }
        }

        private enum NetUnit
        {
            KB,
            MB,
            GB
        }
        public const double MB = 1024.0;
        public const double GB = 1048576.0;
        /// <summary>
        /// Speeds are taken as KB/s and scaled down to a unit with one decimal. For example, 500
        /// stays 500 KB, 2048 becomes 2 MB and 1048576 or above becomes GB, so 3145728 becomes 3 GB.
        /// Exactly 1024 matches neither range, so it falls through to KB as 1024. The down flag is
        /// not read.
        /// </summary>
        private NetUnit GetNetSpeed(ref double speed,bool down)
        {
            if (speed > 1024 && speed < 1048576)
            {
                speed = Math.Round(speed / 1024, 1);
                return NetUnit.MB;
            }
            else if (speed >= 1048576)
            {
                speed = Math.Round(speed / 1048576, 1);
                return NetUnit.GB;
            }
            speed = Math.Round(speed, 1);
            return NetUnit.KB;

        }

        private bool flag = false;
        /// <summary>
        /// Sets Loadding for about half a second: it becomes true, waits 500 ms on a thread-pool
        /// task, then turns false. As an async void method, its exceptions are not returned to the
        /// timer.
        /// </summary>
        private async void LoaddingTimerCallback(object state)
        {
            Loadding = true;
            await Task.Run(delegate {
                Thread.Sleep(500);
            });
            Loadding = false;
        }

        /// <summary>
        /// Every 500 ms, while enabled, asks the native side to re-place the taskbar window, and
        /// does nothing otherwise.
        /// </summary>
        private void SpaceUpdTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (IsEnable)
            {
                torveNex.Hardware.Taskbar.TaskbarAPI.TB_AdjustTaskbarWindowPos();
            }
        }

        /// <summary>
        /// On the first load only, calls the base method, reads the saved settings, and applies
        /// them through Enable with its checks active, so a disabled config or one with no readings
        /// selected leaves the window closed.
        /// </summary>
        protected override void OnViewLoaded() 
        {
            if (!this.Init) {
                base.OnViewLoaded();
                ConfigInit();
                Enable(false);
                this.Init = true;
            }
        }
        /// <summary>
        /// Closes the native window and marks it closed so the next Enable reopens it; UpdateTimer
        /// and IsEnable are left as they are.
        /// </summary>
        public void Close()
        {
            SpaceUpdTimer.Stop();
            torveNex.Hardware.Taskbar.TaskbarAPI.TB_CloseTaskbarWindow();
            torveNex.Hardware.Taskbar.TaskbarAPI.TB_AdjustTaskbarWindowPos();
            IsCloseTaskBar = true;
        }

        /// <summary>
        /// Enable(true) skips the IsEnable and selection checks, so the window is set up and opened
        /// whatever the current flags are.
        /// </summary>
        public void Open()
        {
            SpaceUpdTimer.Start();
            Enable(true);
        }

        /// <summary>
        /// Under lockObj, either closes the taskbar or sets it up and starts both timers. With
        /// checks active, a disabled monitor stops everything, and having no readings selected
        /// closes the window but leaves UpdateTimer running. Otherwise it resets the slot count,
        /// colour mode, icon spacing and icon, then opens the window only if it is marked closed,
        /// so repeated calls do not reopen it.
        /// </summary>
        public async void Enable(bool skipCondition = false)
        {
            lock (lockObj)
            {
            if (!skipCondition)
            {
                if (!IsEnable)
                {
                    UpdateTimer.Stop();
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_CloseTaskbarWindow();
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_AdjustTaskbarWindowPos();
                    SpaceUpdTimer.Stop();
                    IsCloseTaskBar = true;
                    return;
                }
                if (!MonitorGPU && !MonitorCPU && !MonitorMEM && !MonitorNET)
                {
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_CloseTaskbarWindow();
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_AdjustTaskbarWindowPos();
                    SpaceUpdTimer.Stop();
                    IsCloseTaskBar = true;
                    return;
                }
            }
            // Recounts the slots from the current flags, so with checks skipped and nothing
            // selected the count is 0 and UpdateTaskbar writes no item text.
            ItemCount = 0;
            if (MonitorCPU) { ItemCount++; }
            if (MonitorMEM) { ItemCount++; }
            if (MonitorGPU) { ItemCount++; }
            if (MonitorNET) { ItemCount++; }

            torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemNum(ItemCount);

            // ReadTheme returns only 0 or 1, so one of the two branches always runs and passes
            // that value on to TB_SetLightColorMode.
            int theme = ReadTheme();
            if (theme == 0)
            {
                torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetLightColorMode(0);
            }
            else if (theme == 1)
            {
                torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetLightColorMode(1);
            }
            torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIconSpace(15);
            // -1 matches no band, so the UpdateTaskbar call below always sends an icon after a
            // reconfigure.
            LogoState = -1;
            // The slots are filled while lockObj is still held, since lock is re-entrant on this
            // thread. On a first open they are filled before the window is opened.
            UpdateTaskbar();
            if (IsCloseTaskBar) { torveNex.Hardware.Taskbar.TaskbarAPI.TB_OpenTaskbarWindow();IsCloseTaskBar = false; }
            UpdateTimer.Start();
            SpaceUpdTimer.Start();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; UpdateTaskbar takes lockObj, so it cannot interleave with
        /// the subscription writing the strings.
        /// </summary>
        public void UpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            UpdateTaskbar();
        }

        /// <summary>
        /// Writes the current icon and texts to the native slots and returns true only when this
        /// call sent a new icon. It returns false without doing anything while disabled. CPU width
        /// is 160 for English and 170 for any other language.
        /// </summary>
        private bool UpdateTaskbar()
        {
            lock (lockObj)
            {
            if (!IsEnable)
            {
                return false;
            }
            if (_languageManager.CurrentLanguage == "en") { CPUWidth = 160; GPUWidth = 160; } else { CPUWidth = 170; GPUWidth = 160; }
            if (MemTempFlag) { MemWidth = 150; } else { MemWidth = 110; }
            bool SetIconFlag = false;
            // Icon bands: both temperatures at or below 50 gives normal; either above 75 gives
            // warn; otherwise heat, so with CPU at 60 and GPU at 80 the warn icon wins. The
            // sub-branches inside each band all set the same icon.
            // Temperatures still count when their reading is hidden; they stay 0 until the first
            // reading arrives.
            if (GPUTemp <= 50 && CPUTemp <= 50)
            {
                if (GPUTemp <= 50 && CPUTemp <= 50 && MonitorGPU && MonitorCPU)
                {
                    if (LogoState != 0)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarNormalURI, 20);
                        SetIconFlag = true;
                    }
                }
                else if (GPUTemp <= 50 && MonitorGPU && !MonitorCPU)
                {
                    if (LogoState != 0)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarNormalURI, 20);
                        SetIconFlag = true;
                    }
                }
                else if (CPUTemp <= 50 && MonitorCPU && !MonitorGPU)
                {
                    if (LogoState != 0)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarNormalURI, 20);
                        SetIconFlag = true;
                    }
                }
                else
                {
                    if (LogoState != 0)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarNormalURI, 20);
                        SetIconFlag = true;
                    }
                }
                // Recording the band means later ticks in the same band send no icon; a move from
                // band 0 to 1 sends the heat icon once, then nothing until the band changes again.
                LogoState = 0;
            }
            else if (GPUTemp <= 75 && CPUTemp <= 75)
            {
                
                // && binds tighter than ||, so this reads as a GPU heat check OR (a CPU heat check
                // AND both monitors on).
                if ((GPUTemp > 50 && GPUTemp <= 75) ||(CPUTemp > 50 && CPUTemp <= 75) && MonitorGPU && MonitorCPU)
                {
                    if (LogoState != 1)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarHeatURI, 20);
                        SetIconFlag = true;
                    }
                }
                else if (GPUTemp > 50 && GPUTemp <= 75 && CPUTemp > 50 && CPUTemp <= 75 && MonitorGPU && !MonitorCPU)
                {
                    if (LogoState != 1)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarHeatURI, 20);
                        SetIconFlag = true;
                    }
                }
                else if (GPUTemp > 50 && GPUTemp <= 75 && CPUTemp > 50 && CPUTemp <= 75 && !MonitorGPU)
                {
                    if (LogoState != 1)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarHeatURI, 20);
                        SetIconFlag = true;
                    }
                }
                else
                {
                    if (LogoState != 1)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarHeatURI, 20);
                        SetIconFlag = true;
                    }
                }
                LogoState = 1;
            }
            else if(GPUTemp > 75 || CPUTemp > 75)
            {
                if (GPUTemp > 75 && CPUTemp > 75 && MonitorGPU && MonitorCPU)
                {
                    if (LogoState != 2)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarWarnURI, 20);
                        SetIconFlag = true;
                    }
                }
                else if (GPUTemp > 75 && MonitorGPU && !MonitorCPU)
                {
                    if (LogoState != 2)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarWarnURI, 20);
                        SetIconFlag = true;
                    }
                }
                else if (CPUTemp > 75 && MonitorCPU && !MonitorGPU)
                {
                    if (LogoState != 2)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarWarnURI, 20);
                        SetIconFlag = true;
                    }
                }
                else
                {
                    if (LogoState != 2)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetIcon(StarWarnURI, 20);
                        SetIconFlag = true;
                    }
                }
                LogoState = 2;
            }

            // SetFlag starts false on every call, so the width blocks below always run and the
            // widths are resent every tick.
            bool SetFlag = false;

            // With all four readings, slots 0 to 3 are CPU, GPU, memory and network in that fixed
            // order.
            if (ItemCount == 4)
            {
                torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(0, CPUData);
                torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(1, GPUData);
                torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(2, MEMData);
                torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(3, NETData);
                if (!SetFlag)
                {
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(0, CPUWidth);
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(1, GPUWidth);
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(2, MemWidth);
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(3, NetWidth);

                    SetFlag = true;
                }
            }

            // With one reading, slot 0 takes the first enabled one in the order CPU, GPU, memory,
            // network.
            if (ItemCount == 1)
            {
                if (MonitorCPU)
                {
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(0, CPUData);
                }
                else if (MonitorGPU)
                {
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(0, GPUData);
                }
                else if (MonitorMEM)
                {
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(0, MEMData);
                }
                else if (MonitorNET)
                {
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(0, NETData);
                }

                if (!SetFlag)
                {
                    if (MonitorCPU)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(0, CPUWidth);
                    }
                    else if (MonitorGPU)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(0, GPUWidth);
                    }
                    else if (MonitorMEM)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(0, MemWidth);
                    }
                    else if (MonitorNET)
                    {
                        torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(0, NetWidth);
                    }

                    SetFlag = true;
                }
            }

            // With two or three readings, the slots are packed in the order CPU, GPU, memory,
            // network: each disabled reading shifts every later reading down by one. For example,
            // with GPU and network only, GPU goes to slot 0 and network to slot 1.
            if (ItemCount < 4 && ItemCount > 1)
            {
                int ShowNetLabel = 3;
                int ShowMemLabel = 2;
                int ShowGpuLabel = 1;
                int ShowCpuLabel = 0;
                if (!MonitorCPU)
                {
                    ShowNetLabel--;
                    ShowMemLabel--;
                    ShowGpuLabel--;
                }
                else
                {
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(ShowCpuLabel, CPUData);
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(ShowCpuLabel, CPUWidth); ;
                }

                if (!MonitorGPU)
                {
                    ShowNetLabel--;
                    ShowMemLabel--;
                }
                else
                {
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(ShowGpuLabel, GPUData);
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(ShowGpuLabel, GPUWidth); ;
                }

                if (!MonitorMEM)
                {
                    ShowNetLabel--;
                }
                else
                {
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(ShowMemLabel, MEMData);
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(ShowMemLabel, MemWidth); ;
                }

                if (MonitorNET)
                {
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemText(ShowNetLabel, NETData);
                    torveNex.Hardware.Taskbar.TaskbarAPI.TB_SetItemWidth(ShowNetLabel, NetWidth); ;
                }
            }

            if (SetIconFlag){ return true; }
            return false;
            }
        }

        public void InitUIEffet()
        {
        }

        /// <summary>
        /// Called after the user changes a setting: it saves the flags first, then reapplies them
        /// with checks active, so turning IsEnable off closes the window.
        /// </summary>
        public void MonitorChanged()
        {
            ConfigSave();
            Enable();
        }

        /// <summary>
        /// Copies the saved flags into the properties and reports whether the taskbar is open;
        /// IsEnable is set last, after the reading flags.
        /// </summary>
        private void ConfigInit()
        {
            MonitorCPU = _taskbarMonitorConfig.Config.IsLoadCPU;
            MonitorGPU = _taskbarMonitorConfig.Config.IsLoadGPU;
            MonitorMEM = _taskbarMonitorConfig.Config.IsLoadMEM;
            MonitorNET = _taskbarMonitorConfig.Config.IsLoadNET;
            IsEnable = _taskbarMonitorConfig.Config.IsEnable;

            monitorController.UpdateInput("IsTaskbarOpen", IsEnable);
        }

        /// <summary>
        /// Writes the current flags back into the config object and saves it before reporting the
        /// open state to the controller.
        /// </summary>
        private void ConfigSave()
        {
            _taskbarMonitorConfig.Config.IsLoadGPU = MonitorGPU;
            _taskbarMonitorConfig.Config.IsLoadCPU = MonitorCPU;
            _taskbarMonitorConfig.Config.IsLoadMEM = MonitorMEM;
            _taskbarMonitorConfig.Config.IsLoadNET = MonitorNET;
            _taskbarMonitorConfig.Config.IsEnable = IsEnable;

            _taskbarMonitorConfig.SaveConfig();
            monitorController.UpdateInput("IsTaskbarOpen", IsEnable);
        }
        /// <summary>
        /// Reads SystemUsesLightTheme from the current user's Personalize key: "1" gives 1 and "0"
        /// gives 0. A missing key or value, any other value, or a registry exception all fall
        /// through to 0.
        /// </summary>
        private int ReadTheme()
        {
            try
            {
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize"))
                if (registryKey != null)
                {
                    object value = registryKey.GetValue("SystemUsesLightTheme");
                    if (value != null)
                    {
                        if (value.ToString() == "1")
                        {
                            return 1;
                        }
                        else if (value.ToString() == "0")
                        {
                            return 0;
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
            return 0;

        }
    }
}
