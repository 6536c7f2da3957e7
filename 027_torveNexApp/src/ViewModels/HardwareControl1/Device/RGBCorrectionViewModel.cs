/*
 * Lets the user view and adjust per-channel R, G and B correction factors for the LED devices of
 * one device type, push them to the LED service and save them. On the first successful load,
 * OnViewLoaded reads the device and channel list into DeviceViewModels and creates a timer that
 * does not fire until armed. When the title view reports the page started, IsVisibleChanged sends
 * a white atmosphere-sync effect and looks up an official correction in the product nickname list,
 * keeping it in ColorfulR/G/B. SaveInfo, Reset and SetOfficialConfiguration change channel values,
 * set Loading and arm the timer for 500 ms. The timer's callback sends every channel to the LED
 * service, saves the config file and clears Loading.
 */
using Castle.Core.Logging;
using evreNia.Contracts;
using evreNia.Contracts.LED;
using torveNex.App.ViewModels.HardwareControl1.Device.RGBCorrection;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.LED;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using MvvmDialogs;
using Stylet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;

namespace torveNex.App.ViewModels.HardwareControl1.Device
{
    /// <summary>
    /// RGB校正ViewModel
    /// </summary>
    public class RGBCorrectionViewModel : Screen
    {
        #region 私有

        /// <summary>
        /// Filled by OnViewLoaded; SaveConfig and SetLEDDeviceChannel walk this list, so its order
        /// sets the order in which channels are sent and stored.
        /// </summary>
        private ObservableCollection<DeviceViewModel> deviceViewModels = new ObservableCollection<DeviceViewModel>();
        private readonly IServiceApi<ILEDAPIService> ledApiService;
        private readonly IWindowManager windowManager;
        private readonly ILogger logger;
        /// <summary>
        /// Chosen in the constructor by device type; for a type not handled by the switch it stays
        /// null.
        /// </summary>
        private readonly IConfigManager<RGBCorrectionConfig> configManager;
        private readonly evreNia_DeviceType evreNia_DeviceType;
        private readonly List<evreNia_LEDCalc_LightingDeviceInfo> deviceInfos;
        /// <summary>
        /// Matching key for memory chips in TryApplyNickNameCorrections.
        /// </summary>
        private readonly string ProductIdentifyId;
        /// <summary>
        /// The raw device name given to the constructor, used as the matching key for every other
        /// device type; it is not the suffixed name shown in the device list.
        /// </summary>
        private readonly string DeviceName;
        /// <summary>
        /// Set only after the device list loaded without an exception, so a failed load is tried
        /// again on the next OnViewLoaded.
        /// </summary>
        private bool Inited;
        /// <summary>
        /// Taken from ConstConfig during load; while null, TryApplyNickNameCorrections does
        /// nothing.
        /// </summary>
        private List<ProductNickNameDto> ProductNickNameDtos;

        /// <summary>
        /// RGB校正范围最小值
        /// </summary>
        private const float CorrectionMin = 0.25f;
        /// <summary>
        /// RGB校正范围最大值
        /// </summary>
        private const float CorrectionMax = 1.0f;
        /// <summary>
        /// RGB应用延迟时间（毫秒）
        /// </summary>
        private const int ApplyDelayMs = 500;

        #endregion

        /// <summary>
        /// Takes the device type and the two product keys used later for official-correction
        /// matching; the config file is picked first, from the device type.
        /// </summary>
        public RGBCorrectionViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IServiceApi<ILEDAPIService> ledApiService, List<evreNia_LEDCalc_LightingDeviceInfo> deviceInfos, IiGameServerClient iiGameServerClient, evreNia_DeviceType evreNia_DeviceType, string ProductIdentifyId, string deviceName)
        {
            this.deviceInfos = deviceInfos;
            // Each device type gets its own config file.
            switch (evreNia_DeviceType)
            {
                case evreNia_DeviceType.GraphicsCard:
                    this.configManager = configManagerFactory.CreateConfigManager<RGBCorrectionConfig>(SpecialPath.GetConfigPath<RGBCorrectionConfig>("GCard"));
                    break;

                case evreNia_DeviceType.MotherBoard:
                    this.configManager = configManagerFactory.CreateConfigManager<RGBCorrectionConfig>(SpecialPath.GetConfigPath<RGBCorrectionConfig>("MBoard"));
                    break;

                case evreNia_DeviceType.MemoryChip:
                    this.configManager = configManagerFactory.CreateConfigManager<RGBCorrectionConfig>(SpecialPath.GetConfigPath<RGBCorrectionConfig>("DRAM"));
                    break;

                case evreNia_DeviceType.WaterCooler:
                    this.configManager = configManagerFactory.CreateConfigManager<RGBCorrectionConfig>(SpecialPath.GetConfigPath<RGBCorrectionConfig>("VulcanWaterCooling"));
                    break;

                case evreNia_DeviceType.Keyboard:
                    this.configManager = configManagerFactory.CreateConfigManager<RGBCorrectionConfig>(SpecialPath.GetConfigPath<RGBCorrectionConfig>("KeyBoard"));
                    break;

                case evreNia_DeviceType.USBLED:
                    this.configManager = configManagerFactory.CreateConfigManager<RGBCorrectionConfig>(SpecialPath.GetConfigPath<RGBCorrectionConfig>("USBLED"));
                    break;
            }
            this.ledApiService = ledApiService;
            this.windowManager = windowManager;
            this.evreNia_DeviceType = evreNia_DeviceType;
            this.ProductIdentifyId = ProductIdentifyId;
            // The logger is created for the runtime type of this instance.
            logger = logFactory.Create(GetType());
            DeviceName = deviceName;
        }

        /// <summary>
        /// 设备列表
        /// </summary>
        public ObservableCollection<DeviceViewModel> DeviceViewModels { get => deviceViewModels; set { if (Equals(deviceViewModels, value)) return; deviceViewModels = value; OnPropertyChanged(nameof(DeviceViewModels)); } }

        /// <summary>
        /// Created once in OnViewLoaded; its IsVisibleChanged event drives the official-correction
        /// lookup.
        /// </summary>
        private RGBTitleViewModel rgbTitleViewModel;

        public RGBTitleViewModel RGBTitleViewModel { get => rgbTitleViewModel; set { if (Equals(rgbTitleViewModel, value)) return; rgbTitleViewModel = value; OnPropertyChanged(nameof(RGBTitleViewModel)); } }

        /// <summary>
        /// Reset to false before each lookup and set true when a nickname entry matches; together
        /// with IsStart it triggers the automatic selection of the first device and channel.
        /// </summary>
        private bool isExistDataToService = false;

        /// <summary>
        /// 是否存在可自动匹配的校正数据
        /// </summary>
        public bool IsExistDataToService { get => isExistDataToService; set { if (isExistDataToService == value) return; isExistDataToService = value; OnPropertyChanged(nameof(IsExistDataToService)); } }

        /// <summary>
        /// Creation date of the last matched nickname entry, formatted as yyyy-MM-dd.
        /// </summary>
        private string dataTime;

        public string DataTime { get => dataTime; set { if (string.Equals(dataTime, value, StringComparison.Ordinal)) return; dataTime = value; OnPropertyChanged(nameof(DataTime)); } }

        /// <summary>
        /// Official correction factors found by the lookup; they keep the default 1, or the values
        /// of an earlier match, when nothing matches, and SetOfficialConfiguration copies them into
        /// every channel.
        /// </summary>
        private float colorfulR = 1f;

        public float ColorfulR { get => colorfulR; set { if (colorfulR == value) return; colorfulR = value; OnPropertyChanged(nameof(ColorfulR)); } }

        private float colorfulG = 1f;

        public float ColorfulG { get => colorfulG; set { if (colorfulG == value) return; colorfulG = value; OnPropertyChanged(nameof(ColorfulG)); } }

        private float colorfulB = 1f;

        public float ColorfulB { get => colorfulB; set { if (colorfulB == value) return; colorfulB = value; OnPropertyChanged(nameof(ColorfulB)); } }

        /// <summary>
        /// True while a delayed apply is pending; set by the three user actions and cleared in the
        /// timer callback's finally block.
        /// </summary>
        private bool loading = false;

        /// <summary>
        /// 加载
        /// </summary>
        public bool Loading { get => loading; set { if (loading == value) return; loading = value; OnPropertyChanged(nameof(Loading)); } }

        /// <summary>
        /// 页面加载
        /// </summary>
        protected override void OnViewLoaded()
        {
            // The device list and timer are built only once; later loads only check the nickname
            // list and show the title view again.
            if (Inited is false)
            {
                try
                {
                    List<DeviceChannelInfo> devices = ledApiService.Service.GetLEDDeviceChannel(evreNia_DeviceType);
                    logger.Info($"GetLEDDeviceChannel success. deviceType={evreNia_DeviceType.ToString()}, deviceCount={devices?.Count ?? 0}");
                    if (devices != null)
                    {
                        // Position counter appended to each device name, so two devices reporting
                        // the same name X appear as "X_0" and "X_1".
                        var i = 0;
                        foreach (var device in devices)
                        {
                            DeviceViewModel deviceViewModel = new DeviceViewModel() { Id = device.Id, DeviceName = device.DeviceName + "_" + i };
                            deviceViewModel.ChannelViewModels = new ObservableCollection<ChannelViewModel>();
                            logger.Info($"DeviceName={device.DeviceName}, ChannelCount={device.ChannelInfos?.Count ?? 0}");
                            // A null ChannelInfos throws here. The outer catch then clears the
                            // devices listed so far and returns before Inited is set, so the next
                            // load starts from an empty list.
                            foreach (var channel in device.ChannelInfos)
                            {
                                // The service's channel Index is cast to uint; the label is the
                                // localized channel text plus the index, so index 2 gives
                                // "<text>_2".
                                deviceViewModel.ChannelViewModels.Add(new ChannelViewModel() { Index = (uint)channel.Index, ChannelName = Language.RGBCorrection_BS0010 + $"_{channel.Index}", R = channel.R, G = channel.G, B = channel.B });
                            }
                            DeviceViewModels.Add(deviceViewModel);
                            i++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error($"GetLEDDeviceChannel failed.", ex);
                    DeviceViewModels.Clear();
                    // Returning here also skips creating the timer and calling
                    // RGBTitleViewModel.Show, so Timer stays null until a later load succeeds.
                    return;
                }
                //初始化定时器
                Timer = new System.Threading.Timer(PageChangedTimerCallback);

                // The timer above is created with no due time, so it fires only after SaveInfo,
                // Reset or SetOfficialConfiguration call Change; setting Inited after it keeps
                // both the list and the timer from being rebuilt.
                Inited = true;
            }
            if (ProductNickNameDtos == null)
            {
                // If ConstConfig has no list yet this stays null and is tried again on the next
                // load; once set it is not refreshed.
                ProductNickNameDtos = ConstConfig.ProductNickNameDtos;
            }
            // Turned back on at every load; IsVisibleChanged turns it off when the title view is
            // not started.
            IsEnableDevice = true;
            // The title view and its event subscription are created once, so the handler is never
            // attached twice.
            if (RGBTitleViewModel is null)
            {
                RGBTitleViewModel = new RGBTitleViewModel();
                RGBTitleViewModel.IsVisibleChanged += IsVisibleChanged;
            }
            // Shown on every load, not only the first.
            RGBTitleViewModel.Show();
        }
        /// <summary>
        /// 设备显示隐藏
        /// </summary>
        private void IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsStart is read when the title view's visibility changes; true runs the start path,
            // false disables the device controls.
            if (RGBTitleViewModel.IsStart)
            {
                // With no devices nothing is set up and IsEnableDevice keeps its current value.
                if (DeviceViewModels.Count == 0)
                {
                    return;
                }
                //设置中继灯效
                nordeTiaEasyCalc_LEDParameter lEDParameter = new nordeTiaEasyCalc_LEDParameter();
                // White, with full brightness and fixed speed, sensitivity and LED count, sent as
                // an atmosphere-sync effect before the lookup runs.
                RGB rGB = new RGB() { B = 255, G = 255, R = 255 };
                nordeTiaEasyCalc_LEDType lEDType = nordeTiaEasyCalc_LEDType.AtmosLED;
                lEDParameter.Color = rGB;
                lEDParameter.LEDType = lEDType;
                lEDParameter.Speed = 5;
                lEDParameter.Brightness = 1f;
                lEDParameter.Sensitivity = 10;
                lEDParameter.LEDCount = 100;
                ledApiService.Service.SetAtmosSyncLightingEffect(lEDParameter);
                // Cleared before the lookup so a match from an earlier start does not carry over.
                IsExistDataToService = false;
                if (evreNia_DeviceType == evreNia_DeviceType.MemoryChip)
                {
                    // Memory chips match the identify id against each entry's ProductIdentifyId;
                    // entries without one are skipped.
                    TryApplyNickNameCorrections(ProductIdentifyId, p => p.ProductIdentifyId, requireProductIdentifyId: true);
                }
                else
                {
                    // Other device types match the device name against each entry's ProductName.
                    TryApplyNickNameCorrections(DeviceName, p => p.ProductName, requireProductIdentifyId: false);
                }
            }
            else
            {
                IsEnableDevice = false;
            }
            // Only a show with a match reselects the first device and channel; hiding leaves the
            // user's selection as it is.
            if (RGBTitleViewModel.IsStart && IsExistDataToService)
            {
                // The early return for an empty list guarantees a device here, so SelectedDevice
                // is not null.
                SelectedDevice = DeviceViewModels.FirstOrDefault();
                // A device with no channels leaves SelectedChannel unchanged.
                if (SelectedDevice.ChannelViewModels.Count > 0)
                {
                    SelectedChannel = SelectedDevice.ChannelViewModels.FirstOrDefault();
                }
            }
        }

        private bool RgbInRange(ProductNickNameDto item)
        {
            // Accepts an entry only if all three factors lie in the inclusive range 0.25 to 1.0,
            // the range SaveInfo enforces; (1.0, 0.8, 0.25) passes, (1.0, 0.2, 0.9) does not.
            return item.RgbRed >= CorrectionMin && item.RgbRed <= CorrectionMax && item.RgbGreen >= CorrectionMin && item.RgbGreen <= CorrectionMax && item.RgbBlue >= CorrectionMin && item.RgbBlue <= CorrectionMax;
        }

        /// <summary>
        /// 判断以 / 分隔的任一非空片段是否包含于容器名中。
        /// </summary>
        private bool AnySegmentContained(string containerUpper, string patternField)
        {
            // The caller passes the container already upper-cased; only each pattern segment is
            // upper-cased here, which makes the match case-insensitive. A null or blank pattern
            // never matches.
            if (string.IsNullOrWhiteSpace(patternField))
            {
                return false;
            }
            // The pattern "ab / / Cd" splits into "ab ", " " and " Cd", trimmed to "ab", "" and
            // "Cd"; the empty one is skipped and a container "XCDY" matches on "CD".
            foreach (var seg in patternField.Split('/'))
            {
                var s = seg.Trim();
                if (s.Length == 0)
                {
                    continue;
                }
                if (containerUpper.Contains(s.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 按容器名与 ProductName/ProductIdentifyId 中的任一非空片段做子串匹配，匹配成功时记录官方校正值。
        /// </summary>
        private void TryApplyNickNameCorrections(string containerUpper, Func<ProductNickNameDto, string> matchField, bool requireProductIdentifyId)
        {
            // Returns without touching the Colorful values or IsExistDataToService when there is
            // no list or no key.
            if (ProductNickNameDtos == null || string.IsNullOrWhiteSpace(containerUpper))
            {
                return;
            }
            // Entries are filtered by a Chinese product type label; device types with no label,
            // such as water cooler and USB LED, stop here and never get an official correction.
            var typeName = GetProductTypeName(evreNia_DeviceType);
            if (string.IsNullOrWhiteSpace(typeName))
            {
                return;
            }
            // Upper-cased once here so AnySegmentContained only has to upper-case pattern
            // segments.
            containerUpper = containerUpper.ToUpper().Trim();
            // The loop does not stop at a match: each matching entry overwrites the Colorful
            // values and DataTime, so the last match in list order wins.
            foreach (var item in ProductNickNameDtos.Where(p => p.ProductType == typeName))
            {
                // ProductName must be non-blank even when matching on ProductIdentifyId.
                if (string.IsNullOrWhiteSpace(item.ProductName))
                {
                    continue;
                }
                if (requireProductIdentifyId && string.IsNullOrWhiteSpace(item.ProductIdentifyId))
                {
                    continue;
                }
                if (RgbInRange(item) is false)
                {
                    continue;
                }
                // matchField may return null; the null-conditional keeps it null, and
                // AnySegmentContained rejects null.
                var pattern = matchField(item)?.Trim();
                if (!AnySegmentContained(containerUpper, pattern))
                {
                    continue;
                }
                ApplyCorrectionToAllChannels(item.RgbRed, item.RgbGreen, item.RgbBlue);
                IsExistDataToService = true;
                DataTime = item.CreatedTime.ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// Only stores the three values in ColorfulR/G/B; channels take them when
        /// SetOfficialConfiguration runs.
        /// </summary>
        private void ApplyCorrectionToAllChannels(float r, float g, float b)
        {
            ColorfulR = r;
            ColorfulG = g;
            ColorfulB = b;
        }

        /// <summary>
        /// 获取产品类型中文名称
        /// </summary>
        private string GetProductTypeName(evreNia_DeviceType deviceType)
        {
            // These labels are compared with == against each entry's ProductType, so they must
            // match it exactly; the empty string for other types makes TryApplyNickNameCorrections
            // return early.
            switch (deviceType)
            {
                case evreNia_DeviceType.GraphicsCard: return "显卡";
                case evreNia_DeviceType.MotherBoard: return "主板";
                case evreNia_DeviceType.MemoryChip: return "内存";
                case evreNia_DeviceType.Keyboard: return "键盘";
                default: return "";
            }
        }

        /// <summary>
        /// 保存校正值
        /// </summary>
        private void SaveConfig()
        {
            // Rebuilds the whole list from DeviceViewModels and replaces the stored one, so the
            // file mirrors the current view, including the "_i" suffixed device names.
            List<DeviceChannelInfo> infos = new List<DeviceChannelInfo>();
            foreach (var item in DeviceViewModels)
            {
                DeviceChannelInfo deviceChannelInfo = new DeviceChannelInfo();
                deviceChannelInfo.Id = item.Id;
                deviceChannelInfo.DeviceName = item.DeviceName;
                deviceChannelInfo.ChannelInfos = new List<RGBChannelInfo>();
                var i = 0;
                foreach (var ch in item.ChannelViewModels)
                {
                    // The stored Index is the channel's real ChannelViewModel.Index, not its
                    // position in the list.
                    deviceChannelInfo.ChannelInfos.Add(new torveNex.Contracts.LED.RGBChannelInfo() { B = ch.B, G = ch.G, R = ch.R, Index = (int)ch.Index});
                    i++;
                }
                infos.Add(deviceChannelInfo);
            }
            configManager.Config.DeviceChannelInfos = infos;
            // Reached through SetLEDDeviceChannel only after every channel was sent.
            configManager.SaveConfig();
        }

        /// <summary>
        /// 页面变化
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            // Runs on a thread-pool thread when the one-shot timer fires.
            try
            {
                SetLEDDeviceChannel();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleared whether the apply succeeded or not, ending the loading state set by
                // SaveInfo, Reset or SetOfficialConfiguration.
                Loading = false;
            }
        }

        private DeviceViewModel selectedDevice;

        public DeviceViewModel SelectedDevice
        {
            // Null disables the channel list and all three inputs; a device enables only the
            // channel list, and the inputs wait for a channel. SelectedChannel is not cleared when
            // the device changes.
            get => selectedDevice; set
            {
                if (Equals(selectedDevice, value))
                    return;
                selectedDevice = value;
                OnPropertyChanged(nameof(SelectedDevice));
                if (selectedDevice == null)
                {
                    IsEnabledChannelViewModel = IsEnabledR = IsEnabledG = IsEnabledB = false;
                }
                else
                {
                    IsEnabledChannelViewModel = true;
                }
            }
        }
        private ChannelViewModel selectedChannel;

        public ChannelViewModel SelectedChannel
        {
            // A null channel disables the R, G and B inputs; any channel enables all three.
            get => selectedChannel; set
            {
                if (Equals(selectedChannel, value))
                    return;
                selectedChannel = value;
                OnPropertyChanged(nameof(SelectedChannel));
                if (selectedChannel == null)
                {
                    IsEnabledR = IsEnabledG = IsEnabledB = false;
                }
                else
                {
                    IsEnabledR = IsEnabledG = IsEnabledB = true;
                }
            }
        }

        private bool isEnableDevice;

        public bool IsEnableDevice { get => isEnableDevice; set { if (isEnableDevice == value) return; isEnableDevice = value; OnPropertyChanged(nameof(IsEnableDevice)); } }

        private bool isEnabledChannelViewModel;

        public bool IsEnabledChannelViewModel { get => isEnabledChannelViewModel; set { if (isEnabledChannelViewModel == value) return; isEnabledChannelViewModel = value; OnPropertyChanged(nameof(IsEnabledChannelViewModel)); } }

        private bool isEnabledR;

        public bool IsEnabledR { get => isEnabledR; set { if (isEnabledR == value) return; isEnabledR = value; OnPropertyChanged(nameof(IsEnabledR)); } }

        private bool isEnabledG;

        public bool IsEnabledG { get => isEnabledG; set { if (isEnabledG == value) return; isEnabledG = value; OnPropertyChanged(nameof(IsEnabledG)); } }

        private bool isEnabledB;

        public bool IsEnabledB { get => isEnabledB; set { if (isEnabledB == value) return; isEnabledB = value; OnPropertyChanged(nameof(IsEnabledB)); } }

        /// <summary>
        /// 保存数据
        /// </summary>
        public void SaveInfo()
        {
            // Only the selected channel is range-checked, though the apply that follows sends
            // every channel.
            if (SelectedChannel is null)
            {
                return;
            }
            // R = 1.2 fails here and shows "R" plus the localized text and the range built from
            // CorrectionMin and CorrectionMax; checking stops at the first bad component.
            if (SelectedChannel.R < CorrectionMin || SelectedChannel.R > CorrectionMax)
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, "R" + Language.RGBCorrection_BS0011 + $"（{CorrectionMin}~{CorrectionMax}）", "");
                return;
            }
            if (SelectedChannel.G < CorrectionMin || SelectedChannel.G > CorrectionMax)
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, "G" + Language.RGBCorrection_BS0011 + $"（{CorrectionMin}~{CorrectionMax}）", "");
                return;
            }
            if (SelectedChannel.B < CorrectionMin || SelectedChannel.B > CorrectionMax)
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, "B" + Language.RGBCorrection_BS0011 + $"（{CorrectionMin}~{CorrectionMax}）", "");
                return;
            }
            if (SelectedDevice is null || SelectedChannel is null)
            {
                return;
            }
            // Stays true until the timer callback's finally block.
            Loading = true;
            // One-shot: fires once after 500 ms; a second call within that time moves the due time
            // back, so quick repeated saves lead to a single apply.
            Timer?.Change(ApplyDelayMs, Timeout.Infinite);
        }
        /// <summary>
        /// SetLEDDeviceChannel
        /// </summary>
        public void SetLEDDeviceChannel()
        {
            // These copies only feed the error log, taken before the loop so the log shows the
            // selection as it was when the apply began.
            var SelectedDevice = this.SelectedDevice;
            var SelectedChannel = this.SelectedChannel;

            try
            {
                // Every channel of every device is sent to the device, matching what SaveConfig
                // writes, so Reset and SetOfficialConfiguration apply even with no selection.
                foreach (var device in DeviceViewModels)
                {
                    foreach (var ch in device.ChannelViewModels)
                    {
                        // Sent with the device Id read at load and the channel's own index,
                        // converted back to int.
                        ledApiService.Service.SetLEDDeviceChannel(device.Id, (int)ch.Index, ch.R, ch.G, ch.B);
                    }
                }
                // Runs only after all sends succeed; an exception in any send skips the remaining
                // channels and the save and is logged below.
                SaveConfig();
            }
            catch (Exception ex)
            {
                logger.Error($"SetLEDDeviceChannel failed. deviceId={SelectedDevice?.Id}, channelIndex={SelectedChannel?.Index}", ex);
            }
        }
        /// <summary>
        /// 恢复默认
        /// </summary>
        public void Reset()
        {
            Loading = true;
            foreach (var item in DeviceViewModels)
            {
                foreach (var ch in item.ChannelViewModels)
                {
                    // 1 is CorrectionMax, the upper end of the range SaveInfo accepts.
                    ch.B = ch.R = ch.G = 1;
                }
            }
            // Same delayed one-shot apply as SaveInfo; no selection is needed because the apply
            // sends all channels.
            Timer?.Change(ApplyDelayMs, Timeout.Infinite);
        }
        /// <summary>
        /// 官方配置
        /// </summary>
        public void SetOfficialConfiguration()
        {
            Loading = true;
            // An empty list clears Loading at once, since no timer is armed to clear it.
            if (DeviceViewModels is null || DeviceViewModels.Count == 0)
            {
                Loading = false;
                return;
            }
            foreach (var item in DeviceViewModels)
            {
                foreach (var ch in item.ChannelViewModels)
                {
                    // Copies the factors left by the last matching lookup, or the default 1 if
                    // none has matched, into every channel.
                    ch.R = ColorfulR; ch.G = ColorfulG; ch.B = ColorfulB;
                }
            }
            Timer?.Change(ApplyDelayMs, Timeout.Infinite);
        }

        /// <summary>
        /// Device row holding the service Id, the display name with its position suffix, and its
        /// channels; NotifyOfPropertyChange takes the property name from the calling member.
        /// </summary>
        public class DeviceViewModel : PropertyChangedBase
        {
            private string id;

            public string Id { get => id; set { if (string.Equals(id, value, StringComparison.Ordinal)) return; id = value; NotifyOfPropertyChange(); } }

            private string deviceName;

            public string DeviceName { get => deviceName; set { if (string.Equals(deviceName, value, StringComparison.Ordinal)) return; deviceName = value; NotifyOfPropertyChange(); } }

            private ObservableCollection<ChannelViewModel> channelViewModels = new ObservableCollection<ChannelViewModel>();

            public ObservableCollection<ChannelViewModel> ChannelViewModels { get => channelViewModels; set { if (Equals(channelViewModels, value)) return; channelViewModels = value; NotifyOfPropertyChange(); } }
        }

        /// <summary>
        /// One channel row: the index reported by the service, a display label, and the three
        /// correction factors that SaveInfo validates and the apply sends.
        /// </summary>
        public class ChannelViewModel : PropertyChangedBase
        {
            private uint index;

            /// <summary>
            /// Kept as uint here and converted to int when sent and saved.
            /// </summary>
            public uint Index { get => index; set { if (index == value) return; index = value; NotifyOfPropertyChange(); } }

            private string channelName;

            public string ChannelName { get => channelName; set { if (string.Equals(channelName, value, StringComparison.Ordinal)) return; channelName = value; NotifyOfPropertyChange(); } }

            private float r;

            public float R { get => r; set { if (r == value) return; r = value; NotifyOfPropertyChange(); } }

            private float g;

            public float G { get => g; set { if (g == value) return; g = value; NotifyOfPropertyChange(); } }

            private float b;

            public float B { get => b; set { if (b == value) return; b = value; NotifyOfPropertyChange(); } }
        }

        /// <summary>
        /// Created in OnViewLoaded with no due time and null until a load succeeds; each user
        /// action arms it once with Change, and its callback performs the apply.
        /// </summary>
        protected System.Threading.Timer Timer;
    }
}
