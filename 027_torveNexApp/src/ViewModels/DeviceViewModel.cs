/*
 * Builds one device list when constructed and lets the user pick from it. The list holds entries
 * made from the LED service's device infos plus one entry per enumerated NvCard. The same
 * collection is handed to both the big and small child view models, and both report picks through
 * one SelectedDeviceChanged handler. That handler checks a connected-devices bit mask, may ask the
 * user and publish a disconnect event, and may run a one-time colour prompt before setting
 * SelectedDevice. A DeviceConnectedEventArg from the aggregator, or a call to Back, clears the
 * selection again.
 */
using Castle.Core.Logging;
using evreNia.Contracts;
using evreNia.NVAPI.CSharp;
using torveNex.App.BindingModels;
using torveNex.App.ViewModels.Devices;
using torveNex.App.ViewModels.Devices.DRAM;
using torveNex.App.ViewModels.Devices.GCard;
using torveNex.App.ViewModels.Devices.MBoard;
using torveNex.ConfigManager;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using MvvmDialogs;
using Newtonsoft.Json;
using DeviceType = torveNex.App.BindingModels.DeviceType;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using UltraSelectViewModel = torveNex.App.ViewModels.HardwareControl1.Device.GCard.UltraSelectViewModel;

namespace torveNex.App.ViewModels
{
    public class DeviceViewModel : Screen, IHandle<DeviceConnectedEventArg>
    {
        BaseDevice _SelectedDevice;
        private IWindowManager windowManager;
        IEventAggregator eventAggregator;
        public DeviceBigViewModel DeviceBigViewModel { get => deviceBigViewModel; set { if (Equals(deviceBigViewModel, value)) return; deviceBigViewModel = value; OnPropertyChanged(nameof(DeviceBigViewModel)); } }
        public DeviceSmallViewModel DeviceSmallViewModel { get => deviceSmallViewModel; set { if (Equals(deviceSmallViewModel, value)) return; deviceSmallViewModel = value; OnPropertyChanged(nameof(DeviceSmallViewModel)); } }
        public BaseDevice SelectedDevice { get => _SelectedDevice; set { if (Equals(_SelectedDevice, value)) return; _SelectedDevice = value; OnPropertyChanged(nameof(SelectedDevice)); } }

        /// <summary>
        /// Both child view models get this same collection, so entries added in the constructor
        /// appear in both views.
        /// </summary>
        BindableCollection<BaseDevice> Devices = new BindableCollection<BaseDevice>();
        ILogger logger;
        IConfigManager<GlobalLightingConfig> configManager;
        DeviceBigViewModel deviceBigViewModel = new DeviceBigViewModel();
        DeviceSmallViewModel deviceSmallViewModel = new DeviceSmallViewModel();
        IConfigManagerFactory configManagerFactory;
        IServiceApi<ILEDAPIService> ledServiceApi;
        /// <summary>
        /// lcdServiceApi is only passed on to each NVCardViewModel and is never stored here.
        /// </summary>
        public DeviceViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IConfigManager<GlobalLightingConfig> configManager, IServiceApi<ILEDAPIService> ledServiceApi, IServiceApi<ILCDAPIService> lcdServiceApi)
        {
            this.ledServiceApi = ledServiceApi;
            this.configManagerFactory = configManagerFactory;
            this.configManager = configManager;
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            logger = logFactory.Create(GetType());
            // Subscribing registers this instance with the aggregator, so Handle receives
            // DeviceConnectedEventArg messages.
            eventAggregator.Subscribe(this);
            DeviceBigViewModel.Devices = Devices;
            DeviceSmallViewModel.Devices = Devices;
            DeviceBigViewModel.SelectedDeviceChanged += SelectedDeviceChanged;
            DeviceSmallViewModel.SelectedDeviceChanged += SelectedDeviceChanged;
            try
            {
                List<evreNia_LEDCalc_LightingDeviceInfo> lightingDeviceInfoList = null;
                if (ledServiceApi != null)
                {
                    // Locking on the Service object serialises GetDeviceInfos with any other code
                    // that locks the same object.
                    lock (ledServiceApi.Service)
                    {
                        lightingDeviceInfoList = ledServiceApi.Service.GetDeviceInfos();
                    }
                }
                if (lightingDeviceInfoList != null)
                {
                    // All MBOARD infos go into a single DRAMViewModel, while only the first
                    // MAINBOARD info is used. For example, two MBOARD infos and one MAINBOARD info
                    // give two list entries.
                    var mbInfos = lightingDeviceInfoList.Where(x => x.DeviceType == evreNia_DeviceType.MBOARD).ToList();
                    if (mbInfos.Count() > 0)
                    {
                        Devices.Add(new DRAMViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, mbInfos));
                    }
                    var mInfos = lightingDeviceInfoList.Where(x => x.DeviceType == evreNia_DeviceType.MAINBOARD).ToList();
                    if (mInfos.Count() > 0)
                    {
                        Devices.Add(new MBoardViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, mInfos.First()));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            // This is a separate try block, so a failed LED query does not stop card enumeration.
            // A throw partway through the loop keeps the cards already added.
            try
            {
                foreach (var item in NvCard.EnumNvCard())
                {
                    Devices.Add(new NVCardViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, configManager, ledServiceApi, lcdServiceApi, item));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// The three type checks are independent ifs, so a device of any other type is never
        /// selected. If the user answers No, the previous selection stays.
        /// </summary>
        void SelectedDeviceChanged(BaseDevice device)
        {
            if (device.DeviceType == DeviceType.MotherBoard)
            {
                // ConnectedDevices is treated as a bit mask, and ANDing it with the MAINBOARD
                // value tests only that flag. A zero result selects the device without asking.
                if ((configManager.Config.ConnectedDevices & (int)evreNia_DeviceType.MAINBOARD) != 0)
                {
                    if (windowManager.ShowMessageBoxEx(device.DisplayName + Language.Normal_MS0006, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // The disconnect event is published before SelectedDevice changes, so
                        // subscribers get it ahead of the property notification.
                        eventAggregator.Publish(new DeviceDisconnectedEventArg() { DeviceType = evreNia_DeviceType.MAINBOARD });
                        SelectedDevice = device;
                    }
                }
                else
                {
                    SelectedDevice = device;
                }

            }
            if (device.DeviceType == DeviceType.DRAM)
            {
                // DRAM entries are gated by the MBOARD bit, which matches the MBOARD infos they
                // were built from in the constructor.
                if ((configManager.Config.ConnectedDevices & (int)evreNia_DeviceType.MBOARD) != 0)
                {
                    if (windowManager.ShowMessageBoxEx(device.DisplayName + Language.Normal_MS0006, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        eventAggregator.Publish(new DeviceDisconnectedEventArg() { DeviceType = evreNia_DeviceType.MBOARD });
                        SelectedDevice = device;
                    }
                }
                else
                {
                    SelectedDevice = device;
                }

            }
            if (device.DeviceType == DeviceType.GraphicsCard)
            {
                // Any exception in the colour prompt is logged and swallowed, so the card is still
                // selected below.
                try
                {
                    var nvdevice = device as torveNex.App.ViewModels.Devices.GCard.NVCardViewModel;
                    if (nvdevice != null)
                    {
                        // The prompt is limited to cards whose main type is RTX30_28 and whose
                        // name contains one of the two substrings.
                        if (nvdevice.NvCard.CardInfo.cardMainType == evreNia_CardMainType.RTX30_28)
                        {
                            if (nvdevice.NvCard.Name.Contains("RTX 3080") || nvdevice.NvCard.Name.Contains("RTX 3070"))
                            {
                                // The config path is built from the card ID, so each card reads
                                // and saves its own config.
                                var gcardconfigManager = configManagerFactory.CreateConfigManager<torveNex.ConfigManager.GCardConfig>(SpecialPath.GetConfigPath<GCardConfig>(nvdevice.NvCard.ID));

                                // The dialog runs only while the manager reports IsDefaultConfig
                                // as true.
                                if (gcardconfigManager.IsDefaultConfig == true)
                                {
                                    UltraSelectViewModel GcarddeviceView = new UltraSelectViewModel();
                                    windowManager.ShowDialog(GcarddeviceView);
                                    // Only IsWhite being true stores 1. Any other value stores 0.
                                    if (GcarddeviceView.IsWhite == true)
                                    {
                                        nvdevice.DeviceColor = 1;
                                    }
                                    else
                                    {
                                        nvdevice.DeviceColor = 0;
                                    }
                                    // The image is rebuilt from the new DeviceColor, and that same
                                    // value is then written to the card's config and saved.
                                    nvdevice.InitDeviceImage();
                                    gcardconfigManager.Config.Color = nvdevice.DeviceColor;
                                    gcardconfigManager.SaveConfig();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.ToString());
                }
            
                SelectedDevice = device;
 
            }
        }
        /// <summary>
        /// Clearing SelectedDevice drops the open device, leaving only the shared list.
        /// </summary>
        public void Back()
        {
            SelectedDevice = null;
        }



        public void Handle(DeviceConnectedEventArg arg)
        {
            // A null message is ignored.
            if (arg != null)
            {
                // GPU connection messages never clear the selection.
                if(arg.DeviceType== evreNia_DeviceType.GPU)
                {
                    return;
                }
                // The cast compares the two enums by their underlying numeric values, so the
                // selection clears only when those numbers match.
                if (SelectedDevice!=null&&SelectedDevice.DeviceType == (DeviceType)arg.DeviceType)
                {
                    SelectedDevice = null;
                }
            }
        }
    }
    /// <summary>
    /// This is the message type handled by Handle above, carrying the type of the device that was
    /// connected.
    /// </summary>
    public class DeviceConnectedEventArg
    {
        public evreNia_DeviceType DeviceType { get; set; }
    }
    /// <summary>
    /// SelectedDeviceChanged publishes this message after the user agrees to take over a
    /// motherboard or DRAM device.
    /// </summary>
    public class DeviceDisconnectedEventArg
    {
        public evreNia_DeviceType DeviceType { get; set; }
    }
    /// <summary>
    /// Each property raises a change notification only when the new value differs from the stored
    /// one. IsShow starts as true.
    /// </summary>
    public class ColorButtonModel : PropertyChangedBase
    {
        bool _IsChecked;
        System.Windows.Media.Color _Color;
        bool _ISShow = true;
        public bool IsChecked { get => _IsChecked; set { if (_IsChecked == value) return; _IsChecked = value; this.NotifyOfPropertyChange("IsChecked"); } }
        public System.Windows.Media.Color Color { get => _Color; set { if (System.Windows.Media.Color.Equals(_Color, value)) return; _Color = value; this.NotifyOfPropertyChange("Color"); } }

        public bool IsShow { get => _ISShow; set { if (_ISShow == value) return; _ISShow = value; this.NotifyOfPropertyChange("IsShow"); } }
    }
}
