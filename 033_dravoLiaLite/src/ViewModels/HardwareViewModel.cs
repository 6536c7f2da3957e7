/*
 * Builds and keeps the list of hardware devices shown on the hardware screen: earphones, graphics
 * cards and LCD panels, each wrapped in a BaseDevice that carries its own view model as Screen. On
 * the first view load, OnViewLoaded runs LoadDevice on a background task while IsWait is raised,
 * then creates the LED view model; the Init flag stops later view loads from repeating this.
 * UpdateDevice asks the service to reload LED and LCD state, clears Devices, rebuilds it through
 * the same LoadDevice path, reloads the global LED view model and then restores the menu
 * selection. Language change messages rename the earphone and graphics card entries, while LCD
 * entries keep fixed names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Castle.Core.Logging;
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp;
using evreNia.NVAPI.CSharp;
using torveNex.ConfigManager;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LED;
using dravoLia.Lite.BindingModels;
using dravoLia.Lite.Service;
using dravoLia.Lite.Service.LCD;
using dravoLia.Lite.ViewModels.Hardware.Earphone;
using dravoLia.Lite.ViewModels.Hardware.GraphicsCard;
using dravoLia.Lite.ViewModels.Hardware.LCD;
using dravoLia.Lite.ViewModels.Hardware.LED;
using Stylet;
using EarphoneConfig = torveNex.ConfigManager.EarphoneConfig;
using Language = dravoLia.Lite.Language;
using DeviceType = dravoLia.Lite.BindingModels.DeviceType;

namespace dravoLia.Lite.ViewModels
{
    public class HardwareViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        private IConfigManager<EarphoneConfig> earphoneConfigManager;
        private IEventAggregator eventAggregator;
        private IWindowManager windowManager;
        private ILoggerFactory logFactory;
        private ILogger logger;

        private IConfigManagerFactory configManagerFactory;
        /// <summary>
        /// Supplies the graphics card and LCD services. LoadGraphicsCard and LoadLCD skip their
        /// whole device group when it is null, and UpdateDevice skips the LED/LCD reload in that
        /// case.
        /// </summary>
        private readonly ILiteService LiteService;
        private IViewModelFactory _viewModelFactory;
        private readonly IHardwareMonitor hardwareMonitor;

        private LEDViewModel _LEDViewModel;

        public HardwareViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, ILiteService LiteService,IConfigManager<EarphoneConfig> earphoneConfigManager,IHardwareMonitor hardwareMonitor, IViewModelFactory viewModelFactory)
        {
            // Registers this instance so Handle receives LanguageChangedEventMessage. Devices is
            // already set by its field initializer at this point, so Handle always has a list to
            // walk.
            eventAggregator.Subscribe(this);
            this.earphoneConfigManager = earphoneConfigManager;
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
            this.logFactory = logFactory;
            this.configManagerFactory = configManagerFactory;
            this.LiteService = LiteService;
            this.hardwareMonitor = hardwareMonitor;
            this._viewModelFactory = viewModelFactory;


            // The logger is named after the runtime type, so a subclass would log under its own
            // name.
            this.logger = logFactory.Create(GetType());
        }

        /// <summary>
        /// One flat list for all device kinds. Each entry's DeviceType tag is what lets
        /// LoadEarphone remove only earphones and Handle rename only some entries.
        /// </summary>
        private BindableCollection<BaseDevice> _Devices = new BindableCollection<BaseDevice>();
        public BindableCollection<BaseDevice> Devices
        {
            get { return this._Devices; }
            set
            {
                if (Equals(this._Devices, value)) return;
                this._Devices = value;
                OnPropertyChanged(nameof(this.Devices));
            }
        }

        public LEDViewModel LEDViewModel
        {
            get { return this._LEDViewModel; }
            set
            {
                if (Equals(this._LEDViewModel, value)) return;
                this._LEDViewModel = value;
                OnPropertyChanged(nameof(this.LEDViewModel));
            }
        }

        /// <summary>
        /// Becomes true only after the first OnViewLoaded finishes its background load, so showing
        /// the view again does not probe the hardware a second time.
        /// </summary>
        private bool Init = false;
        /// <summary>
        /// True while OnViewLoaded or UpdateDevice is loading devices in the background.
        /// </summary>
        private bool _IsWait = false;
        public bool IsWait
        {
            get { return this._IsWait; }
            set
            {
                if (this._IsWait == value) return;
                this._IsWait = value;
                OnPropertyChanged(nameof(this.IsWait));
            }
        }

        /// <summary>
        /// UpdateDevice reads and restores this. It treats 0 as the top item and maps any other
        /// value back to 1.
        /// </summary>
        private int _SelectedIndex = 0;
        public int SelectedIndex
        {
            get { return this._SelectedIndex; }
            set
            {
                if (this._SelectedIndex == value) return;
                this._SelectedIndex = value;
                OnPropertyChanged(nameof(this.SelectedIndex));
            }
        }

        /// <summary>
        /// -1 means no submenu item is selected. UpdateDevice restores it only when SelectedIndex
        /// was not 0.
        /// </summary>
        private int _SubmenuSelectedIndex = -1;
        public int SubmenuSelectedIndex
        {
            get { return this._SubmenuSelectedIndex; }
            set
            {
                if (this._SubmenuSelectedIndex == value) return;
                this._SubmenuSelectedIndex = value;
                OnPropertyChanged(nameof(this.SubmenuSelectedIndex));
            }
        }

        private bool _NoDevice = false;
        public bool NoDevice
        {
            get { return this._NoDevice; }
            set
            {
                if (this._NoDevice == value) return;
                this._NoDevice = value;
                OnPropertyChanged(nameof(this.NoDevice));
            }
        }

        /// <summary>
        /// Device probing runs inside Task.Run so it stays off the UI thread. IsWait, the log line
        /// and Init are set after the await resumes.
        /// </summary>
        protected override async void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!Init)
            {
                this.IsWait = true;
                logger.Info("硬件设备开始加载");
                //获取设备
                await Task.Run(() =>
                {
                    LoadDevice();
                    // Guarded so the LED view model is created at most once, even if Init were
                    // reset.
                    if (this.LEDViewModel == null)
                    {
                        this.LEDViewModel = _viewModelFactory.CreateLEDViewModel();
                    }
                });
                this.IsWait = false;
                logger.Info("硬件设备加载完毕");
                Init = true;
            }
        }

        /// <summary>
        /// Loads earphones, graphics cards and LCDs in that order, so entries appear in Devices
        /// grouped in that order. Only LoadEarphone removes its earlier entries; a full refresh
        /// relies on UpdateDevice clearing the list first.
        /// </summary>
        public void LoadDevice()
        {
            logger.Info("耳机设备开始加载");
            //耳机设备
            LoadEarphone();
            logger.Info("耳机设备加载完毕");
            //显卡设备
            LoadGraphicsCard();
            logger.Info("显卡设备加载完毕");

            //LCD设备
            LoadLCD();
            logger.Info("LCD加载完毕");
        }

        private void LoadEarphone()
        {
            try
            {
                //判断是否已加载然后将之前加载的耳麦移除
                List<BaseDevice> list = this.Devices.Where(d => d.DeviceType == DeviceType.Earphone).ToList();
                if (list != null && list.Count > 0)
                {
                    Devices.RemoveRange(list);
                }

                nordeTiaAudioDeviceList nordeTiaAudioDeviceList = nordeTiaAudioDeviceList.GetiGameAudioDeviceList(false);
                // Earphones are added only when the device list reports IsInit and at least one
                // device; otherwise nothing is added.
                if (nordeTiaAudioDeviceList.IsInit && nordeTiaAudioDeviceList.DeviceCount > 0)
                {
                    USBHIDDevice[] USBHIDDevices = nordeTiaAudioDeviceList.USBLEDDeviceList;
                    nordeTiaAudioDevice[] nordeTiaAudioDevices = nordeTiaAudioDeviceList.MicPhoneList;
                    nordeTiaAudioDevice[] earphoneiGameAudioDevices = nordeTiaAudioDeviceList.EarPhoneList;
                    // Adds one entry per earphone. The microphone and the HID device are paired by
                    // exact Device_Name equality, and the first match wins. For example, an
                    // earphone named "A", with microphones named "A" and "A" and no matching HID
                    // device, gets the first "A" microphone and a null HID device.
                    foreach (var item in earphoneiGameAudioDevices)
                    {

                        nordeTiaAudioDevice matchNordeTiaAudioDevice = null;
                        USBHIDDevice USBHIDDevice = null;
                        if (nordeTiaAudioDevices!=null&& nordeTiaAudioDevices.Length>0)
                        {
                            var micMatches = nordeTiaAudioDevices.Where(m => m.Device_Name == item.Device_Name).ToArray();
                            matchNordeTiaAudioDevice = micMatches != null && micMatches.Length > 0 ? micMatches.First() : null;
                        }

                        if (USBHIDDevices!=null&& USBHIDDevices.Length>0)
                        {
                            var hidMatches = USBHIDDevices.Where(m => m.Device_Name == item.Device_Name).ToArray();
                            USBHIDDevice = hidMatches != null && hidMatches.Length > 0 ? hidMatches.First() : null;
                        }

                        EarphoneViewModel earphoneViewModel = new EarphoneViewModel(earphoneConfigManager, eventAggregator, item, matchNordeTiaAudioDevice, USBHIDDevice);
                        BaseDevice EarphoneData = new BaseDevice() { DeviceType = DeviceType.Earphone, Name = Language.Hardware_BS0003, Screen = earphoneViewModel };
                        Devices.Add(EarphoneData);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while loading earphones is logged and swallowed, so graphics cards
                // and LCDs are still loaded. Entries added before the failure stay in Devices.
                logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// Adds one entry per IOCAPI service whose GetNvCard returns a card and skips services
        /// without one. Earlier graphics card entries are not removed here.
        /// </summary>
        private void LoadGraphicsCard()
        {
            if (this.LiteService != null)
            {
                List<IOCAPIService> iocapiServices = this.LiteService.GetIOCAPIService();
                if (iocapiServices != null && iocapiServices.Count > 0)
                {
                    foreach (IOCAPIService item in iocapiServices)
                    {
                        NvCard nvCard = item.GetNvCard();
                        if (nvCard != null)
                        {

                            OverclockingViewModel vm = new OverclockingViewModel(windowManager, logFactory, configManagerFactory, item,nvCard);
                            BaseDevice GraphicsCardData = new BaseDevice() { DeviceType = DeviceType.GraphicsCard, Name = Language.Hardware_BS0004, Screen = vm };
                            Devices.Add(GraphicsCardData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Built-in panels are found by looking up each enumerated card's ID in the LCD info
        /// dictionary. The info's Version (ONE, TWO or THREE) picks the matching service and view
        /// model; any other version adds nothing. USB external panels are then added from
        /// GetLCD4Ids using the same dictionary.
        /// </summary>
        private void LoadLCD()
        {
            if (this.LiteService != null && this.LiteService.GetLCDAPIService() != null)
            {
                var nvidias = NvCard.EnumNvCard();
                ILCDAPIService lcdapiService = this.LiteService.GetLCDAPIService();
                if (nvidias != null)
                {
                    var lcdsinfos = lcdapiService.GetLCDMessageInfos();
                    if (lcdsinfos != null)
                    {
                        foreach (var nv in nvidias)
                        {
                            if (lcdapiService != null)
                            {
                                string NvID = nv.ID;
                                logger.Info("LCD Info获取成功");
                                logger.Info($"获取LCD数量 {lcdsinfos.Count} ,显卡ID为 {NvID} ");
                                // A card whose ID has no LCD info gets no LCD entry.
                                if (lcdsinfos.ContainsKey(NvID))//显卡设备
                                {
                                    LCD_IC_VERSION lcdVersion = lcdsinfos[NvID].Version;
                                    logger.Info($"LCD版本为 {lcdVersion}");
                                    if (lcdsinfos[NvID].Version == LCD_IC_VERSION.ONE)//显卡内置
                                    {
                                        // The panel name is a fixed string rather than a Language
                                        // resource, so Handle never renames LCD entries.
                                        LCD1APIService lcd1apiService = new LCD1APIService(lcdsinfos[NvID] as ILCD1, logFactory);
                                        LCD1ViewModel viewModel = new LCD1ViewModel(windowManager, logFactory, configManagerFactory, NvID, lcd1apiService);
                                        BaseDevice device = new BaseDevice()
                                        {
                                            DeviceType = DeviceType.LCD,
                                            Name = "LCD 10",
                                            Screen = viewModel,
                                        };
                                        Devices.Add(device);
                                    }
                                    else if (lcdsinfos[NvID].Version == LCD_IC_VERSION.TWO)
                                    {
                                        LCD2APIService lcd2apiService = new LCD2APIService(lcdsinfos[NvID] as ILCD2, logFactory);
                                        LCD2ViewModel viewModel = new LCD2ViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, NvID, lcd2apiService);
                                        BaseDevice device = new BaseDevice()
                                        {
                                            DeviceType = DeviceType.LCD,
                                            Name = "LCD 20",
                                            Screen = viewModel,
                                        };
                                        Devices.Add(device);
                                    }
                                    else if (lcdsinfos[NvID].Version == LCD_IC_VERSION.THREE)
                                    {
                                        LCD3APIService lcd3apiService = new LCD3APIService(lcdsinfos[NvID] as ILCD3, logFactory);
                                        LCD3ViewModel viewModel = new LCD3ViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, NvID, lcd3apiService);
                                        BaseDevice device = new BaseDevice()
                                        {
                                            DeviceType = DeviceType.LCD,
                                            Name = "LCD 30",
                                            Screen = viewModel,
                                        };
                                        Devices.Add(device);
                                    }
                                }
                            }
                            else
                            {
                                logger.Info("App获取LCD设备为空");
                            }
                        }
                        // This runs after the card loop and still inside the null checks above, so
                        // USB panels are listed only when both the card enumeration and the LCD
                        // info dictionary are non-null.
                        var lcd4s = lcdapiService.GetLCD4Ids();
                        foreach (var lcd4 in lcd4s)//处理USB外置
                        {
                            // An ID returned by GetLCD4Ids that has no entry in the info
                            // dictionary is skipped.
                            if (lcdsinfos.ContainsKey(lcd4))
                            {
                                LCD4APIService lcd4apiService = new LCD4APIService(lcdsinfos[lcd4] as ILCD4, logFactory);
                                // Unlike the built-in panels, the USB panel view model also
                                // receives the hardware monitor.
                                LCD4ViewModel viewModel = new LCD4ViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, this.hardwareMonitor, lcd4, lcd4apiService);
                                BaseDevice device = new BaseDevice()
                                {
                                    DeviceType = DeviceType.LCD,
                                    Name = "LCD 40",
                                    Screen = viewModel
                                };
                                Devices.Add(device);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the menu selection before rebuilding, because the view may change the selection
        /// while Devices is cleared and refilled.
        /// </summary>
        public async void UpdateDevice()
        {
            IsWait = true;
            int oldMenuItem = SelectedIndex;
            int oldSubMenuItem = SubmenuSelectedIndex;
            await Task.Run(() => {
                // The service reloads LED and LCD state first, before the list is rebuilt from it.
                LiteService?.LoadLEDLCD();
                if (this.Devices != null)
                {
                    this.Devices.Clear();
                }
                LoadDevice();
                // Expects LEDViewModel to have been created by OnViewLoaded before UpdateDevice is
                // called.
                LEDViewModel.GlobalLEDViewModel.ReLoad();
            });
            // For example, an old selection of 0 stays 0. An old selection of 2 with submenu 3
            // becomes SelectedIndex 1 with submenu 3 restored.
            if (oldMenuItem == 0)
            {
                SelectedIndex = 0;
            }
            else
            {
                    SelectedIndex = 1;
                    SubmenuSelectedIndex = oldSubMenuItem;
            }
            IsWait = false;
        }

        /// <summary>
        /// Sets the earphone and graphics card entry names from the current Language strings. The
        /// continue skips the earphone check for graphics cards, and LCD entries are left
        /// unchanged.
        /// </summary>
        public void Handle(LanguageChangedEventMessage message)
        {
            if (this.Devices == null)
            {
                return;
            }
            foreach (var item in Devices)
            {
                if (item.DeviceType == DeviceType.GraphicsCard)
                {
                    item.Name = Language.Hardware_BS0004;
                    continue;
                }
                if (item.DeviceType == DeviceType.Earphone)
                {
                    item.Name = Language.Hardware_BS0003;
                }
            }
        }
    }
}
