/*
 * Builds and maintains the list of hardware device view models shown by the app. The constructor
 * enumerates NVIDIA cards and queries the LED service for lighting devices, grouped by type. It
 * adds notebook view models, then starts two background tasks: one probes serial ports for a power
 * supply, and one retries LoadLCD once per second until it completes. Each device goes into
 * Devices, the master list that Dispose walks, and into one or more category collections
 * (LEDDevices, USBDevices, OtherDevices) according to what it supports. Earphone and notebook
 * messages from the event aggregator add, remove or select devices later, and
 * SelectedDeviceChanged applies per-type rules before raising SelectedAllDeviceChanged.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using evreNia.Contracts;
using evreNia.Contracts.Audio.Enum;
using evreNia.Contracts.LCD;
using evreNia.Contracts.LED;
using evreNia.Contracts.PowerSupply;
using evreNia.NVAPI.CSharp;
using torveNex.App.BindingModels;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.App.ViewModels.HardwareControl1.Device.AccessEquipment;
using torveNex.App.ViewModels.HardwareControl1.Device.DRAM;
using torveNex.App.ViewModels.HardwareControl1.Device.GCard;
using torveNex.App.ViewModels.HardwareControl1.Device.Keyboard;
using torveNex.App.ViewModels.HardwareControl1.Device.LCD;
using torveNex.App.ViewModels.HardwareControl1.Device.MBoard;
using torveNex.App.ViewModels.HardwareControl1.Device.PowerSupply;
using torveNex.App.ViewModels.HardwareControl1.Device.USBLED;
using torveNex.App.ViewModels.HardwareControl1.Device.Controller;
using torveNex.App.Common;
using torveNex.App.EventMessages;
using torveNex.ConfigManager;
using torveNex.Contracts;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using torveNex.App;
using torveNex.Web.nordeTiaServer;
using torveNex.Utils;
using Stylet;
using DeviceType = torveNex.App.BindingModels.DeviceType;

namespace torveNex.App.ViewModels.HardwareControl1.Device
{
    /// <summary>
    /// 设备检测类
    /// </summary>
    public class DeviceDetector : Screen, IHandle<EarphoneEventMessage>, IHandle<NotebookEventMessage>, IDisposable
    {
        private IWindowManager _windowManager;
        private IEventAggregator _eventAggregator;
        private ILogger _logger;
        private IConfigManager<GlobalLightingConfig> _configManager;
        private IConfigManagerFactory _configManagerFactory;
        private IServiceApi<ILEDAPIService> _ledServiceApi;
        private IServiceApi<ILCDAPIService> _lcdServiceApi;
        private ILoggerFactory _logFactory;
        private IHardwareMonitor _hardwareMonitor;
        private NotebookManagerWrapper _notebook;
        private IConfigManager<EarphoneConfig> _earphoneConfigManager;
        private PowerEventMessage _powerEvent;
        private readonly IViewModelFactory viewModelFactory;
        private ILanguageManager _languageManager;
        /// <summary>
        /// Loop flag for the LCD retry task started in the constructor; LoadLCD sets it true only
        /// after both of its passes finish, which ends the loop.
        /// </summary>
        private bool IsLoadLCD;

        /// <summary>
        /// Number of DRAM entries reported by the LED service; stays 0 when none are reported or
        /// the LED query fails.
        /// </summary>
        private int _dramCount;
        /// <summary>
        /// Raised from Handle(NotebookEventMessage) after the notebook view model has gone through
        /// SelectedDeviceChanged.
        /// </summary>
        public event Action<BaseDevice>? OnNotebookDetected;
        /// <summary>
        /// Raised after every LoadLCD attempt (from its finally, so also on failure), after a power
        /// supply is added, and after every earphone message; the LoadLCD call runs on a
        /// thread-pool task, not the UI thread.
        /// </summary>
        public event Action? OnUSBDevicedDetected;
        public int DramCount
        {
            get => _dramCount;
            set
            {
                // Equality guard so bound views get no change notification when the value is
                // unchanged.
                if (_dramCount == value) return;
                _dramCount = value;
                this.OnPropertyChanged(nameof(DramCount));
            }
        }

        /// <summary>
        /// Devices that expose lighting control; the same instance may also sit in USBDevices or
        /// OtherDevices, so these collections overlap rather than partition Devices.
        /// </summary>
        private BindableCollection<BaseDevice> _ledDevices = new BindableCollection<BaseDevice>();
        public BindableCollection<BaseDevice> LEDDevices
        {
            get => _ledDevices;
            set
            {
                if (Equals(_ledDevices, value)) return;
                _ledDevices = value;
                this.OnPropertyChanged(nameof(LEDDevices));
            }
        }
        private BindableCollection<BaseDevice> _usbDevices = new BindableCollection<BaseDevice>();
        public BindableCollection<BaseDevice> USBDevices
        {
            get => _usbDevices;
            set
            {
                if (Equals(_usbDevices, value)) return;
                _usbDevices = value;
                this.OnPropertyChanged(nameof(USBDevices));
            }
        }
        private BindableCollection<BaseDevice> _otherDevices = new BindableCollection<BaseDevice>();
        public BindableCollection<BaseDevice> OtherDevices
        {
            get => _otherDevices;
            set
            {
                if (Equals(_otherDevices, value)) return;
                _otherDevices = value;
                this.OnPropertyChanged(nameof(OtherDevices));
            }
        }
        /// <summary>
        /// Set through SelectedDeviceChanged and cleared by Back or by
        /// Handle(DeviceConnectedEventArg).
        /// </summary>
        public BaseDevice? SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                if (Equals(_selectedDevice, value)) return;
                _selectedDevice = value;
                this.OnPropertyChanged(nameof(SelectedDevice));
            }
        }
        private BaseDevice? _selectedDevice;

        /// <summary>
        /// Master list of every detected device; every category add in this class is paired with an
        /// add here, and Dispose walks only this list.
        /// </summary>
        public BindableCollection<BaseDevice> Devices = new BindableCollection<BaseDevice>();

        /// <summary>
        /// Detection runs in a fixed order: graphics cards, LED-service devices, then notebook view
        /// models; power supply and LCD detection run afterwards on background tasks and append to
        /// the collections later.
        /// </summary>
        public DeviceDetector(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IHardwareMonitor hardwareMonitor, IConfigManagerFactory configManagerFactory, IConfigManager<GlobalLightingConfig> configManager, IConfigManager<EarphoneConfig> earphoneConfigManager, IServiceApi<ILEDAPIService> ledServiceApi, IServiceApi<ILCDAPIService> lcdServiceApi, NotebookManagerWrapper notebookManager, ILanguageManager languageManager, IiGameServerClient iiGameServerClient, PowerEventMessage powerEvent ,IViewModelFactory viewModelFactory)
        {
            _hardwareMonitor = hardwareMonitor;
            _ledServiceApi = ledServiceApi;
            _configManagerFactory = configManagerFactory;
            _configManager = configManager;
            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
            _lcdServiceApi = lcdServiceApi;
            _logFactory = logFactory;
            _earphoneConfigManager = earphoneConfigManager;
            _notebook = notebookManager;
            _languageManager = languageManager;
            _powerEvent = powerEvent;
            this.viewModelFactory = viewModelFactory;
            _logger = logFactory.Create(GetType());
            // Registers the Handle methods for earphone and notebook messages; Dispose
            // unsubscribes.
            _eventAggregator.Subscribe(this);
            //电脑支持的显卡
            try
            {
                // A null result from card enumeration simply skips this block.
                var nvcards = NvCard.EnumNvCard();
                if (nvcards != null)
                {
                    foreach (var nvCard in nvcards)
                    {
                        // The name check lower-cases first, so it is case-insensitive; a card
                        // named "GeForce RTX 4070 Laptop GPU" contains "laptop" and is not added
                        // here.
                        if (!nvCard.Name.ToLower().Contains("laptop") && !nvCard.Name.ToLower().Contains("graphics device"))
                        {
                            var nVCardViewModel = new NVCardViewModel(_windowManager, _languageManager, _eventAggregator, logFactory, _hardwareMonitor, _configManagerFactory, _configManager, _ledServiceApi, _lcdServiceApi, iiGameServerClient, nvCard);
                            // A card without an LED container is still listed, and still added to
                            // LEDDevices, but flagged as not supporting LED.
                            if (nVCardViewModel.LEDContainerViewModel == null)
                            {
                                nVCardViewModel.IsSupportLED = false;
                            }
                            Devices.Add(nVCardViewModel);
                            LEDDevices.Add(nVCardViewModel);
                            OtherDevices.Add(nVCardViewModel);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while enumerating cards is logged and LED-service detection below
                // still runs.
                _logger.Error(e.ToString());
            }
            //支持灯效的设备
            try
            {
                // Stays null when there is no LED service API or the query does not assign it, and
                // then every LED device section below is skipped.
                List<torveNex.Contracts.LED.evreNia_LEDCalc_LightingDeviceInfo>? lightings = null;
                if (_ledServiceApi != null)
                {
                    // Locks on the service instance so this query is serialized with any other
                    // code that locks the same object.
                    lock (_ledServiceApi.Service)
                    {
                        ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () =>
                        {
                            lightings = _ledServiceApi.Service.GetDeviceInfos();
                        });
                    }
                }

                if (lightings != null)
                {
                    // Only the first motherboard entry is used; with two MBoard entries, one
                    // MBoardViewModel is built from the first and the second is ignored.
                    var lcallMBoards = lightings.Where(x => x.DeviceType == evreNia_DeviceType.evreNia_DeviceType_MBoard).ToList();
                    if (lcallMBoards.Count > 0)
                    {
                        var mBoard = new MBoardViewModel(windowManager, logFactory, configManagerFactory, _ledServiceApi, eventAggregator, iiGameServerClient, lcallMBoards.First());
                        if (mBoard.LEDViewModel != null)
                        {
                            LEDDevices.Add(mBoard);
                            OtherDevices.Add(mBoard);
                        }
                        // The motherboard enters OtherDevices if it has LED, overclocking or
                        // LED-order support; the Contains check stops a second insert when the LED
                        // branch already added it.
                        if (mBoard.MBoardOverclockingViewModel != null || mBoard.LEDOrderViewModel != null)
                        {
                            if (!OtherDevices.Contains(mBoard))
                            {
                                OtherDevices.Add(mBoard);
                            }
                        }
                        // The motherboard is always added to Devices, even when it lands in no
                        // category collection.
                        Devices.Add(mBoard);
                    }
                    //内存检测
                    var lcallDRAMs = lightings.Where(x => x.DeviceType == evreNia_DeviceType.evreNia_DeviceType_DRAM).ToList();
                    if (lcallDRAMs.Count > 0)
                    {
                        // All DRAM entries go into one view model; four reported modules give one
                        // DRAMViewModel and DramCount 4.
                        var dram = new DRAMViewModel(windowManager, _logFactory, _configManagerFactory, _ledServiceApi, _eventAggregator, iiGameServerClient, lcallDRAMs);
                        Devices.Add(dram);
                        LEDDevices.Add(dram);
                        // DRAM is listed under OtherDevices only when it offers RGB correction.
                        if (dram.RGBCorrectionViewModel != null)
                        {
                            OtherDevices.Add(dram);
                        }
                        DramCount = lcallDRAMs.Count();
                    }
                    var lcallControlBoxs = lightings.Where(x => x.DeviceType == evreNia_DeviceType.evreNia_DeviceType_Controller).ToList();
                    if (lcallControlBoxs.Count > 0)
                    {
                        // Each controller entry gets its own view model and is added to all three
                        // lists unconditionally.
                        foreach (var controlBox in lcallControlBoxs)
                        {
                            var controller = new ControlBoxViewModel(windowManager, _logFactory, _configManagerFactory, _ledServiceApi, _eventAggregator, controlBox);
                            Devices.Add(controller);
                            LEDDevices.Add(controller);
                            OtherDevices.Add(controller);
                        }
                    }
                    var lcallKeyboards = lightings.Where(x => x.DeviceType == evreNia_DeviceType.evreNia_DeviceType_Keyboard).ToList();
                    if (lcallKeyboards.Count > 0)
                    {
                        // Each keyboard always goes into USBDevices, but into LEDDevices only when
                        // it has an LED view model.
                        foreach (var keyboard in lcallKeyboards)
                        {
                            var k = new KeyboardViewModel(windowManager, _logFactory, _configManagerFactory, _ledServiceApi, _eventAggregator, languageManager, keyboard);
                            Devices.Add(k);
                            USBDevices.Add(k);
                            if (k.LEDViewModel != null)
                            {
                                LEDDevices.Add(k);
                            }
                        }
                    }
                    var lcallUSBLEDs = lightings.Where(x => x.DeviceType == evreNia_DeviceType.evreNia_DeviceType_USBLED).ToList();
                    if (lcallUSBLEDs.Count > 0)
                    {
                        foreach (var uSBLED in lcallUSBLEDs)
                        {
                            // USB LED devices go into Devices and, with an LED view model, into
                            // LEDDevices; they are never placed in USBDevices or OtherDevices.
                            var usbled = new USBLEDViewModel(windowManager, logFactory, configManagerFactory, _ledServiceApi, _eventAggregator, iiGameServerClient, uSBLED);
                            Devices.Add(usbled);
                            if (usbled.LEDViewModel != null)
                            {
                                LEDDevices.Add(usbled);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // One catch covers every LED section, so an exception while building, say, a
                // keyboard view model stops the USB LED section after it from running.
                _logger.Error(e.ToString());
            }

            // Notebook view models are added only when the wrapper reports it is initialized; the
            // main view model's DeviceType is forced to Notebook before it is listed.
            if (notebookManager.IsInit)
            {
                notebookManager.NotebookViewModel.DeviceType = DeviceType.Notebook;
                Devices.Add(notebookManager.NotebookViewModel);
                USBDevices.Add(notebookManager.NotebookViewModel);
                if (notebookManager.NotebookWaterCoolingViewModel != null)
                {
                    Devices.Add(notebookManager.NotebookWaterCoolingViewModel);
                    USBDevices.Add(notebookManager.NotebookWaterCoolingViewModel);
                }
            }

            // Power supply probing runs only when ConstConfig.IsNoteBook is false; the task is not
            // awaited and logs its own exceptions.
            if (!ConstConfig.IsNoteBook)
            {
                Task.Run(LoadPowerSupplyAsync);
            }
            // Resetting the flag before starting the task means the loop sleeps one second and
            // then calls LoadLCD. It keeps retrying at one-second intervals for as long as LoadLCD
            // has not set the flag, with no attempt limit.
            IsLoadLCD = false;
            Task.Run(() => {             
                while (!IsLoadLCD)
                {
                    Thread.Sleep(1000);
                    LoadLCD();
                }
                Console.WriteLine(USBDevices.Count);
            });
            
        }
        /// <summary>
        /// Probes in three steps: find PnP devices matching the fixed vendor/product ID strings,
        /// make sure each required driver is installed, then try each matching COM port. It stops
        /// at the first port that connects, so one run adds at most one power supply.
        /// </summary>
        private async Task LoadPowerSupplyAsync()
        {
            try
            {
                var allPspuDevices = PowerSupplyComPortHelper.GetPnPDevicesByVidPid("1A86", "7522", "7523");
                // With no matching device present, the method returns before any driver
                // installation is attempted.
                if (allPspuDevices.Count == 0)
                {
                    return;
                }
                foreach (var requireDriver in PowerSupplyMappings.GetRequiredDrivers(allPspuDevices))
                {
                    // A driver that fails to install only logs a warning; port probing still goes
                    // ahead.
                    if (requireDriver != EnumPowerSupplyRequiredDriver.None)
                    {
                        var installResult = await PowerSupplyDriverInstaller.EnsureInstalledAsync(requireDriver).ConfigureAwait(false);
                        if (!installResult) _logger.Warn($"电源驱动未就绪: {requireDriver}");
                    }
                }
                var pspuDevices = PowerSupplyComPortHelper.GetComPortsByVidPid("1A86", "7522", "7523");
                foreach (var device in pspuDevices)
                {
                    // Ports with an empty name are skipped without a connection attempt, because
                    // the && short-circuits.
                    if (!string.IsNullOrEmpty(device.PortName) && await TryConnectPowerSupplyAsync(device.PortName).ConfigureAwait(false))
                    {
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error($"电源探测异常: {e}");
            }
        }
        /// <summary>
        /// Returns true only after both the serial connection and the handshake succeed and the
        /// view model has been queued for adding. Every false or exception path disposes the device
        /// in finally.
        /// </summary>
        private async Task<bool> TryConnectPowerSupplyAsync(string portName)
        {
            nordeTiaDevice_PowerSupply? psuDevice = null;
            try
            {
                psuDevice = new nordeTiaDevice_PowerSupply();
                if (!psuDevice.Connect(portName))
                {
                    _logger.Warn("电源串口连接失败: " + portName);
                    return false;
                }
                // Handshake is called with an argument of 1500 and no cancellation; a false result
                // is treated like a failed connection.
                if (!await psuDevice.TryHandshakeAsync(1500, default(CancellationToken)).ConfigureAwait(false))
                {
                    _logger.Warn("电源握手失败: " + portName);
                    return false;
                }
                var powersupply = new PowerSupplySettingsViewModel(psuDevice, _logFactory, _configManagerFactory, _eventAggregator);
                // Clearing the local hands ownership to the view model, so the finally block does
                // not dispose a device that is now in use.
                psuDevice = null;
                // This code resumes on a thread-pool thread after ConfigureAwait(false), so the
                // collection updates and the event are marshalled to the UI thread.
                Execute.OnUIThread(() =>
                {
                    Devices.Add(powersupply);
                    USBDevices.Add(powersupply);
                    OnUSBDevicedDetected?.Invoke();
                });
                return true;
            }
            catch (Exception e)
            {
                _logger.Error($"电源探测异常 ({portName}): {e}");
                return false;
            }
            finally
            {
                psuDevice?.Dispose();
            }
        }

        /// <summary>
        /// Fetches a dictionary of LCD info keyed by device ID and makes two passes over it. The
        /// first adds LCDs with GC9305, GC9307 or GC9503 ICs whose key equals a graphics card's ID.
        /// The second adds every entry with any other IC version, whatever its key. IsLoadLCD is
        /// set only when both passes complete, and OnUSBDevicedDetected fires on every call.
        /// </summary>
        public void LoadLCD() 
        {
            try
            {
                Dictionary<string, LCDInfo> LCDInfos = new Dictionary<string, LCDInfo>();
                // When the injected API has no service, a local ServiceApi is created by name just
                // for this query; the view models below still receive the injected _lcdServiceApi.
                if (_lcdServiceApi.Service == null)
                {
                    _logger.Info("服务获取LCD Service为空,手动创建");
                    ServiceApi<ILCDAPIService> serviceApi = new ServiceApi<ILCDAPIService>("torveNex.LCDService");
                    LCDInfos = serviceApi.Service.GetLCDInfos();
                }
                else
                {
                    _logger.Info("存在LCD Service");
                    // A failed query here returns with the flag still false, so the retry loop
                    // calls again a second later; the finally block still raises the event.
                    try
                    {
                        LCDInfos = _lcdServiceApi.Service.GetLCDInfos();
                    }
                    catch (Exception)
                    {
                        IsLoadLCD = false;
                        return;
                    }
                    _logger.Info("LCD Info获取成功");
                }

                var nvcards = NvCard.EnumNvCard();
                if (nvcards != null)
                {
                    foreach (var nvCard in nvcards)
                    {
                        var deviceID = nvCard.ID;
                        try
                        {
                            // Matching example: a card with ID "A" and a GC9307 entry under key
                            // "A" gets an LCD view model here. A GC9305/GC9307/GC9503 entry whose
                            // key matches no card is never added by either pass.
                            if (LCDInfos != null && LCDInfos.ContainsKey(deviceID))
                            {
                                LCDInfo info = LCDInfos[deviceID];
                                if (info.LCD_IC_VERSION == LCD_IC_VERSION.GC9305 || info.LCD_IC_VERSION == LCD_IC_VERSION.GC9307 || info.LCD_IC_VERSION == LCD_IC_VERSION.GC9503)
                                {
                                    // The LCD is listed only when its inner LCDViewModel was
                                    // created.
                                    var lcd = new LCDScreenViewModel(_windowManager, _eventAggregator, _logFactory, _configManagerFactory,_lcdServiceApi, LCDInfos[deviceID], deviceID);
                                    if (lcd.LCDViewModel != null)
                                    {
                                        Devices.Add(lcd);
                                        USBDevices.Add(lcd);
                                    }
                                }
                            }
                            if (LCDInfos != null)
                            {
                                _logger.Info($"获取LCD数量 {LCDInfos.Count} ,显卡ID为 {deviceID} ");
                            }
                            else
                            {
                                _logger.Info($"App获取LCD设备为空");
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception for one card is logged and the loop moves on to the
                            // next card.
                            _logger.Error(deviceID + "获取LCD信息异常");
                            _logger.Error(ex.ToString());
                            continue;
                        }
                    }
                }
                // Coalescing to an empty dictionary lets a null service result fall through to
                // setting the flag.
                foreach (var LCD_Info in LCDInfos ?? new Dictionary<string, LCDInfo>())
                {
                    // Second pass: this condition is the exact negation of the IC check in the
                    // first pass, so each entry is considered by only one of the two passes.
                    if (LCD_Info.Value.LCD_IC_VERSION != LCD_IC_VERSION.GC9305 && LCD_Info.Value.LCD_IC_VERSION != LCD_IC_VERSION.GC9307 && LCD_Info.Value.LCD_IC_VERSION != LCD_IC_VERSION.GC9503)
                    {
                        var lcd = new LCDScreenViewModel(_windowManager, _eventAggregator, _logFactory, _configManagerFactory, _lcdServiceApi, LCD_Info.Value, LCD_Info.Key);
                        if (lcd.LCDViewModel != null)
                        {
                            Devices.Add(lcd);
                            USBDevices.Add(lcd);
                        }
                    }
                }
                IsLoadLCD = true;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
            }
            finally
            {
                OnUSBDevicedDetected?.Invoke();
            }
        }
        public event SelectedDeviceChanged SelectedAllDeviceChanged;
        /// <summary>
        /// Selects a device under per-type rules. A motherboard needs bit 0x02 of ConnectedDevices
        /// and DRAM needs bit 0x10; otherwise the call is ignored and SelectedDevice is left as it
        /// was. With ConnectedDevices 0x12 both pass; with 0x10 a motherboard selection is ignored,
        /// since 0x10 &amp; 0x02 is 0. Graphics cards may first prompt for a color, and all other
        /// types are selected directly.
        /// </summary>
        public void SelectedDeviceChanged(BaseDevice device)
        {
            if (device is not null)
            {
                if (device.DeviceType == DeviceType.MotherBoard)
                {
                    if ((_configManager.Config.ConnectedDevices & 0x02L) != 0)
                    {
                        SelectedDevice = device;
                        if (SelectedDevice != null)
                        {
                            SelectedAllDeviceChanged(SelectedDevice);
                        }
                    }
                }
                else if (device.DeviceType == DeviceType.DRAM)
                {
                    if ((_configManager.Config.ConnectedDevices & 0x10L) != 0)
                    {
                        SelectedDevice = device;
                        if (SelectedDevice != null)
                        {
                            SelectedAllDeviceChanged(SelectedDevice);
                        }
                    }
                }
                else if (device.DeviceType == DeviceType.GraphicsCard)
                {
                    // 判断3080-＞laptop
                    try
                    {
                        // The color prompt is shown only for a notebook-type NVIDIA card whose
                        // name contains "RTX 3080", "RTX 3070" or "RTX 3060 Ti" and whose per-card
                        // config is still the default.
                        if (device is NVCardViewModel nvCardViewModel)
                        {
                            if (nvCardViewModel.NvCard.CardInfo.cardMainType == evreNia_CardMainType.NVAPI_CardMainType_Notebook)
                            {
                                if (nvCardViewModel.NvCard.Name.Contains("RTX 3080") || nvCardViewModel.NvCard.Name.Contains("RTX 3070") || nvCardViewModel.NvCard.Name.Contains("RTX 3060 Ti"))
                                {
                                    // The config manager is created for this card's own config
                                    // path, keyed by the card ID, so each card keeps its own
                                    // color.
                                    var gCardConfig = _configManagerFactory.CreateConfigManager<GCardConfig>(SpecialPath.GetConfigPath<GCardConfig>(nvCardViewModel.NvCard.ID));
                                    if (gCardConfig.IsDefaultConfig)
                                    {
                                        UltraSelectViewModel ultraSelectViewModel = new UltraSelectViewModel();
                                        _windowManager.ShowDialog(ultraSelectViewModel);
                                        // A white choice maps to DeviceColor 1 and any other
                                        // choice to 0. InitDeviceImage runs after the color is set
                                        // so the image reflects it, and then the color is saved
                                        // into the card's config.
                                        if (ultraSelectViewModel.IsWhite)
                                        {
                                            nvCardViewModel.DeviceColor = 1;
                                        }
                                        else
                                        {
                                            nvCardViewModel.DeviceColor = 0;
                                        }
                                        nvCardViewModel.InitDeviceImage();
                                        gCardConfig.Config.Color = nvCardViewModel.DeviceColor;
                                        gCardConfig.SaveConfig();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure in the prompt or config step is logged, and the card is still
                        // selected below.
                        _logger.Error(e.ToString());
                    }

                    SelectedDevice = device;
                    if (SelectedDevice is not null && SelectedAllDeviceChanged is not null)
                    {
                        SelectedAllDeviceChanged(SelectedDevice);
                    }
                }
                else
                {
                    SelectedDevice = device;
                    if (SelectedDevice != null)
                    {
                        SelectedAllDeviceChanged(SelectedDevice);
                    }
                }
            }
        }

        public void Back()
        {
            SelectedDevice = null;
        }
        /// <summary>
        /// Ignores null arguments and graphics card events. Otherwise it clears the selection when
        /// the selected device's type and the event's type have the same integer value, comparing
        /// two different enums by number.
        /// </summary>
        public void Handle(DeviceConnectedEventArg arg)
        {
            if (arg is null)
            {
                return;
            }
            if (arg.DeviceType == evreNia_DeviceType.evreNia_DeviceType_GCard)
            {
                return;
            }
            if (SelectedDevice != null && (int)SelectedDevice.DeviceType == (int)arg.DeviceType)
            {
                SelectedDevice = null;
            }
        }

        /// <summary>
        /// The notebook view model goes through the same selection rules as a user selection before
        /// OnNotebookDetected is raised; a null view model does neither.
        /// </summary>
        public void Handle(NotebookEventMessage message)
        {
            if (message.ViewModel != null)
            {
                SelectedDeviceChanged(message.ViewModel);
                OnNotebookDetected?.Invoke(message.ViewModel);
            }

        }
        /// <summary>
        /// On IsExist, earphone entries are removed and rebuilt from the audio device list, and a
        /// Sentry_26 view model is added when that product is reported. On absence, earphone
        /// entries are only removed. The finally block raises OnUSBDevicedDetected for every
        /// message, null included.
        /// </summary>
        public void Handle(EarphoneEventMessage message)
        {
            try
            {
                if (message is not null)
                {
                    if (message.IsExist)
                    {
                        try
                        {
                            // Removing all earphone entries from both Devices and USBDevices first
                            // keeps repeated IsExist messages from listing the same earphone
                            // twice.
                            List<BaseDevice>? earphones = Devices.Where(d => d.DeviceType == DeviceType.Earphone).ToList();
                            if (earphones != null && earphones.Count > 0)
                            {
                                Devices.RemoveRange(earphones);
                                USBDevices.RemoveRange(earphones);
                            }

                            // The flag is saved as false before enumerating and as true
                            // afterwards. If anything between the two saves throws outside the
                            // per-device catch, the saved flag stays false and later messages skip
                            // this enumeration.
                            if (_earphoneConfigManager.Config.IsLoadDNA)
                            {
                                SaverEarphoneConfig(false);

                                var audioDeviceList = nordeTiaAudioDeviceList.GetiGameAudioDeviceList(false);
                                if (audioDeviceList.IsInit && audioDeviceList.DeviceCount > 0)
                                {
                                    var usbledDevices = audioDeviceList.USBLEDDeviceList;
                                    var micphoneDevices = audioDeviceList.MicPhoneList;
                                    foreach (var device in audioDeviceList.EarPhoneList)
                                    {
                                        nordeTiaAudioDevice? micphone = null;
                                        USBHIDDevice? usbled = null;
                                        if (micphoneDevices != null && micphoneDevices.Length != 0)
                                        {
                                            // Microphone and USB LED entries are paired with an
                                            // earphone by equal Device_Name; the first match is
                                            // used, and null when there is none.
                                            var micphones = micphoneDevices.Where(m => m.Device_Name == device.Device_Name).ToArray();
                                            micphone = micphones != null && micphones.Length != 0 ? micphones.First() : null;
                                        }

                                        if (usbledDevices != null && usbledDevices.Length != 0)
                                        {
                                            var usbs = usbledDevices.Where(m => m.Device_Name == device.Device_Name).ToArray();
                                            usbled = usbs != null && usbs.Length != 0 ? usbs.First() : null;
                                        }

                                        try
                                        {
                                            // A failure building one earphone view model is logged
                                            // and the remaining earphones are still added.
                                            var earphone = new EarphoneViewModel(_earphoneConfigManager, _eventAggregator, device, micphone, usbled);
                                            Devices.Add(earphone);
                                            USBDevices.Add(earphone);
                                        }
                                        catch (Exception ex)
                                        {
                                            _logger.Error("DeviceDetector - 耳机 - ex:" + ex.ToString());
                                        }
                                    }
                                }
                                SaverEarphoneConfig(true);
                            }
                            // The Sentry_26 view model is added whether or not the IsLoadDNA
                            // enumeration ran.
                            if (message.ProductType == EnumAudioProduct.Sentry_26)
                            {
                                try
                                {
                                    var sentry_26 = viewModelFactory.CreateSentry_26ViewModel();
                                    Devices.Add(sentry_26);
                                    USBDevices.Add(sentry_26);
                                }
                                catch (Exception ex) { 
                                    _logger.Error("DeviceDetector - 耳机 - ex:" + ex.ToString());
                                }
                                
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex.ToString());
                        }
                    }
                    else
                    {
                        // When the earphone is reported absent, every earphone-type entry is
                        // removed from Devices and USBDevices.
                        var earphones = Devices.Where(d => d.DeviceType == DeviceType.Earphone).ToList();
                        if (earphones != null && earphones.Count > 0)
                        {
                            Devices.RemoveRange(earphones);
                            USBDevices.RemoveRange(earphones);
                        }
                    }
                }
            }
            finally
            {
                OnUSBDevicedDetected?.Invoke();
            }

        }
        /// <summary>
        /// Writes the flag into the earphone config and saves it at once.
        /// </summary>
        private void SaverEarphoneConfig(bool IsLoadDNA)
        {
            _earphoneConfigManager.Config.IsLoadDNA = IsLoadDNA;
            _earphoneConfigManager.SaveConfig();
        }


        /// <summary>
        /// Unsubscribes first so no message handler adds devices during teardown. Each IDisposable
        /// device is disposed in its own try, so one failure is logged with the device name read
        /// beforehand and does not stop the rest. The collections themselves are not cleared.
        /// </summary>
        public void Dispose()
        {
            _eventAggregator.Unsubscribe(this);
            foreach (var device in Devices)
            {
                if (device is not IDisposable disposableDevice) continue;
                var deviceName = device.Name;
                try
                {
                    disposableDevice.Dispose();
                }
                catch (Exception ex)
                {
                    _logger.Error($"Device Detector {deviceName}进行dispose时失败, ex:{ex}");
                }
            }
        }

    }
}
