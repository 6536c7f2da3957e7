/*
 * Home page. It shows the machine's static information from the hardware monitor (system, board,
 * processor, memory, graphics card, disk), the live CPU readings, a temperature bar for the CPU,
 * the board, each graphics card and the memory, the fan speeds, and whether a headset and a
 * keyboard of the brand are plugged in. PageManager.pgm.SystemInfoPage switches the page between
 * this information, the driver page (DriverReviverViewModel) and the board fan page
 * (MBFanCtrlViewModel), which exists only when the board's fan service does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Castle.Core.Logging;
using dravoLia.Lite.BindingModels;
using dravoLia.Lite.Common;
using dravoLia.Lite.Service;
using dravoLia.Lite.ViewModels.HomePage;
using evreNia.Contracts.LED;
using evreNia.Contracts.LED.nordeTiaLEDDevices;
using Stylet;
using torveNex.ConfigManager;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LED;

namespace dravoLia.Lite.ViewModels
{
    public class SystemInfoViewModel : Screen
    {
        private readonly IHardwareMonitor hardwareMonitor;
        private readonly ILogger logger;
        private readonly IDisposable hardwareInfoDisposable;
        private bool Init;

        public SystemInfoViewModel(ILoggerFactory loggerFactory, IHardwareMonitor hardwareMonitor, IViewModelFactory viewModelFactory, ILiteService liteService, IConfigManagerFactory configManagerFactory, IWindowManager windowManager)
        {
            logger = loggerFactory.Create(GetType());
            this.hardwareMonitor = hardwareMonitor;
            DriverReviverViewModel = viewModelFactory.CreateDriverReviverViewModel();
            DriverReviverViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(DriverReviverViewModel.IsSDriverReviverShow) && !DriverReviverViewModel.IsSDriverReviverShow)
                {
                    ShowSystemInfo();
                }
            };
            if (liteService.GetMBFanAPIService() != null)
            {
                MBFanCtrlViewModel = new MBFanCtrlViewModel(loggerFactory, configManagerFactory, windowManager, liteService) { GetBack = ShowSystemInfo };
            }
            hardwareInfoDisposable = hardwareMonitor.HardwareInfoObservable.Subscribe(HardwareInfoEventHandler);
            Closed += (s, e) => hardwareInfoDisposable.Dispose();
        }

        public PageManager PageManager => PageManager.pgm;

        public DriverReviverViewModel DriverReviverViewModel { get; }

        /// <summary>
        /// Null when the board has no fan service, which hides the fan page's button.
        /// </summary>
        public MBFanCtrlViewModel MBFanCtrlViewModel { get; }

        public bool IsShowMBFan => MBFanCtrlViewModel != null;

        public SystemInfo SystemInfo { get; } = new SystemInfo();

        public CPULoadInfoBindingModel CPULoadInfo { get; } = new CPULoadInfoBindingModel();

        public BindableCollection<TempProgressInfo> TempProgressInfos { get; } = new BindableCollection<TempProgressInfo>();

        public BindableCollection<FanProgressInfo> FanProgressInfos { get; } = new BindableCollection<FanProgressInfo>();

        private double usedMemory;
        /// <summary>
        /// GB
        /// </summary>
        public double UsedMemory
        {
            get => usedMemory;
            private set
            {
                if (usedMemory == value) return;
                usedMemory = value;
                OnPropertyChanged(nameof(UsedMemory));
            }
        }

        private double memoryLoad;
        public double MemoryLoad
        {
            get => memoryLoad;
            private set
            {
                if (memoryLoad == value) return;
                memoryLoad = value;
                OnPropertyChanged(nameof(MemoryLoad));
            }
        }

        private string headsetName = Language.SystemInfoView_BS0029;
        /// <summary>
        /// The headset's name, or the text that none is plugged in.
        /// </summary>
        public string HeadsetName
        {
            get => headsetName;
            private set
            {
                if (string.Equals(headsetName, value, StringComparison.Ordinal)) return;
                headsetName = value;
                OnPropertyChanged(nameof(HeadsetName));
            }
        }

        private string keyboardName = Language.SystemInfoView_BS0039;
        /// <summary>
        /// The keyboard's name, or the text that none is plugged in.
        /// </summary>
        public string KeyboardName
        {
            get => keyboardName;
            private set
            {
                if (string.Equals(keyboardName, value, StringComparison.Ordinal)) return;
                keyboardName = value;
                OnPropertyChanged(nameof(KeyboardName));
            }
        }

        private bool isWait;
        /// <summary>
        /// While the static information loads.
        /// </summary>
        public bool IsWait
        {
            get => isWait;
            private set
            {
                if (isWait == value) return;
                isWait = value;
                OnPropertyChanged(nameof(IsWait));
            }
        }

        protected override async void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (Init)
            {
                return;
            }
            Init = true;
            IsWait = true;
            await Task.Run(() =>
            {
                LoadStaticInfo();
                LoadDevices();
            });
            IsWait = false;
        }

        private void LoadStaticInfo()
        {
            try
            {
                var system = hardwareMonitor.LoadSystemInfo();
                SystemInfo.SystemName = system?.SystemName;
                SystemInfo.SystemVersions = system?.SystemVersions;
                SystemInfo.DisplayVersion = system?.DisplayVersion;
                var board = hardwareMonitor.LoadBaseboard();
                SystemInfo.MainboardName = board?.MainboardName;
                SystemInfo.Manufacturer = board?.Manufacturer;
                SystemInfo.MBBIOSVersion = board?.SMBIOSBIOSVersion;
                SystemInfo.SMBIOSDate = board?.SMBIOSDate;
                SystemInfo.ChipSet = board?.ChipSet;
                var cpu = hardwareMonitor.LoadProcessor();
                SystemInfo.CPUName = cpu?.CPUName;
                SystemInfo.CPUThreadCount = cpu?.CPUThreadCount;
                SystemInfo.CPUNumberOfCores = cpu?.CPUNumberOfCores;
                var memory = hardwareMonitor.LoadMemory();
                SystemInfo.RamType = memory?.DRAMSize;
                SystemInfo.DIMMCount = (uint)(memory?.dRAMSubsetInfos?.Count ?? 0);
                var dimm = memory?.dRAMSubsetInfos?.FirstOrDefault();
                SystemInfo.MemoryManufacturer = dimm?.MemBrand;
                SystemInfo.MemoryType = dimm?.MemDDRType;
                SystemInfo.DramSeries = dimm?.DramSeries;
                var gpu = hardwareMonitor.LoadGraphicsCardInfo()?.FirstOrDefault();
                SystemInfo.GraphicsCardName = gpu?.GraphicsName;
                SystemInfo.NVCardManufacturer = gpu?.Manufacturer;
                SystemInfo.VideoMemory = (int)(gpu?.VideoMemory ?? 0);
                SystemInfo.DriverVersion = gpu?.DriverVersion;
                var disks = hardwareMonitor.LoadDisk();
                SystemInfo.DiskName = disks?.DiskInfos?.FirstOrDefault()?.DiskNames;
                SystemInfo.DiskSize = disks?.DiskSpaces ?? 0;
                SystemInfo.UsedSize = disks == null ? null : (disks.DiskSpaces - disks.DiskFreeSpaces).ToString("F0");
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// Looks for the brand's headset and keyboard.
        /// </summary>
        private void LoadDevices()
        {
            try
            {
                var audio = nordeTiaAudioDeviceList.GetiGameAudioDeviceList(false);
                HeadsetName = audio.IsInit && audio.EarPhoneCount > 0 ? Language.SystemInfoView_BS0042 : Language.SystemInfoView_BS0029;
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
            try
            {
                var keyboard = LEDFactory.CreateLEDDevice(nordeTiaLEDDeviceType.KeyBoard);
                keyboard.Init();
                KeyboardName = keyboard.GetDeviceCount() > 0 ? Language.SystemInfoView_BS0043 : Language.SystemInfoView_BS0039;
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
        }

        public void HardwareInfoEventHandler(HardwareInfo info)
        {
            if (info == null)
            {
                return;
            }
            if (info.CPULoadInfo != null)
            {
                CPULoadInfo.Name = info.CPULoadInfo.Name;
                CPULoadInfo.Load = Math.Round(info.CPULoadInfo.Load, 0);
                CPULoadInfo.CoreTemp = info.CPULoadInfo.CoreTemp;
                CPULoadInfo.CoreClockValue = info.CPULoadInfo.CoreClockValue;
                CPULoadInfo.CoreClockMax = info.CPULoadInfo.CoreClockMax;
                CPULoadInfo.Volt = info.CPULoadInfo.Volt;
            }
            if (info.DRAMLoadInfo != null)
            {
                UsedMemory = Math.Round(info.DRAMLoadInfo.UsedMemory / 1024, 1);
                MemoryLoad = Math.Round(info.DRAMLoadInfo.Load, 0);
            }

            var temps = new List<(string Key, string Name, double Value)>();
            if (info.CPULoadInfo != null)
            {
                temps.Add(("CPU", Language.SystemInfoView_BS0005, info.CPULoadInfo.CoreTemp));
            }
            if (info.MBLoadInfo != null)
            {
                temps.Add(("Board", Language.SystemInfoView_BS0011, info.MBLoadInfo.Temp));
            }
            var gpus = info.GPULoadInfo ?? new List<GPULoadInfo>();
            for (int i = 0; i < gpus.Count; i++)
            {
                temps.Add(("GPU" + i, Language.SystemInfoView_BS0014, gpus[i].CoreTemp));
            }
            if (info.DRAMLoadInfo != null)
            {
                temps.Add(("Mem", Language.SystemInfoView_BS0016, info.DRAMLoadInfo.Temp));
            }
            if (!TempProgressInfos.Select(t => t.Key).SequenceEqual(temps.Select(t => t.Key)))
            {
                TempProgressInfos.Clear();
                TempProgressInfos.AddRange(temps.Select(t => new TempProgressInfo { Key = t.Key }).ToList());
            }
            for (int i = 0; i < temps.Count; i++)
            {
                TempProgressInfos[i].Name = temps[i].Name;
                TempProgressInfos[i].Value = (int)temps[i].Value;
                TempProgressInfos[i].IsLast = i == temps.Count - 1;
            }

            var fans = new List<(string Key, string Name, double Value)>();
            foreach (var fan in info.MBLoadInfo?.FanDatas ?? new List<FanData>())
            {
                fans.Add(("Board " + fan.Name, fan.Name, fan.Speed));
            }
            for (int i = 0; i < gpus.Count; i++)
            {
                foreach (var fan in gpus[i].FanDatas ?? new List<FanData>())
                {
                    fans.Add(("GPU" + i + " " + fan.Name, Language.SystemInfoView_BS0014 + " " + fan.Name, fan.Speed));
                }
            }
            if (!FanProgressInfos.Select(t => t.Key).SequenceEqual(fans.Select(t => t.Key)))
            {
                FanProgressInfos.Clear();
                FanProgressInfos.AddRange(fans.Select(t => new FanProgressInfo { Key = t.Key }).ToList());
            }
            for (int i = 0; i < fans.Count; i++)
            {
                FanProgressInfos[i].Name = fans[i].Name;
                FanProgressInfos[i].Value = (int)fans[i].Value;
            }
        }

        public void ShowSystemInfo()
        {
            PageManager.SystemInfoPage = (int)SystemInfoPagEnum.SystemInfo;
        }

        /// <summary>
        /// 驱动助手
        /// </summary>
        public void ShowDriver()
        {
            DriverReviverViewModel.IsSDriverReviverShow = true;
            PageManager.SystemInfoPage = (int)SystemInfoPagEnum.Driver;
        }

        /// <summary>
        /// 主板风扇
        /// </summary>
        public void ShowMBFan()
        {
            if (IsShowMBFan)
            {
                PageManager.SystemInfoPage = (int)SystemInfoPagEnum.MBFan;
            }
        }
    }
}
