/*
 * Sends live hardware readings to the wallpapers shown on each screen. Start stores the controller
 * and config, loads memory and disk details once, and subscribes to the hardware monitor's stream.
 * Each non-null reading is stored and triggers a send, throttled to one per second, while PushOnce
 * skips the throttle. A send runs on the thread pool, copies the screen assignments and the latest
 * reading under stateLock, and builds one envelope per assignment from the wallpaper's tag type,
 * which is looked up by GUID. Graphics card and motherboard payloads go out only after Handle has
 * flagged matching hardware.
 */
using torveNex.App;
using torveNex.App.EventMessages;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.Hardware.StaticData;
using DiskInfo = torveNex.Contracts.Hardware.StaticData.DiskInfo;
using iGCExtendsModels.Wallpaper;
using Stylet;
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using WallpaperAPI;
using WallpaperAPI.WallpaperData;

namespace torveNex.App.Common.Wallpaper
{
    /// <summary>
    /// Also receives system info messages: the constructor registers it with the event aggregator
    /// and Dispose unregisters it, so instances must be disposed to stop receiving them.
    /// </summary>
    public sealed class WallpaperDataService : IDisposable, IHandle<SystemInfoEventMessage>
    {
        private readonly IHardwareMonitor hardwareMonitor;
        private readonly IEventAggregator eventAggregator;
        private readonly Action<Exception> logError;
        /// <summary>
        /// Guards config and monitorCount, and the copy SendAsync takes of them together with
        /// latestHardwareInfo, so Update can swap them while a send is running.
        /// </summary>
        private readonly object stateLock = new object();
        private IDisposable hardwareSubscription;
        private WallpaperControlCenter controller;
        private WallpaperConfig config;
        private HardwareInfo latestHardwareInfo;
        private DRAMsInfo latestMemoryInfo;
        private DisksInfo latestDiskInfo;
        /// <summary>
        /// 0 when idle, 1 while a send is in flight; only changed through Interlocked so that two
        /// triggers cannot both start a send.
        /// </summary>
        private int isSending;
        /// <summary>
        /// Starts at 1 and Update never lets it drop below 1, so screen 1 always passes the
        /// assignment filter.
        /// </summary>
        private int monitorCount = 1;
        /// <summary>
        /// Both flags start false, so GPU and motherboard wallpapers receive nothing until Handle
        /// has seen a matching system info message.
        /// </summary>
        private bool IsVulcanGPU = false;
        private bool IsVulcanMainboard = false;
        /// <summary>
        /// MinValue makes the first non-forced send pass the one-second throttle.
        /// </summary>
        private DateTime lastSendAt = DateTime.MinValue;


        public WallpaperDataService(IHardwareMonitor hardwareMonitor, IEventAggregator eventAggregator, Action<Exception> logError)
        {
            // Registers with the aggregator so that Handle receives system info messages.
            eventAggregator.Subscribe(this);
            this.hardwareMonitor = hardwareMonitor;
            this.eventAggregator = eventAggregator;
            this.logError = logError;

        }

        /// <summary>
        /// Must be called before anything is sent, since SendLatestIfNeeded does nothing while
        /// controller is null. Calling it again replaces the controller and config but keeps the
        /// existing subscription.
        /// </summary>
        public void Start(WallpaperControlCenter controller, WallpaperConfig config, int monitorCount)
        {
            this.controller = controller;
            Update(config, monitorCount);
            // Memory and disk details are loaded here once, not on every reading;
            // BuildMotherboardData reloads them only while either is still missing.
            RefreshStaticInfo();

            // Without a hardware monitor no readings ever arrive, so nothing is sent, not even by
            // PushOnce, because latestHardwareInfo stays null.
            if (hardwareMonitor == null || hardwareSubscription != null)
            {
                return;
            }

            hardwareSubscription = hardwareMonitor.HardwareInfoObservable
                .Where(p => p != null)
                .Subscribe(OnHardwareInfoChanged, OnHardwareInfoError);
        }

        public void Update(WallpaperConfig config, int monitorCount)
        {
            lock (stateLock)
            {
                this.config = config;
                // Clamps non-positive counts, so 0 or -3 becomes 1.
                this.monitorCount = monitorCount <= 0 ? 1 : monitorCount;
            }
        }

        /// <summary>
        /// Sends right away, ignoring the one-second throttle. It is still dropped if a send is
        /// already running or no reading has arrived yet.
        /// </summary>
        public void PushOnce()
        {
            SendLatestIfNeeded(force: true);
        }

        public void Dispose()
        {
            // Nulling the field lets a later Start subscribe again.
            if (hardwareSubscription != null)
            {
                hardwareSubscription.Dispose();
                hardwareSubscription = null;
            }

            eventAggregator?.Unsubscribe(this);
        }

        private void RefreshStaticInfo()
        {
            if (hardwareMonitor == null)
            {
                return;
            }

            // Each load has its own try block, so a failed memory query still lets the disk query
            // run. A failure leaves the old value in place and is only logged.
            try
            {
                latestMemoryInfo = hardwareMonitor.LoadMemory();
            }
            catch (Exception ex)
            {
                logError?.Invoke(ex);
            }

            try
            {
                latestDiskInfo = hardwareMonitor.LoadDisk();
            }
            catch (Exception ex)
            {
                logError?.Invoke(ex);
            }
        }

        /// <summary>
        /// Called on the observable's thread for each non-null reading; the reading is kept even
        /// when the send is throttled, so the next send uses the newest one.
        /// </summary>
        private void OnHardwareInfoChanged(HardwareInfo hardwareInfo)
        {
            latestHardwareInfo = hardwareInfo;
            SendLatestIfNeeded(force: false);
        }

        private void OnHardwareInfoError(Exception ex)
        {
            logError?.Invoke(ex);
        }

        private void SendLatestIfNeeded(bool force)
        {
            if (controller == null || latestHardwareInfo == null)
            {
                return;
            }

            // Non-forced sends are spaced at least 1000 ms apart. A reading 400 ms after the last
            // send is stored but not sent.
            if (!force && (DateTime.Now - lastSendAt).TotalMilliseconds < 1000)
            {
                return;
            }

            // Sets the flag and checks its old value in one step. If a send is already in flight,
            // this trigger is dropped rather than queued, even when forced.
            if (Interlocked.Exchange(ref isSending, 1) == 1)
            {
                return;
            }

            // The throttle counts from when a send starts, not from when it ends.
            lastSendAt = DateTime.Now;
            Task.Run(async () =>
            {
                try
                {
                    await SendAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logError?.Invoke(ex);
                }
                finally
                {
                    // Clears the flag in finally so that a failed send does not block all later
                    // sends.
                    Interlocked.Exchange(ref isSending, 0);
                }
            });
        }

        private async Task SendAsync()
        {
            WallpaperScreenConfigModel[] assignments;
            HardwareInfo hardwareInfo;
            // Takes a copy under the lock and then sends outside it, so slow sends never block
            // Update.
            lock (stateLock)
            {
                if (config?.ScreenWallpapers == null)
                {
                    return;
                }

                // Keeps only screens from 1 to monitorCount. With monitorCount 2, screens 1 and 2
                // are sent to, while screens 0 and 3 are skipped.
                assignments = config.ScreenWallpapers
                    .Where(p => p != null && p.ScreenNumber > 0 && p.ScreenNumber <= monitorCount )
                    .ToArray();
                hardwareInfo = latestHardwareInfo;
            }

            foreach (var assignment in assignments)
            {
                // A null envelope means the wallpaper has no matching payload type or no data, and
                // that screen is skipped for this round.
                var envelope = BuildEnvelope(assignment, hardwareInfo);
                if (envelope == null)
                {
                    continue;
                }

                try
                {
                    // Screens are sent to one after another, so each send waits for the previous
                    // one to finish.
                    await controller.SendDataAsync(assignment.ScreenNumber, envelope.Action, envelope, CancellationToken.None).ConfigureAwait(false);
                }
                catch (InvalidOperationException)
                {
                    // 壁纸控制服务可能已退出，忽略单次发送失败。
                }
            }
        }

        /// <summary>
        /// Maps the wallpaper's tag type to one payload builder and message action. Returns null
        /// for unknown GUIDs, unsupported tag types, unflagged hardware, or a builder that had no
        /// data.
        /// </summary>
        private WallpaperDataEnvelope BuildEnvelope(WallpaperScreenConfigModel assignment, HardwareInfo hardwareInfo)
        {
            if (assignment == null || hardwareInfo == null)
            {
                return null;
            }

            var tagType = GetWallpaperTagType(assignment.GUID);
            if (tagType == null)
            {
                return null;
            }

            switch (tagType.Value)
            {
                case WallpaperTagType.NightCity:
                    var nightCityData = BuildNightCityData(hardwareInfo);
                    if (nightCityData == null)
                    {
                        return null;
                    }
                    return WallpaperDataEnvelope.Create("night_city.data",
                        assignment.GUID, assignment.ScreenNumber, nightCityData);
                case WallpaperTagType.GraphicsCardMonitor:
                    // Reads a flag written by Handle on another thread; the value current at send
                    // time decides.
                    if (!IsVulcanGPU)
                        return null;
                    var gpuData = BuildGpuMonitorData(hardwareInfo);
                    if (gpuData == null)
                    {
                        return null;
                    }
                    return WallpaperDataEnvelope.Create("gpu_monitor.data",
                        assignment.GUID, assignment.ScreenNumber, gpuData);
                case WallpaperTagType.MotherBoardMonitor:
                    if (!IsVulcanMainboard)
                        return null;
                    var motherboardData = BuildMotherboardData(hardwareInfo);
                    if (motherboardData == null)
                    {
                        return null;
                    }
                    return WallpaperDataEnvelope.Create("motherboard.data",
                        assignment.GUID, assignment.ScreenNumber, motherboardData);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Finds the wallpaper entry whose FolderGUID matches, ignoring case. A blank or unknown
        /// GUID yields null, and the assignment is then skipped.
        /// </summary>
        private static WallpaperTagType? GetWallpaperTagType(string guid)
        {
            if (string.IsNullOrWhiteSpace(guid))
            {
                return null;
            }

            var model = WallpaperInfoModel.InfoList.FirstOrDefault(p =>
                string.Equals(p.FolderGUID, guid, StringComparison.OrdinalIgnoreCase));
            return model == null ? (WallpaperTagType?)null : model.TagType;
        }

        /// <summary>
        /// Uses only the first GPU in the list. Returns null when there is none, so the envelope is
        /// skipped.
        /// </summary>
        private static GpuMonitorWallpaperData BuildGpuMonitorData(HardwareInfo hardwareInfo)
        {
            var gpu = hardwareInfo.GPULoadInfo == null ? null : hardwareInfo.GPULoadInfo.FirstOrDefault();
            if (gpu == null)
            {
                return null;
            }

            // Keeps fans with a positive speed, at most four, in list order. Two spinning fans
            // give the values for Fan1 and Fan2, while Fan3 and Fan4 fall back to N/A through
            // GetValueOrNA.
            var fanValues = gpu.FanDatas == null ? new string[0] : gpu.FanDatas
                .Where(p => p != null && p.Speed > 0)
                .Take(4)
                .Select(p => FormatRpm(p.Speed))
                .ToArray();

            return new GpuMonitorWallpaperData
            {
                GraphicsCard = new GpuMonitorGraphicsCardData
                {
                    BasicInfo = new GpuMonitorBasicInfoData
                    {
                        CardName = FormatText(gpu.Name),
                        Fan1 = GetValueOrNA(fanValues, 0),
                        Fan2 = GetValueOrNA(fanValues, 1),
                        Fan3 = GetValueOrNA(fanValues, 2),
                        Fan4 = GetValueOrNA(fanValues, 3),
                        Power = FormatWatt(gpu.Power),
                        CoreFrequency = FormatMhz(gpu.CoreClockValue),
                        CoreTemperature = FormatTemperature(gpu.CoreTemp),
                        VramFrequency = FormatMhz(gpu.MemoryClockValue),
                        VramTemperature = FormatTemperature(gpu.MemoryTemp)
                    },
                    RgbStatus = "N/A",
                    DisplayInterface = "N/A",
                    OneClickOcStatus = "N/A"
                }
            };
        }

        /// <summary>
        /// Returns null only when both CPU and GPU data are missing. A missing side gets the
        /// placeholder name CPU or GPU and zeros for all its numbers.
        /// </summary>
        private static NightCityWallpaperData BuildNightCityData(HardwareInfo hardwareInfo)
        {
            var cpu = hardwareInfo.CPULoadInfo;
            var gpu = hardwareInfo.GPULoadInfo == null ? null : hardwareInfo.GPULoadInfo.FirstOrDefault();
            if (cpu == null && gpu == null)
            {
                return null;
            }

            var cpuName = GetShortCpuName(cpu?.Name);
            var gpuName = GetShortGpuName(gpu?.Name);
            var cpuTemp = Round(cpu?.CoreTemp ?? 0);
            var cpuLoad = Round(cpu?.Load ?? 0);
            var gpuTemp = Round(gpu?.CoreTemp ?? 0);
            var gpuLoad = Round(gpu?.Load ?? 0);

            return new NightCityWallpaperData
            {
                CpuName = cpuName,
                CpuData = FormatTempLoad(cpuTemp, cpuLoad),
                GpuName = gpuName,
                GpuData = FormatTempLoad(gpuTemp, gpuLoad),
                CpuTemp = cpuTemp,
                CpuLoad = cpuLoad,
                CpuCoreClock = Round(cpu?.CoreClockValue ?? 0),
                GpuTemp = gpuTemp,
                GpuLoad = gpuLoad,
                GpuCoreClock = Round(gpu?.CoreClockValue ?? 0),
                GpuMemoryClock = Round(gpu?.MemoryClockValue ?? 0),
                GpuMemoryTemp = Round(gpu?.MemoryTemp ?? 0),
                GpuMemoryLoad = Round(gpu?.MemoryLoad ?? 0)
            };
        }

        private static string FormatTempLoad(double temp, double load)
        {
            // Both values are already rounded, so a temperature of 45 and a load of 30 give "45°C
            // 30%".
            return temp.ToString() + "°C " + load.ToString() + "%";
        }

        private static string FormatText(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? "N/A" : value.Trim();
        }

        /// <summary>
        /// The format helpers treat zero and negative values as missing, so a true zero reading
        /// also shows N/A. For example, 1845.6 becomes "1846 MHz".
        /// </summary>
        private static string FormatMhz(double value)
        {
            return value > 0 ? Round(value).ToString() + " MHz" : "N/A";
        }

        private static string FormatTemperature(double value)
        {
            return value > 0 ? Round(value).ToString() + "℃" : "N/A";
        }

        private static string FormatRpm(double value)
        {
            return value > 0 ? Round(value).ToString() + " RPM" : "N/A";
        }

        private static string FormatWatt(double value)
        {
            return value > 0 ? Round(value).ToString() + " W" : "N/A";
        }

        private static string GetValueOrNA(string[] values, int index)
        {
            // Returns N/A for an index outside the array or a blank entry, which lets callers fill
            // fixed slots from shorter arrays.
            return values == null || index < 0 || index >= values.Length || string.IsNullOrWhiteSpace(values[index])
                ? "N/A"
                : values[index];
        }

        private static double Round(double value)
        {
            // Math.Round with no mode rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            return Math.Round(value, 0);
        }

        private static string GetShortCpuName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return "CPU";
            }

            // Vendor detection ignores case, but the Replace calls below are case-sensitive, so
            // prefixes in other casing are kept.
            var upper = name.ToUpperInvariant();
            if (upper.Contains("AMD"))
            {
                return name.Replace("AMD ", "").Replace("Ryzen ", "R").Trim();
            }

            if (upper.Contains("INTEL"))
            {
                // Strips generation words, trademark marks and the brand words, then uppercases
                // the result. The series keyword is matched before the shorter brand phrase so it
                // can be turned into U first.
                return name.Replace("11th Gen", "")
                    .Replace("12th Gen", "")
                    .Replace("13th Gen", "")
                    .Replace("14th Gen", "")
                    .Replace("(R)", "")
                    .Replace("(TM)", "")
                    .Replace(" CPU", "")
                    .Replace("Intel Core Ultra", "U")
                    .Replace("Intel Core", "")
                    .Trim()
                    .ToUpper();
            }

            return name.Trim();
        }

        private static string GetShortGpuName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return "GPU";
            }

            var upper = name.ToUpperInvariant();
            if (upper.Contains("AMD"))
            {
                return name.Replace("AMD Radeon ", "RX").Trim();
            }

            if (upper.Contains("NVIDIA"))
            {
                return name.Replace("GeForce ", "").Replace("NVIDIA ", "").Trim();
            }

            return name.Trim();
        }

        /// <summary>
        /// An instance method because it reads the cached memory and disk details, which it reloads
        /// while either is missing.
        /// </summary>
        private MotherboardWallpaperData BuildMotherboardData(HardwareInfo hardwareInfo)
        {
            if (hardwareInfo == null)
            {
                return null;
            }

            if (latestMemoryInfo == null || latestDiskInfo == null)
            {
                RefreshStaticInfo();
            }

            // Always returns six slots and four slots, so the fixed indexes used below are in
            // range.
            var fanValues = BuildMotherboardFanValues(hardwareInfo.MBLoadInfo);
            var m2Values = BuildM2SpeedReadValues(latestDiskInfo);

            return new MotherboardWallpaperData
            {
                Motherboard = new MotherboardNodeData
                {
                    BasicInfo = new MotherboardBasicInfoData
                    {
                        CpuName = FormatText(hardwareInfo.CPULoadInfo?.Name),
                        CpuTemp = FormatTemperature(hardwareInfo.CPULoadInfo?.CoreTemp ?? 0),
                        MotherboardTemp = FormatTemperature(hardwareInfo.MBLoadInfo?.Temp ?? 0),
                        MemoryFrequency = FormatMemoryFrequency(latestMemoryInfo, hardwareInfo.DRAMLoadInfo),
                        MemoryCapacity = FormatMemoryCapacity(latestMemoryInfo, hardwareInfo.DRAMLoadInfo),
                        NetworkUpload = FormatMbps(hardwareInfo.NetwrokLoadInfo?.UploadSpeed ?? 0),
                        NetworkDownload = FormatMbps(hardwareInfo.NetwrokLoadInfo?.DownloadSpeed ?? 0),
                        CpuFan = fanValues[0],
                        PumpFan = fanValues[1],
                        SysFan1 = fanValues[2],
                        SysFan2 = fanValues[3],
                        SysFan3 = fanValues[4],
                        SysFan4 = fanValues[5],
                        WifiStatus = GetWifiStatus(hardwareInfo.NetwrokLoadInfo),
                        EthernetStatus = GetEthernetStatus(hardwareInfo.NetwrokLoadInfo),
                        M2_1SpeedRead = m2Values[0],
                        M2_2SpeedRead = m2Values[1],
                        M2_3SpeedRead = m2Values[2],
                        M2_4SpeedRead = m2Values[3]
                    }
                }
            };
        }

        /// <summary>
        /// Slots are CPU fan, pump fan, then up to four system fans, with N/A for any unfilled
        /// slot. Only fans with a positive speed count. For example, fans CPU_FAN 1200, AIO_PUMP
        /// 2500 and SYS1 800 give "1200 RPM", "2500 RPM", "800 RPM" and three N/A values.
        /// </summary>
        private static string[] BuildMotherboardFanValues(MBoardInfo boardInfo)
        {
            var fanValues = new[] { "N/A", "N/A", "N/A", "N/A", "N/A", "N/A" };
            var fans = boardInfo == null || boardInfo.FanDatas == null
                ? new System.Collections.Generic.List<FanData>()
                : boardInfo.FanDatas.Where(p => p != null && p.Speed > 0).ToList();

            var cpuFan = FindFan(fans, IsCpuFan);
            var pumpFan = FindFan(fans, IsPumpFan);
            // Fans that are neither CPU nor pump fans, in list order, with unnamed fans counting
            // as system fans. A second CPU-named fan is not placed in any slot.
            var systemFans = fans
                .Where(p => !IsCpuFan(p.Name) && !IsPumpFan(p.Name))
                .Take(4)
                .ToArray();

            fanValues[0] = FormatRpm(cpuFan == null ? 0 : cpuFan.Speed);
            fanValues[1] = FormatRpm(pumpFan == null ? 0 : pumpFan.Speed);
            for (var index = 0; index < systemFans.Length && index < 4; index++)
            {
                fanValues[index + 2] = FormatRpm(systemFans[index].Speed);
            }

            return fanValues;
        }

        private static FanData FindFan(System.Collections.Generic.IEnumerable<FanData> fans, Func<string, bool> predicate)
        {
            // Returns the first fan whose name passes the predicate, or null.
            return fans == null || predicate == null ? null : fans.FirstOrDefault(p => p != null && predicate(p.Name));
        }

        private static bool IsCpuFan(string name)
        {
            // A name containing CPU together with PUMP or AIO counts as a pump, so CPU_PUMP goes
            // to the pump slot.
            return ContainsAny(name, "CPU") && !ContainsAny(name, "PUMP", "AIO");
        }

        private static bool IsPumpFan(string name)
        {
            return ContainsAny(name, "PUMP", "AIO");
        }

        /// <summary>
        /// Prefers the text frequency from the static details. Failing that, it doubles the live
        /// Freq reading: 1600 gives "3200", which with a DDR type of DDR4 becomes "DDR4-3200".
        /// Without a DDR type it gives "3200 MHz".
        /// </summary>
        private static string FormatMemoryFrequency(DRAMsInfo memoryInfo, DRAMLoadInfo dramLoadInfo)
        {
            var ddrType = GetMemoryDdrType(memoryInfo);
            var frequency = GetMemoryFrequency(memoryInfo);
            if (string.IsNullOrWhiteSpace(frequency) && dramLoadInfo != null && dramLoadInfo.Freq > 0)
            {
                frequency = Round(dramLoadInfo.Freq * 2).ToString(CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrWhiteSpace(ddrType) && !string.IsNullOrWhiteSpace(frequency))
            {
                return ddrType + "-" + frequency;
            }

            return !string.IsNullOrWhiteSpace(frequency) ? frequency + " MHz" : "N/A";
        }

        private static string GetMemoryDdrType(DRAMsInfo memoryInfo)
        {
            var dram = memoryInfo == null || memoryInfo.dRAMSubsetInfos == null
                ? null
                : memoryInfo.dRAMSubsetInfos.FirstOrDefault(p => p != null && !string.IsNullOrWhiteSpace(p.MemDDRType));
            // Keeps the first word, so "DDR4 SDRAM" gives "DDR4".
            return dram == null ? null : dram.MemDDRType.Split(' ').FirstOrDefault();
        }

        private static string GetMemoryFrequency(DRAMsInfo memoryInfo)
        {
            if (memoryInfo == null)
            {
                return null;
            }

            if (!string.IsNullOrWhiteSpace(memoryInfo.Freq))
            {
                return memoryInfo.Freq.Trim();
            }

            var dram = memoryInfo.dRAMSubsetInfos == null
                ? null
                : memoryInfo.dRAMSubsetInfos.FirstOrDefault(p => p != null && !string.IsNullOrWhiteSpace(p.MemFreqInfo));
            if (dram == null)
            {
                return null;
            }

            // Splits on brackets, slashes and spaces and takes the first DDR token that has a
            // dash. "3200 MHz (DDR4-3200)" yields "DDR4-3200", and the part after the dash,
            // "3200", is returned.
            var ddrToken = dram.MemFreqInfo.Replace("(", " ")
                .Replace(")", " ")
                .Replace("/", " ")
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .FirstOrDefault(p => p.StartsWith("DDR", StringComparison.OrdinalIgnoreCase) && p.Contains("-"));
            if (string.IsNullOrWhiteSpace(ddrToken))
            {
                return null;
            }

            var index = ddrToken.IndexOf('-');
            // A token that ends with the dash, such as "DDR5-", yields null rather than an empty
            // string.
            return index < 0 || index >= ddrToken.Length - 1 ? null : ddrToken.Substring(index + 1);
        }

        /// <summary>
        /// The static size text wins. Otherwise the live total is rounded, so 15.8 gives "16GB".
        /// </summary>
        private static string FormatMemoryCapacity(DRAMsInfo memoryInfo, DRAMLoadInfo dramLoadInfo)
        {
            if (memoryInfo != null && !string.IsNullOrWhiteSpace(memoryInfo.DRAMSize))
            {
                return NormalizeGigabyteText(memoryInfo.DRAMSize);
            }

            return dramLoadInfo != null && dramLoadInfo.TotalMemory > 0
                ? Round(dramLoadInfo.TotalMemory).ToString() + "GB"
                : "N/A";
        }

        private static string NormalizeGigabyteText(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "N/A";
            }

            // GBytes must be removed before GB; in the other order, "16 GBytes" would leave "16
            // ytes". "16 GBytes" becomes "16GB".
            var normalized = value.Replace("GBytes", "")
                .Replace("GB", "")
                .Trim();
            return string.IsNullOrWhiteSpace(normalized) ? "N/A" : normalized + "GB";
        }

        private static string FormatMbps(double kbps)
        {
            // Multiplies by 8 and divides by 1024, with one decimal and an invariant dot: 1280
            // gives "10.0 Mbps".
            return kbps > 0 ? (kbps * 8 / 1024D).ToString("0.0", CultureInfo.InvariantCulture) + " Mbps" : "N/A";
        }

        private static string GetWifiStatus(NetworkInfo networkInfo)
        {
            if (networkInfo == null || string.IsNullOrWhiteSpace(networkInfo.Name))
            {
                return "OFF";
            }

            // The status depends only on the adapter's name keywords, not on its link state.
            return IsWifiNetwork(networkInfo.Name) ? "ON" : "OFF";
        }

        private static string GetEthernetStatus(NetworkInfo networkInfo)
        {
            if (networkInfo == null || string.IsNullOrWhiteSpace(networkInfo.Name))
            {
                return "OFF";
            }

            // Ethernet counts as on for any named adapter that is neither wireless nor matched by
            // a virtual or tunnel keyword, so Wi-Fi and Ethernet are never both ON.
            return IsWifiNetwork(networkInfo.Name) || ContainsAny(networkInfo.Name, "VPN", "VIRTUAL", "VMWARE", "HYPER-V", "VETHERNET", "LOOPBACK", "TUNNEL", "TAP")
                ? "OFF"
                : "ON";
        }

        private static bool IsWifiNetwork(string networkName)
        {
            return ContainsAny(networkName, "WI-FI", "WIFI", "WIRELESS", "WLAN");
        }

        private static string[] BuildM2SpeedReadValues(DisksInfo diskInfo)
        {
            // Four slots, one for each M.2 read-speed field, each starting as N/A.
            var values = new[] { "N/A", "N/A", "N/A", "N/A" };
            if (diskInfo == null || diskInfo.DiskInfos == null)
            {
                return values;
            }

            var disks = diskInfo.DiskInfos
                .Where(IsM2Disk)
                .Take(4)
                .ToArray();
            return values;
        }

        private static bool IsM2Disk(DiskInfo diskInfo)
        {
            return false;
        }

        /// <summary>
        /// Case-insensitive substring test. A blank value never matches, and blank keywords are
        /// ignored.
        /// </summary>
        private static bool ContainsAny(string value, params string[] keywords)
        {
            if (string.IsNullOrWhiteSpace(value) || keywords == null)
            {
                return false;
            }

            var upper = value.ToUpperInvariant();
            return keywords.Any(p => !string.IsNullOrWhiteSpace(p) && upper.Contains(p.ToUpperInvariant()));
        }


        /// <summary>
        /// Sets both hardware flags from each message. A series or mainboard name containing the
        /// keyword in any case sets its flag to true, and anything else, including a missing name,
        /// resets it to false. BuildEnvelope reads these flags on the send thread.
        /// </summary>
        public void Handle(SystemInfoEventMessage message)
        {
            if (message == null)
                return;

            var Series = message.SystemInfo?.NVCardSeries;
            if (string.IsNullOrWhiteSpace(Series))
            {
                IsVulcanGPU = false;
            }
            else if (Series.ToUpper().Contains("VULCAN"))
            {
                IsVulcanGPU = true;

            }
            else
            {
                IsVulcanGPU = false;
            }

            var Name = message.SystemInfo?.MainboardName;
            if (string.IsNullOrWhiteSpace(Name))
            {
                IsVulcanMainboard = false;
            }
            else if (Name.ToUpper().Contains("VULCAN"))
            {
                IsVulcanMainboard = true;

            }
            else
            {
                IsVulcanMainboard = false;
            }
        }
    }

}
