/*
 * A Stylet screen that turns hardware and network monitor streams into bindable strings and
 * numbers for a system information view. The constructor subscribes five handlers and reads DIMM
 * speeds once, and all five subscriptions are disposed together when Closed is raised. The DRAM,
 * CPU and fan handlers post their updates through Execute.OnUIThread, and the CPU and GPU handlers
 * act only on every third notification. NetInfo, CPULoadInfo and GPULoadInfos keep the same
 * objects and have their members overwritten, so their change notifications come from those
 * binding models rather than from the setters here.
 */
using torveNex.App.BindingModels;
using torveNex.Contracts.Hardware;
using torveNex.Hardware;
using torveNex.App.Hardware;
using Microsoft.Win32;
using Panuon.UI.Silver;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace torveNex.App.ViewModels {
    public class SystemInfoViewModel : Screen {
        public NetInfoBindingModel NetInfo
        {
            get
            {
                return this.netInfo;
            }
            private set
            {
                if (object.Equals(netInfo, value))
                {
                    return;
                }
                this.netInfo = value;
                OnPropertyChanged(nameof(NetInfo));
            }
        }
        private NetInfoBindingModel netInfo = new NetInfoBindingModel();

        public string[] DIMMs
        {
            get
            {
                return this.dIMMs;
            }
            private set
            {
                // object.Equals on arrays compares references, so only a different array instance
                // raises the notification; LoadDRAMInfo writes elements in place and bypasses this
                // setter.
                if (object.Equals(DIMMs, value))
                {
                    return;
                }
                this.dIMMs = value;
                OnPropertyChanged(nameof(DIMMs));
            }
        }
        /// <summary>
        /// Four slots, indexed by the last digit of a module's tag; a slot with no matching module
        /// keeps "N/A".
        /// </summary>
        private string[] dIMMs = new string[] { "N/A", "N/A", "N/A", "N/A" };

        public string UsedMemory
        {
            get
            {
                return this.usedMemory;
            }
            private set
            {
                if (string.Equals(usedMemory, value, StringComparison.Ordinal))
                {
                    return;
                }

                usedMemory = value;

                OnPropertyChanged(nameof(UsedMemory));
            }
        }
        /// <summary>
        /// Holds the used memory in GB as text without a unit, e.g. "8.0".
        /// </summary>
        private string usedMemory = "0";

        public string TotalMemory
        {
            get
            {
                return this.totalMemory;
            }
            private set
            {
                if (string.Equals(totalMemory, value, StringComparison.Ordinal))
                {
                    return;
                }

                totalMemory = value;

                OnPropertyChanged(nameof(TotalMemory));
            }
        }
        private string totalMemory = "0";

        public int DramLoad
        {
            get
            {
                return this.dramLoad;
            }
            private set
            {
                if (dramLoad != value)
                {
                    dramLoad = value;
                    OnPropertyChanged(nameof(DramLoad));
                }
            }
        }
        /// <summary>
        /// Percentage of memory in use, truncated to a whole number by DRAMLoadEventHandler.
        /// </summary>
        private int dramLoad;

        public CPULoadInfoBindingModel CPULoadInfo
        {
            get
            {
                return this.cPULoadInfo;
            }
            private set
            {
                if (object.Equals(cPULoadInfo, value))
                {
                    return;
                }
                this.cPULoadInfo = value;
                OnPropertyChanged(nameof(CPULoadInfo));
            }
        }
        private CPULoadInfoBindingModel cPULoadInfo = new CPULoadInfoBindingModel();

        public GPULoadInfoBindingModel[] GPULoadInfos
        {
            get
            {
                return this.gPULoadInfos;
            }
            private set
            {
                if (object.Equals(GPULoadInfos, value))
                {
                    return;
                }
                this.gPULoadInfos = value;
                OnPropertyChanged(nameof(GPULoadInfos));
            }
        }
        /// <summary>
        /// Two fixed entries: only the first two GPUs reported are ever shown, and the entries are
        /// updated in place.
        /// </summary>
        private GPULoadInfoBindingModel[] gPULoadInfos = { new GPULoadInfoBindingModel(), new GPULoadInfoBindingModel() };

        public bool ShowGpuInfos
        {
            get
            {
                return this.showGpuInfos;
            }
            private set
            {
                if (showGpuInfos != value)
                {
                    showGpuInfos = value;
                    OnPropertyChanged(nameof(ShowGpuInfos));
                }
            }
        }
        /// <summary>
        /// Starts true so the first GPU panel is visible before any reading arrives; the second
        /// panel starts hidden.
        /// </summary>
        private bool showGpuInfos = true;

        public bool ShowGPUInfo2
        {
            get
            {
                return this.showGPUInfo2;
            }
            private set
            {
                if (showGPUInfo2 != value)
                {
                    showGPUInfo2 = value;
                    OnPropertyChanged(nameof(ShowGPUInfo2));
                }
            }
        }
        private bool showGPUInfo2;

        public Dictionary<string, long> SystemFanInfo
        {
            get
            {
                return this.systemFanInfo;
            }
            private set
            {
                if (object.Equals(SystemFanInfo, value))
                {
                    return;
                }
                this.systemFanInfo = value;
                OnPropertyChanged(nameof(SystemFanInfo));
            }
        }
        /// <summary>
        /// Keys are display labels such as "CPU " or "GPU " plus the fan name, with "Fan" replaced
        /// by localized text.
        /// </summary>
        private Dictionary<string, long> systemFanInfo = new Dictionary<string, long>();

        Castle.Core.Logging.ILogger logger;

        public SystemInfoViewModel(Castle.Core.Logging.ILoggerFactory logFactory,
            IHardwareMonitor hardwareMonitor,
            INetworkMonitor networkMonitor) {
            logger = logFactory.Create(GetType());

            // The returned subscriptions are kept in locals so the Closed handler can release
            // them.
            var d1 = hardwareMonitor.DRAMLoadInfoObservable.Subscribe(DRAMLoadEventHandler);
            var d2 = hardwareMonitor.CPULoadInfoObservable.Subscribe(CPULoadEventHandler);
            var d3 = hardwareMonitor.GPULoadInfosObservable.Subscribe(GPULoadEventHandler);
            var d4 = hardwareMonitor.SystemFanInfoObservable.Subscribe(SystemFanEventHandler);
            var d5 = networkMonitor.NetworkAdapterObservable.Subscribe(NetInfoEventHandler);
            Closed += (x, y) => {
                // The empty using block exists only to dispose the CompositeDisposable, which
                // disposes all five subscriptions when the block ends.
                using (new CompositeDisposable(d1, d2, d3, d4, d5)) {
                }
            };

            // DIMM speeds are read only once here, unlike the other values, which follow the
            // monitor streams.
            LoadDRAMInfo();
        }

        protected override void OnViewLoaded() {
            if (IsInited == false) {
                IsInited = true;
            }
            base.OnViewLoaded();
        }

        /// <summary>
        /// Uses Tag when present, otherwise BankLabel, and skips a module with neither. The last
        /// character picks the slot: for example, tag "DIMM 2" at speed 3200 gives DIMMs[2] =
        /// "3200MHz". Endings other than '0' to '3' are ignored, and a later module with the same
        /// ending overwrites an earlier one. An exception is logged, and slots filled before it
        /// keep their values.
        /// </summary>
        void LoadDRAMInfo() {
            try {
                foreach (var item in DRAM.GetDRAMInfos()) {
                    string tag = "";
                    if (!string.IsNullOrEmpty(item.Tag)) {
                        tag = item.Tag;
                    } else if (!string.IsNullOrEmpty(item.BankLabel)) {
                        tag = item.BankLabel;
                    } else {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(tag)) {
                        if (tag?.Last() == '0') {
                            DIMMs[0] = item.Speed.ToString() + "MHz";
                        }
                        if (tag?.Last() == '1') {
                            DIMMs[1] = item.Speed.ToString() + "MHz";
                        }
                        if (tag?.Last() == '2') {
                            DIMMs[2] = item.Speed.ToString() + "MHz";
                        }
                        if (tag?.Last() == '3') {
                            DIMMs[3] = item.Speed.ToString() + "MHz";
                        }
                    }
                }
            } catch (Exception error) {
                logger.Error(error.ToString());
            }
        }

        protected override void OnClose() {
            base.OnClose();
        }

        /// <summary>
        /// Ignores null readings. Example: used 8192 and total 16384 give UsedMemory "8.0",
        /// TotalMemory "16.0GB" and DramLoad 50.
        /// </summary>
        public void DRAMLoadEventHandler(DRAMLoadInfo loadInfo) {
            if (loadInfo != null) {
                Execute.OnUIThread(() => {
                    // the readings are in MB
                    this.UsedMemory = (loadInfo.UsedMemory / 1024).ToString("F1");
                    this.TotalMemory = (loadInfo.TotalMemory / 1024).ToString("F1") + "GB";
                    // Skips the percentage when the total is zero, which avoids dividing by zero;
                    // DramLoad then keeps its previous value.
                    if (loadInfo.TotalMemory > 0.0001) {
                        DramLoad = (int)((double)loadInfo.UsedMemory / (double)loadInfo.TotalMemory * 100);
                    }
                });
            }
        }

        /// <summary>
        /// Counts CPU notifications so that only every third one is applied.
        /// </summary>
        private int cpuChangedCount = 0;

        public void CPULoadEventHandler(CPULoadInfo loadInfo) {
            // Calls 1 and 2 return early; call 3 resets the counter and is applied, then calls 4
            // and 5 are skipped and call 6 is applied. A null reading still counts toward the
            // three.
            if (++cpuChangedCount < 3) {
                return;
            }
            cpuChangedCount = 0;
            if (loadInfo != null) {
                Execute.OnUIThread(() => {
                    // Strips the processor generation prefixes from the name; a null name stays
                    // null.
                    CPULoadInfo.Name = loadInfo.Name?.Replace("11th Gen", "").Trim();
                    CPULoadInfo.Name = CPULoadInfo.Name?.Replace("12th Gen", "").Trim();
                    CPULoadInfo.CoreClockMax = loadInfo.CoreClockMax;
                    CPULoadInfo.CoreClockValue = loadInfo.CoreClockValue;
                    // Rounds the load to a whole percent for display.
                    CPULoadInfo.Load = Math.Round(loadInfo.Load, 0);
                    CPULoadInfo.CoreTemp = loadInfo.CoreTemp;
                });
            }
        }

        private int gpuChangedCount = 0;

        /// <summary>
        /// Applies the same every-third-call throttle as the CPU handler. Only the first two
        /// entries are copied; with one GPU, ShowGPUInfo2 becomes false and entry 1 keeps its last
        /// values. An empty list hides both panels.
        /// </summary>
        public void GPULoadEventHandler(IEnumerable<GPULoadInfo> loadInfos) {
            if (++gpuChangedCount < 3) {
                return;
            }
            gpuChangedCount = 0;
            if (loadInfos != null) {
                // Materializes the sequence once so that Count and indexing do not enumerate it
                // repeatedly.
                var infos = loadInfos.ToList();
                ShowGpuInfos = infos.Count > 0;
                ShowGPUInfo2 = infos.Count > 1;
                for (int i = 0; i < 2; i++) {
                    if (i < infos.Count) {
                        GPULoadInfos[i].CoreClockMax = infos[i].CoreClockMax;
                        GPULoadInfos[i].CoreClockValue = infos[i].CoreClockValue;
                        GPULoadInfos[i].CoreTemp = infos[i].CoreTemp;
                        GPULoadInfos[i].Load = infos[i].Load;
                        GPULoadInfos[i].Name = infos[i].Name.Replace("NVIDIA GeForce", "").Trim();
                    }
                }
            }
        }

        public void SystemFanEventHandler(SystemFanInfo systemFanInfo) {
            if (systemFanInfo != null) {
                Execute.OnUIThread(() => {
                    // CPU fans are sorted by key, while GPU fans keep their source order; a
                    // missing collection becomes an empty dictionary.
                    var cpu_d = systemFanInfo.CpuFans?.OrderBy(y => y.Key).ToDictionary(xx => "CPU " + xx.Key, yy => yy.Value) ?? new Dictionary<string, long>();
                    var gpuFans = systemFanInfo.GpuFans?.ToDictionary(xx => "GPU " + xx.Key, yy => yy.Value) ?? new Dictionary<string, long>();
                    // GPU entries are placed ahead of CPU entries.
                    var dic = gpuFans.Concat(cpu_d);
                    // A new dictionary is built on every reading, so the reference-comparing
                    // setter always raises a notification.
                    SystemFanInfo = dic.ToDictionary(xx => xx.Key.Replace("Fan", Language.Monitor_BS0007), yy => yy.Value);
                });
            }
        }

        /// <summary>
        /// Picks the first adapter with nonzero upload or download traffic. If none has traffic,
        /// NetInfo is left unchanged. Network types other than Ethernet and Wireless keep the
        /// previous type label.
        /// </summary>
        public void NetInfoEventHandler(IEnumerable<INetworkAdapter> networkAdapters) {
            if (networkAdapters != null && networkAdapters.Count() > 0) {
                INetworkAdapter networkAdapter = null;
                foreach (var item in networkAdapters) {
                    if (item.DownloadSpeed > 0 || item.UploadSpeed > 0) {
                        networkAdapter = item;
                        break;
                    }
                }
                if (networkAdapter == null) {
                    return;
                }
                if (networkAdapter.NetType== NetworkInterfaceType.Ethernet) {
                    NetInfo.NetType = Language.SystemInfo_BS0009;
                } else if (networkAdapter.NetType == NetworkInterfaceType.Wireless) {
                    NetInfo.NetType = Language.SystemInfo_BS0010;
                }
                long up = networkAdapter.UploadSpeed;
                long down = networkAdapter.DownloadSpeed;

                // Scales bytes per second by binary thresholds. For example, 1536 divided by KB
                // gives "1.5" with "KB/s", and 512 stays "512.0" with "B/s". The long is divided
                // by a double constant, so fractions are kept.
                if (up < KB) {
                    NetInfo.UploadSpeed = up.ToString("F1");
                    NetInfo.UploadUnit = "B/s";
                } else if (up >= KB && up < MB) {
                    NetInfo.UploadSpeed = (up / KB).ToString("F1");
                    NetInfo.UploadUnit = "KB/s";
                } else if (up >= MB && up < GB) {
                    NetInfo.UploadSpeed = (up / MB).ToString("F1");
                    NetInfo.UploadUnit = "MB/s";
                } else {
                    NetInfo.UploadSpeed = (up / GB).ToString("F1");
                    NetInfo.UploadUnit = "GB/s";
                }

                // Uses the same scaling as the upload speed.
                if (down < KB) {
                    NetInfo.DownloadSpeed = down.ToString("F1");
                    NetInfo.DownloadUnit = "B/s";
                } else if (down >= KB && down < MB) {
                    NetInfo.DownloadSpeed = (down / KB).ToString("F1");
                    NetInfo.DownloadUnit = "KB/s";
                } else if (down >= MB && down < GB) {
                    NetInfo.DownloadSpeed = (down / MB).ToString("F1");
                    NetInfo.DownloadUnit = "MB/s";
                } else {
                    NetInfo.DownloadSpeed = (down / GB).ToString("F1");
                    NetInfo.DownloadUnit = "GB/s";
                }
            }
        }

        /// <summary>
        /// Binary multiples: 1024, 1024², 1024³.
        /// </summary>
        public const double KB = 1024.0D;

        public const double MB = 1048576.0D;

        public const double GB = 1073741824.0D;

        bool IsInited = false;
    }
}
