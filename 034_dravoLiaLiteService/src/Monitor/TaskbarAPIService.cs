/*
 * Drives a taskbar strip of up to four readings (CPU, GPU, memory, network) from a hardware
 * observable and a saved config. The constructor subscribes to hardware updates, and each
 * notification rewrites four cached text strings plus the latest CPU and GPU temperatures. A
 * one-second timer then pushes those strings, item widths and a temperature-tier icon through
 * TaskbarAPI, and a half-second timer keeps calling TB_AdjustTaskbarWindowPos. Init loads the item
 * flags and enabled state from config before calling Enable, while ItemChanged sets the flags,
 * saves them and re-runs Enable with its checks. The flag and text fields are shared between the
 * observable callback, both timer callbacks and the public methods.
 */
using torveNex.Contracts;
using torveNex.Contracts.Hardware;
using torveNex.ConfigManager;
using torveNex.Hardware.Taskbar;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Timers;

namespace dravoLia.Lite.Service.Monitor
{
    public class TaskbarAPIService : ITaskbarAPIService
    {
        private bool IsInit = false;
        private bool IsEnable = false;
        private bool MonitorCPU = false;
        private bool MonitorGPU = false;
        private bool MonitorMEM = false;
        private bool MonitorNET = false;
        /// <summary>
        /// Latest temperatures, kept across notifications; they stay 0 until the first reading
        /// arrives, which puts the icon in the lowest tier.
        /// </summary>
        private double CPUTemp;
        private double GPUTemp;
        /// <summary>
        /// True while the strip window is closed, so Enable calls TB_OpenTaskbarWindow only on the
        /// first enable after a close, not on every call.
        /// </summary>
        bool IsCloseTaskBar = true;
        object lockObj = new object();

        /// <summary>
        /// Placeholder texts shown until the subscription writes the first reading for each item.
        /// </summary>
        string CPUData = "CPU Loading......";
        string GPUData = "GPU Loading......";
        string MEMData = "MEM Loading......";
        string NETData = "NET Loading......";

        /// <summary>
        /// Widths passed to TB_SetItemWidth; UpdateTaskbar overwrites the CPU, GPU and memory
        /// widths on every tick from Lang and MemTempFlag, so only NetWidth keeps its initial
        /// value.
        /// </summary>
        int CPUWidth = 160;
        int GPUWidth = 160;
        int MemWidth = 150;
        int NetWidth = 140;

        /// <summary>
        /// Icon tier last sent: 0 normal, 1 heat, 2 warn. A value of -1 matches no tier's guard, so
        /// the next UpdateTaskbar sends an icon whatever the temperature; Enable resets it to -1
        /// for that reason.
        /// </summary>
        int LogoState = -1;
        /// <summary>
        /// Number of selected items, counted in Enable; UpdateTaskbar picks its layout from it (4,
        /// 1, or 2 to 3).
        /// </summary>
        int ItemCount = 0;

        // 是否显示内存温度
        bool MemTempFlag = true;

        /// <summary>
        /// Label prefixes keyed "CPU", "GPU", "MEM", "NET". SetLangText can replace the whole
        /// dictionary, so any replacement must keep these four keys or the lookups throw
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<string, string> LangText = new Dictionary<string, string> { { "CPU", "" }, { "GPU", "" }, { "MEM", "" }, { "NET", "" } };

        string Lang;

        /// <summary>
        /// Icon paths are fixed when the object is built, from whatever the process working
        /// directory is at that moment; a later directory change does not move them.
        /// </summary>
        string StarNormalURI = $"{Directory.GetCurrentDirectory()}\\Resource\\Taskbar\\star_normal.png";
        string StarHeatURI = $"{Directory.GetCurrentDirectory()}\\Resource\\Taskbar\\star_heat.png";
        string StarWarnURI = $"{Directory.GetCurrentDirectory()}\\Resource\\Taskbar\\star_warn.png";

        /// <summary>
        /// Divisors 1024 and 1024×1024 used to scale the memory and network readings; see the
        /// traces in the subscription and GetNetSpeed.
        /// </summary>
        private const double MB = 1024;
        private const double GB = 1048576;

        private System.Timers.Timer UpdateTimer { get; set; }
        private System.Timers.Timer SpaceUpdTimer { get; set; }

        enum NetUnit { KB, MB, GB }

        private readonly IHardwareMonitor _hardwareMonitor;
        private readonly IConfigManager<TaskbarMonitorConfig> _taskbarMonitorConfig;

        /// <summary>
        /// Timers are created here but not started (Enable starts them), labels come from config,
        /// then the subscription is registered. Nothing is displayed until Init or Open runs.
        /// </summary>
        public TaskbarAPIService(IHardwareMonitor hardwareMonitor, IConfigManager<TaskbarMonitorConfig> taskbarMonitorConfig)
        {
            _hardwareMonitor = hardwareMonitor;
            _taskbarMonitorConfig = taskbarMonitorConfig;

            UpdateTimer = new Timer(1000);
            UpdateTimer.Elapsed += UpdateTimer_Elapsed;

            SpaceUpdTimer = new Timer(500);
            SpaceUpdTimer.Elapsed += SpaceUpdTimer_Elapsed;

            LangText["CPU"] = _taskbarMonitorConfig.Config.CPUText;
            LangText["GPU"] = _taskbarMonitorConfig.Config.GPUText;
            LangText["MEM"] = _taskbarMonitorConfig.Config.MEMText;
            LangText["NET"] = _taskbarMonitorConfig.Config.NETText;

            // Without an observable nothing subscribes, so the four texts stay at their Loading
            // placeholders and both temperatures stay at 0.
            if (_hardwareMonitor.HardwareInfoObservable != null)
            {
                lock (lockObj)
                {
                    // Each notification rebuilds only the strings for items whose flag is set, so
                    // a deselected item keeps its last text. While IsEnable is false the handler
                    // returns at once and leaves every string unchanged.
                    _hardwareMonitor.HardwareInfoObservable.Subscribe(p =>
                    {
                        if (!IsEnable)
                        {
                            return;
                        }

                        lock (lockObj)
                        try
                        {
                            if (MonitorCPU && p.CPULoadInfo != null)
                            {
                                // The clock is divided by 1000 and rounded to two places, so a
                                // CoreClockValue of 3600 gives "P3.6GHz"; temperature and load
                                // round to whole numbers.
                                CPUData = $"{LangText["CPU"]} P{Math.Round(p.CPULoadInfo.CoreClockValue / 1000, 2)}GHz {Math.Round(p.CPULoadInfo.CoreTemp, 0)}℃ {Math.Round(p.CPULoadInfo.Load, 0)}%";
                                CPUTemp = p.CPULoadInfo.CoreTemp;
                            }

                            if (MonitorGPU)
                            {
                                // Only the first GPU in the list is shown; a null or empty list
                                // leaves GPUData and GPUTemp at their previous values.
                                var GPUInfo = p.GPULoadInfo?.FirstOrDefault();
                                if (GPUInfo != null)
                                {
                                    GPUData = $"{LangText["GPU"]} {Math.Round(GPUInfo.CoreClockValue, 0)}MHz {Math.Round(GPUInfo.CoreTemp, 0)}℃ {Math.Round(GPUInfo.Load, 0)}%";
                                    GPUTemp = GPUInfo.CoreTemp;
                                }
                            }

                            if (MonitorMEM && p.DRAMLoadInfo != null)
                            {
                                // A temperature of 0 or below is taken as no sensor: the text
                                // drops the ℃ part and MemTempFlag goes false, which UpdateTaskbar
                                // uses to narrow the memory item from 150 to 110.
                                if (p.DRAMLoadInfo.Temp > 0)
                                {
                                    // UsedMemory is divided by 1024 and rounded to one place, so
                                    // 8192 shows as "8GB" and 12800 as "12.5GB".
                                    MEMData = $"{LangText["MEM"]} {Math.Round(p.DRAMLoadInfo.UsedMemory / MB, 1)}GB {Math.Round(p.DRAMLoadInfo.Temp, 0)}℃ {Math.Round(p.DRAMLoadInfo.Load, 0)}%";
                                    MemTempFlag = true;
                                }
                                else
                                {
                                    MEMData = $"{LangText["MEM"]} {Math.Round(p.DRAMLoadInfo.UsedMemory / MB, 1)}GB {Math.Round(p.DRAMLoadInfo.Load, 0)}%";
                                    MemTempFlag = false;
                                }
                            }

                            // The network text is rebuilt on every notification while enabled,
                            // whatever MonitorNET holds. Because it comes last, a null
                            // NetwrokLoadInfo throws here after the CPU, GPU and memory strings
                            // are already updated, and the catch below drops only the network
                            // update.
                            double UpSpeed = p.NetwrokLoadInfo.UploadSpeed;
                            double DownSpeed = p.NetwrokLoadInfo.DownloadSpeed;
                            // GetNetSpeed rescales the value in place through ref and returns the
                            // unit, whose enum name (KB, MB or GB) becomes the suffix text.
                            string down_unit = GetNetSpeed(ref DownSpeed, true).ToString();
                            string up_unit = GetNetSpeed(ref UpSpeed, true).ToString();
                            NETData = $"{LangText["NET"]} ↓ {DownSpeed}{down_unit} ↑ {UpSpeed}{up_unit}";
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Forces the strip on by skipping Enable's checks. IsEnable is not changed, so if it is
        /// false the timers run but UpdateTaskbar and the subscription return at once.
        /// </summary>
        public void Open()
        {
            Enable(true);
        }

        /// <summary>
        /// Stops only the position timer and closes the window; UpdateTimer keeps firing.
        /// IsCloseTaskBar is set so the next Enable reopens the window.
        /// </summary>
        public void Close()
        {
            SpaceUpdTimer.Stop();
            TaskbarAPI.TB_CloseTaskbarWindow();
            TaskbarAPI.TB_AdjustTaskbarWindowPos();
            IsCloseTaskBar = true;
        }

        /// <summary>
        /// Config must be loaded before Enable so the item flags and IsEnable it uses come from
        /// saved settings; Enable runs with checks skipped, and only when the saved state is
        /// enabled.
        /// </summary>
        public void Init()
        {
            ConfigInit();
            if (_taskbarMonitorConfig.Config.IsEnable)
            {
                Enable(true);
            }
        }

        /// <summary>
        /// Takes effect on the next UpdateTaskbar tick, where "en" gives the CPU item width 160 and
        /// any other value 170; ConfigSave stores it, but ConfigInit does not read it back.
        /// </summary>
        public void SetLang(string lang)
        {
            Lang = lang;
        }

        /// <summary>
        /// items must hold the keys "CPU", "GPU", "MEM" and "NET", or the indexer throws before
        /// anything is saved. The flags are saved first, then Enable runs with its checks, so open
        /// false closes the strip and so does an empty selection.
        /// </summary>
        public void ItemChanged(Dictionary<string, bool> items, bool open)
        {
            lock (lockObj)
            {
            IsEnable = open;
            MonitorCPU = items["CPU"];
            MonitorGPU = items["GPU"];
            MonitorMEM = items["MEM"];
            MonitorNET = items["NET"];

            ConfigSave();
            Enable();
            }
        }

        /// <summary>
        /// Replaces the dictionary reference, not its entries. The new labels appear from the next
        /// hardware notification, and ConfigSave persists them on the next ItemChanged.
        /// </summary>
        public void SetLangText(Dictionary<string, string> langText)
        {
            LangText = langText;
        }

        /// <summary>
        /// Runs every 500 ms on a timer thread and, while enabled, calls TB_AdjustTaskbarWindowPos
        /// each time, twice a second.
        /// </summary>
        private void SpaceUpdTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (IsEnable)
            {
                TaskbarAPI.TB_AdjustTaskbarWindowPos();
            }
        }

        /// <summary>
        /// With skipCondition true (Open, Init) it goes straight to showing the strip; with false
        /// (ItemChanged) it first closes the strip when disabled or when no item is selected.
        /// </summary>
        private void Enable(bool skipCondition = false)
        {
            lock (lockObj)
            {
            if (!skipCondition)
            {
                if (!IsEnable)
                {
                    UpdateTimer.Stop();
                    TaskbarAPI.TB_CloseTaskbarWindow();
                    TaskbarAPI.TB_AdjustTaskbarWindowPos();
                    SpaceUpdTimer.Stop();
                    IsCloseTaskBar = true;
                    return;
                }
                else if (!MonitorGPU && !MonitorCPU && !MonitorMEM && !MonitorNET)
                {
                    TaskbarAPI.TB_CloseTaskbarWindow();
                    TaskbarAPI.TB_AdjustTaskbarWindowPos();
                    SpaceUpdTimer.Stop();
                    IsCloseTaskBar = true;
                    return;
                }
            }

            // With skipCondition true and nothing selected the count is 0, and UpdateTaskbar then
            // matches no layout branch and sets no item text.
            ItemCount = 0;
            if (MonitorCPU) ItemCount++;
            if (MonitorMEM) ItemCount++;
            if (MonitorGPU) ItemCount++;
            if (MonitorNET) ItemCount++;

            TaskbarAPI.TB_SetItemNum(ItemCount);
            // The theme is read only here, so a light or dark switch made while the strip is open
            // is applied on the next Enable call; ReadTheme only returns 0 or 1.
            int theme = ReadTheme();
            if (theme == 0)
            {
                TaskbarAPI.TB_SetLightColorMode(0);
            }
            else if (theme == 1)
            {
                TaskbarAPI.TB_SetLightColorMode(1);
            }
            TaskbarAPI.TB_SetIconSpace(15);
            // Resetting LogoState makes the next UpdateTaskbar send the icon again. Calling
            // UpdateTaskbar before opening the window gives the strip content at once instead of a
            // second later from the timer.
            LogoState = -1;
            UpdateTaskbar();

            if (IsCloseTaskBar)
            {
                TaskbarAPI.TB_OpenTaskbarWindow();
                IsCloseTaskBar = false;
            }

            // Start on an already running System.Timers.Timer just keeps it enabled, so repeated
            // Enable calls do not stack timers.
            UpdateTimer.Start();
            SpaceUpdTimer.Start();
            }
        }

        private void UpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            UpdateTaskbar();
        }

        /// <summary>
        /// Called from Enable and every second from UpdateTimer, it only reads the cached strings
        /// and temperatures that the subscription writes. It returns true only when it sent a new
        /// icon during this call.
        /// </summary>
        private bool UpdateTaskbar()
        {
            lock (lockObj)
            {
                if (!IsEnable)
                {
                    return false;
                }

                // Widths are recomputed on every call, so SetLang or a change in memory sensor
                // presence shows on the next tick.
                if (Lang == "en")
                {
                    CPUWidth = 160;
                    GPUWidth = 160;
                }
                else
                {
                    CPUWidth = 170;
                    GPUWidth = 160;
                }

                if (MemTempFlag)
                {
                    MemWidth = 150;
                }
                else
                {
                    MemWidth = 110;
                }

                //reset icon
                bool iconflag = false;
                // The outer tests alone choose the tier, checked in order: both temperatures at or
                // below 50 give normal, else both at or below 75 give heat, else warn. Every inner
                // branch sends that tier's image, so CPU 80 with GPU 60 gives warn. A deselected
                // item's temperature still counts, at its last value or 0.
                if (GPUTemp <= 50 && CPUTemp <= 50)
                {
                    if (GPUTemp <= 50 && CPUTemp <= 50 && MonitorGPU && MonitorCPU)
                    {
                        // While already in the normal tier this guard skips TB_SetIcon, so the
                        // image is sent once per change rather than every second.
                        if (LogoState != 0)
                        {
                            TaskbarAPI.TB_SetIcon(StarNormalURI, 20);
                            iconflag = true;
                        }
                    }
                    else if (GPUTemp <= 50 && MonitorGPU && !MonitorCPU)
                    {
                        if (LogoState != 0)
                        {
                            TaskbarAPI.TB_SetIcon(StarNormalURI, 20);
                            iconflag = true;
                        }
                    }
                    else if (CPUTemp <= 50 && MonitorCPU && !MonitorGPU)
                    {
                        if (LogoState != 0)
                        {
                            TaskbarAPI.TB_SetIcon(StarNormalURI, 20);
                            iconflag = true;
                        }
                    }
                    else
                    {
                        if (LogoState != 0)
                        {
                            TaskbarAPI.TB_SetIcon(StarNormalURI, 20);
                            iconflag = true;
                        }
                    }
                    LogoState = 0;
                }
                else if (GPUTemp <= 75 && CPUTemp <= 75)
                {
                    if ((GPUTemp > 50 && GPUTemp <= 75) || (CPUTemp > 50 && CPUTemp <= 75) && MonitorGPU && MonitorCPU)
                    {
                        if (LogoState != 1)
                        {
                            TaskbarAPI.TB_SetIcon(StarHeatURI, 20);
                            iconflag = true;
                        }
                    }
                    else if ((GPUTemp > 50 && GPUTemp <= 75) && (CPUTemp > 50 && CPUTemp <= 75) && MonitorGPU && !MonitorCPU)
                    {
                        if (LogoState != 1)
                        {
                            TaskbarAPI.TB_SetIcon(StarHeatURI, 20);
                            iconflag = true;
                        }
                    }
                    else if ((GPUTemp > 50 && GPUTemp <= 75) && (CPUTemp > 50 && CPUTemp <= 75) && !MonitorGPU)
                    {
                        if (LogoState != 1)
                        {
                            TaskbarAPI.TB_SetIcon(StarHeatURI, 20);
                            iconflag = true;
                        }
                    }
                    else
                    {
                        if (LogoState != 1)
                        {
                            TaskbarAPI.TB_SetIcon(StarHeatURI, 20);
                            iconflag = true;
                        }
                    }
                    LogoState = 1;
                }
                else if (GPUTemp > 75 || CPUTemp > 75)
                {
                    if (GPUTemp > 75 && CPUTemp > 75 && MonitorGPU && MonitorCPU)
                    {
                        if (LogoState != 2)
                        {
                            TaskbarAPI.TB_SetIcon(StarWarnURI, 20);
                            iconflag = true;
                        }
                    }
                    else if (GPUTemp > 75 && MonitorGPU && !MonitorCPU)
                    {
                        if (LogoState != 2)
                        {
                            TaskbarAPI.TB_SetIcon(StarWarnURI, 20);
                            iconflag = true;
                        }
                    }
                    else if (CPUTemp > 75 && MonitorCPU && !MonitorGPU)
                    {
                        if (LogoState != 2)
                        {
                            TaskbarAPI.TB_SetIcon(StarWarnURI, 20);
                            iconflag = true;
                        }
                    }
                    else
                    {
                        if (LogoState != 2)
                        {
                            TaskbarAPI.TB_SetIcon(StarWarnURI, 20);
                            iconflag = true;
                        }
                    }
                    LogoState = 2;
                }

                bool widthsSet = false;
                // With all four selected, the slots are fixed: 0 CPU, 1 GPU, 2 MEM, 3 NET.
                if (ItemCount == 4)
                {
                    TaskbarAPI.TB_SetItemText(0, CPUData);
                    TaskbarAPI.TB_SetItemText(1, GPUData);
                    TaskbarAPI.TB_SetItemText(2, MEMData);
                    TaskbarAPI.TB_SetItemText(3, NETData);

                    if (!widthsSet)
                    {
                        TaskbarAPI.TB_SetItemWidth(0, CPUWidth);
                        TaskbarAPI.TB_SetItemWidth(1, GPUWidth);
                        TaskbarAPI.TB_SetItemWidth(2, MemWidth);
                        TaskbarAPI.TB_SetItemWidth(3, NetWidth);
                        widthsSet = true;
                    }
                }
                else if (ItemCount == 1)
                {
                    // With one item, slot 0 takes whichever flag is set, tested in the order CPU,
                    // GPU, MEM, NET.
                    if (MonitorCPU)
                    {
                        TaskbarAPI.TB_SetItemText(0, CPUData);
                    }
                    else if (MonitorGPU)
                    {
                        TaskbarAPI.TB_SetItemText(0, GPUData);
                    }
                    else if (MonitorMEM)
                    {
                        TaskbarAPI.TB_SetItemText(0, MEMData);
                    }
                    else if (MonitorNET)
                    {
                        TaskbarAPI.TB_SetItemText(0, NETData);
                    }

                    if (!widthsSet)
                    {
                        if (MonitorCPU)
                        {
                            TaskbarAPI.TB_SetItemWidth(0, CPUWidth);
                        }
                        else if (MonitorGPU)
                        {
                            TaskbarAPI.TB_SetItemWidth(0, GPUWidth);
                        }
                        else if (MonitorMEM)
                        {
                            TaskbarAPI.TB_SetItemWidth(0, MemWidth);
                        }
                        else if (MonitorNET)
                        {
                            TaskbarAPI.TB_SetItemWidth(0, NetWidth);
                        }
                        widthsSet = true;
                    }
                }
                else if (ItemCount < 4 && ItemCount > 1)
                {
                    // Two or three items are packed left in CPU, GPU, MEM, NET order by shifting
                    // later indexes down for each missing item. With only MEM and NET, the missing
                    // CPU moves net, mem and gpu to 2, 1 and 0, and the missing GPU moves net and
                    // mem to 1 and 0, so MEM goes in slot 0 and NET in slot 1.
                    int netindex = 3;
                    int memindex = 2;
                    int gpuindex = 1;
                    int cpuindex = 0;
                    if (!MonitorCPU)
                    {
                        netindex--;
                        memindex--;
                        gpuindex--;
                    }
                    else
                    {
                        TaskbarAPI.TB_SetItemText(cpuindex, CPUData);
                        TaskbarAPI.TB_SetItemWidth(cpuindex, CPUWidth);
                    }

                    if (!MonitorGPU)
                    {
                        netindex--;
                        memindex--;
                    }
                    else
                    {
                        TaskbarAPI.TB_SetItemText(gpuindex, GPUData);
                        TaskbarAPI.TB_SetItemWidth(gpuindex, GPUWidth);
                    }

                    if (!MonitorMEM)
                    {
                        netindex--;
                    }
                    else
                    {
                        TaskbarAPI.TB_SetItemText(memindex, MEMData);
                        TaskbarAPI.TB_SetItemWidth(memindex, MemWidth);
                    }

                    if (MonitorNET)
                    {
                        TaskbarAPI.TB_SetItemText(netindex, NETData);
                        TaskbarAPI.TB_SetItemWidth(netindex, NetWidth);
                    }
                }

                if (iconflag)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// A value strictly between 1024 and 1048576 is divided by 1024 and labelled MB, so 2048
        /// gives 2 MB. A value of 1048576 or above is divided by 1048576 and labelled GB, so 3145728
        /// gives 3 GB. Results are rounded to one place, and anything else falls through to the
        /// last branch.
        /// </summary>
        private NetUnit GetNetSpeed(ref double speed, bool down)
        {
            if (speed > MB && speed < GB)
            {
                speed = Math.Round(speed / MB, 1);
                return NetUnit.MB;
            }
            else if (speed >= GB)
            {
                speed = Math.Round(speed / GB, 1);
                return NetUnit.GB;
            }
            else
            {
                speed = Math.Round(speed, 1);
                return NetUnit.KB;
            }
        }

        /// <summary>
        /// Copies the in-memory state into the config object and writes it with SaveConfig. It is
        /// called only from ItemChanged, after the flags are set, so what is saved matches what
        /// Enable is about to show.
        /// </summary>
        private void ConfigSave()
        {
            _taskbarMonitorConfig.Config.IsLoadGPU = MonitorGPU;
            _taskbarMonitorConfig.Config.IsLoadCPU = MonitorCPU;
            _taskbarMonitorConfig.Config.IsLoadMEM = MonitorMEM;
            _taskbarMonitorConfig.Config.IsLoadNET = MonitorNET;

            _taskbarMonitorConfig.Config.IsEnable = IsEnable;
            _taskbarMonitorConfig.Config.Lang = Lang;

            _taskbarMonitorConfig.Config.CPUText = LangText["CPU"];
            _taskbarMonitorConfig.Config.GPUText = LangText["GPU"];
            _taskbarMonitorConfig.Config.MEMText = LangText["MEM"];
            _taskbarMonitorConfig.Config.NETText = LangText["NET"];

            _taskbarMonitorConfig.SaveConfig();
        }

        /// <summary>
        /// Restores only the item flags and IsEnable; the labels are read in the constructor, and
        /// Lang stays as SetLang left it.
        /// </summary>
        private void ConfigInit()
        {
            MonitorCPU = _taskbarMonitorConfig.Config.IsLoadCPU;
            MonitorGPU = _taskbarMonitorConfig.Config.IsLoadGPU;
            MonitorMEM = _taskbarMonitorConfig.Config.IsLoadMEM;
            MonitorNET = _taskbarMonitorConfig.Config.IsLoadNET;

            IsEnable = _taskbarMonitorConfig.Config.IsEnable;
        }

        /// <summary>
        /// Returns 1 only when the current user's Personalize key has SystemUsesLightTheme equal to
        /// "1" (a DWORD of 1 turns into "1" through ToString). A "0", any other value, a missing
        /// key or value, or an exception while reading the registry all give 0.
        /// </summary>
        private int ReadTheme()
        {
            try	//没有主题时读取为空，此时已经自己设置好了背景但是读取不到主题参数，所以简单处理为默认背景为深色。
            {
                using (RegistryKey keyWord = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize"))
                if (keyWord != null)
                {
                    object value = keyWord.GetValue("SystemUsesLightTheme");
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
            catch (Exception)
            {
            }
            return 0;

        }
    }
}
