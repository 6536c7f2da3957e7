/*
 * Builds and maintains the collection of device view models that a view binds to, and tracks which
 * device is selected. The constructor fills the shared Devices collection with graphics cards from
 * NvCard enumeration and with motherboard and DRAM entries from the LED service's device infos.
 * Load then appends LCD screens from the LCD service. SelectedDeviceChanged sets SelectedDevice
 * and raises SelectedAllDeviceChanged, but gates some device types on bits of the lighting config.
 * Event aggregator messages clear the selection when a DeviceConnectedEventArg names the selected
 * device's type, and rebuild or drop the earphone entries as earphones come and go.
 */
using evreNia.Contracts;
using evreNia.NVAPI.CSharp;
using torveNex.App.BindingModels;
using torveNex.App.ViewModels.HardwareControl.AccessEquipment;
using torveNex.App.ViewModels.HardwareControl.DRAM;
using torveNex.App.ViewModels.HardwareControl.GCard;
using torveNex.App.ViewModels.HardwareControl.LCD;
using torveNex.App.ViewModels.HardwareControl.MBoard;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using torveNex.ConfigManager;
using torveNex.App.EventMessages;
using Castle.Core.Logging;
using Stylet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace torveNex.App.ViewModels.HardwareControl
{
    /// <summary>
    /// The constructor subscribes this instance, so both Handle methods receive
    /// DeviceConnectedEventArg and EarphoneEventMessage from the event aggregator.
    /// </summary>
    public class DeviceViewModel : Screen, IHandle<DeviceConnectedEventArg>, IHandle<EarphoneEventMessage>
    {
        private int dramCount;
        private DeviceSmallViewModel deviceSmallViewModel;
        private IEnumerable<BaseDevice> allDevices;
        private BaseDevice selectedDevice;
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator;
        private ILogger logger;
        /// <summary>
        /// The lighting config is read in SelectedDeviceChanged for its ConnectedDevices bits and
        /// is also passed on to each graphics card view model.
        /// </summary>
        private IConfigManager<GlobalLightingConfig> configManager;
        private IConfigManagerFactory configManagerFactory;
        private IServiceApi<ILEDAPIService> ledServiceApi;
        private IServiceApi<ILCDAPIService> lcdServiceApi;
        private ILoggerFactory logFactory;
        private IHardwareMonitor hardwareMonitor;
        private IConfigManager<EarphoneConfig> earphoneConfigManager;
        /// <summary>
        /// 内存条显示的个数
        /// </summary>
        public int DramCount
        {
            get
            {
                return dramCount;
            }
            set
            {
                if (dramCount != value)
                {
                    dramCount = value;
                    this.OnPropertyChanged("DramCount");
                }
            }
        }
        /// <summary>
        /// Created empty in the constructor; nothing else here assigns it.
        /// </summary>
        public DeviceSmallViewModel DeviceSmallViewModel
        {
            get
            {
                return deviceSmallViewModel;
            }
            set
            {
                if (!object.Equals(deviceSmallViewModel, value))
                {
                    deviceSmallViewModel = value;
                    this.OnPropertyChanged("DeviceSmallViewModel");
                }
            }
        }
        /// <summary>
        /// The constructor points this at the same instance as Devices. Items added later through
        /// Devices, such as LCD screens and earphones, therefore show up here without a new change
        /// notification.
        /// </summary>
        public IEnumerable<BaseDevice> AllDevices
        {
            get
            {
                return allDevices;
            }
            set
            {
                if (!object.Equals(allDevices, value))
                {                    
                    allDevices = value;
                    this.OnPropertyChanged("AllDevices");
                }
            }
        }
        /// <summary>
        /// The working collection of every device view model. It is a Stylet BindableCollection, so
        /// Add and RemoveRange raise collection change notifications for bound views. It is a
        /// public field, not a property.
        /// </summary>
        public BindableCollection<BaseDevice> Devices;

        /// <summary>
        /// Null means no device is selected; Back and the hot-plug handler reset it to null.
        /// </summary>
        public BaseDevice SelectedDevice
        {
            get
            {
                return selectedDevice;
            }
            set
            {
                if (!object.Equals(selectedDevice, value))
                {                    
                    selectedDevice = value;
                    this.OnPropertyChanged("SelectedDevice");
                }
            }
        }

        /// <summary>
        /// Dependencies are stored first, then Devices is created and AllDevices is pointed at it
        /// before any loading, so every later Add lands in the bound collection.
        /// </summary>
        public DeviceViewModel(IWindowManager windowManager,IEventAggregator eventAggregator, ILoggerFactory logFactory, IHardwareMonitor hardwareMonitor,IConfigManagerFactory configManagerFactory, IConfigManager<GlobalLightingConfig> configManager,IConfigManager<EarphoneConfig> earphoneConfigManager, IServiceApi<ILEDAPIService> ledServiceApi, IServiceApi<ILCDAPIService> lcdServiceApi)
        {  
            this.hardwareMonitor = hardwareMonitor;
            this.ledServiceApi = ledServiceApi;
            this.configManagerFactory = configManagerFactory;
            this.configManager = configManager;
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            this.lcdServiceApi = lcdServiceApi;
            this.logFactory = logFactory;
            this.earphoneConfigManager = earphoneConfigManager;
            this.DeviceSmallViewModel = new DeviceSmallViewModel();
            this.Devices = new BindableCollection<BaseDevice>();
            this.logger = logFactory.Create(this.GetType());
            this.eventAggregator.Subscribe(this);
            this.AllDevices = this.Devices;
            #region 加载显卡
            // Each load section has its own try/catch, so a failure in graphics card enumeration
            // is logged and the board and DRAM section still runs. If the loop throws partway, the
            // cards added before the throw stay in Devices.
            try
            {
                List<NvCard> nvCards = NvCard.EnumNvCard();
                if (nvCards != null)
                {
                    foreach (NvCard nvCard in nvCards)
                    {
                        this.Devices.Add(new NVCardViewModel(windowManager, eventAggregator, logFactory, this.hardwareMonitor, configManagerFactory, configManager, ledServiceApi, lcdServiceApi, nvCard));
                    }
                }

            }
            catch (Exception ex)
            {
                this.logger.Error(ex.ToString());
            }
            #endregion

            #region 判断主板
            try { 
            // Stays null when ledServiceApi is null or the delegate does not assign it; in that
            // case the whole board and DRAM block is skipped.
            List<evreNia_LEDCalc_LightingDeviceInfo> Lightings = null;
                if (ledServiceApi != null)
                {
                    // Locks on the service object, so this call is serialized with any other code
                    // that locks the same instance.
                    lock (ledServiceApi.Service)
                    {
                        ExceptionTool.ServiceFuncExcute(windowManager, logger, () => { Lightings = ledServiceApi.Service.GetDeviceInfos(); });
                    }
                }
                if (Lightings != null)
                {
                    // Only the first motherboard entry gets a view model; any further ones are
                    // ignored.
                    var mbs = Lightings.Where(x => x.DeviceType == evreNia_DeviceType.MotherBoard).ToList();
                    if (mbs.Count() > 0)
                        this.Devices.Add(new MBoardViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, eventAggregator, mbs.First()));
                    var drams = Lightings.Where(x => x.DeviceType == evreNia_DeviceType.DRAM).ToList();
                    if (drams.Count() > 0)
                    {
                        // All DRAM entries go into a single DRAMViewModel, and DramCount records
                        // how many there were. For example, three DRAM infos give one device entry
                        // and a DramCount of 3.
                        this.Devices.Add(new DRAMViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, eventAggregator, drams));
                        DramCount = drams.Count();
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.Error(ex.ToString());
            }
            #endregion
        }
        /// <summary>
        /// Adds one LCDScreenViewModel per id returned by GetLCD4Ids and skips screens whose
        /// LCDViewModel came out null. Each call appends again, with no check for ids already in
        /// Devices.
        /// </summary>
        public void Load()
        {
            List<string> ids = null;
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () => { ids = lcdServiceApi.Service.GetLCD4Ids(); });
            if (ids != null)
            {
                foreach (string key in ids)
                {                   
                    LCDScreenViewModel screen  = new LCDScreenViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, lcdServiceApi,key);
                    if (screen.LCDViewModel!=null)
                    this.Devices.Add(screen);
                }
            }
        }

        /// <summary>
        /// Raised with the new SelectedDevice each time SelectedDeviceChanged accepts a device.
        /// </summary>
        public event SelectedDeviceChanged SelectedAllDeviceChanged;

        /// <summary>
        /// The five device types are handled in separate if blocks; a null device or any other type
        /// leaves the selection untouched. MotherBoard needs the bit with value 2 of
        /// ConnectedDevices and DRAM the bit with value 16. Graphics cards, LCD4 and earphones are
        /// selected without a config check.
        /// </summary>
        public void SelectedDeviceChanged(BaseDevice device)
        {
            if (device != null)
            {
                if (device.DeviceType == DeviceType.MotherBoard)
                {
                    // For example, ConnectedDevices 18 has both the 2 and 16 bits set, so board
                    // and DRAM can both be selected. With 16 alone, a motherboard request does
                    // nothing.
                    if ((this.configManager.Config.ConnectedDevices & 2) != 0)
                    {
                        this.SelectedDevice = device;
                        if (this.SelectedDevice != null)
                        {
                            this.SelectedAllDeviceChanged(this.SelectedDevice);
                        }
                    }
                }
                if (device.DeviceType == DeviceType.DRAM)
                {
                    if ((this.configManager.Config.ConnectedDevices & 16) != 0)
                    {
                        this.SelectedDevice = device;
                        if (this.SelectedDevice != null)
                        {
                            this.SelectedAllDeviceChanged(this.SelectedDevice);
                        }
                    }
                }
                if (device.DeviceType == DeviceType.GraphicsCard)
                {
                    #region 3080白显版本
                    try
                    {
                        // Only NVCardViewModel instances take this path; other graphics card view
                        // models skip straight to selection below.
                        NVCardViewModel nVCard = device as NVCardViewModel;
                        if (nVCard != null)
                        {
                            if (nVCard.NvCard.CardInfo.cardMainType == evreNia_CardMainType.NVDRADO20series)
                            {
                                // A plain case-sensitive substring check, so any card name
                                // containing one of these three strings qualifies.
                                if (nVCard.NvCard.Name.Contains("RTX 3080") || nVCard.NvCard.Name.Contains("RTX 3070") || nVCard.NvCard.Name.Contains("RTX 3060 Ti"))
                                {
                                    // 读取配置文件
                                    var cardConfigManager = configManagerFactory.CreateConfigManager<GCardConfig>(SpecialPath.GetConfigPath<GCardConfig>(nVCard.NvCard.ID));
                                    // The color dialog runs only while this card's loaded config
                                    // is still the default one, and the choice is then written
                                    // back to that card's config file.
                                    if (cardConfigManager.IsDefaultConfig)
                                    {
                                        UltraSelectViewModel model = new UltraSelectViewModel();
                                        windowManager.ShowDialog(model);
                                        // DeviceColor becomes 1 for the white choice and 0
                                        // otherwise. InitDeviceImage is called after the
                                        // assignment so it sees the new value.
                                        if (model.IsWhite)
                                        {
                                            nVCard.DeviceColor = 1;
                                        }
                                        else
                                        {
                                            nVCard.DeviceColor = 0;
                                        }
                                        nVCard.InitDeviceImage();
                                        // 写入配置文件
                                        cardConfigManager.Config.Color = nVCard.DeviceColor;
                                        cardConfigManager.SaveConfig();
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Errors in the color prompt are only logged; the card is still selected
                        // below.
                        this.logger.Error(ex.ToString());
                    }
                    #endregion
                    this.SelectedDevice = device;
                    if (this.SelectedDevice != null)
                    {
                        this.SelectedAllDeviceChanged(this.SelectedDevice);
                    }
                }
                if (device.DeviceType == DeviceType.LCD4)
                {
                    this.SelectedDevice = device;
                    if (this.SelectedDevice != null)
                    {
                        this.SelectedAllDeviceChanged(this.SelectedDevice);
                    }
                }
                if (device.DeviceType == DeviceType.Earphone)
                {
                    this.SelectedDevice = device;
                    if (this.SelectedDevice != null)
                    {
                        this.SelectedAllDeviceChanged(this.SelectedDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the selection without raising SelectedAllDeviceChanged.
        /// </summary>
        public void Back()
        {
            this.SelectedDevice = null;
        }
        #region 设备热插拔
        /// <summary>
        /// Device types are compared by their integer values across two different enums, and the
        /// selection is cleared when the message's number equals the selected device's. FANHUB
        /// messages are ignored, and this handler never adds to or removes from Devices.
        /// </summary>
        public void Handle(DeviceConnectedEventArg arg)
        {
            if (arg != null)
            {
                if (arg.DeviceType == evreNia_DeviceType.FANHUB)
                    return;
                if (this.SelectedDevice != null)
                {
                    if ((int)this.SelectedDevice.DeviceType == (int)arg.DeviceType)
                    {
                        this.SelectedDevice = null;
                    }
                }
            }
        }
        #endregion

        #region 耳机插拔事件
        /// <summary>
        /// When IsExist is true, every earphone entry is dropped and the entries are rebuilt from a
        /// fresh audio device list; otherwise they are only dropped. Rebuilding instead of
        /// appending keeps repeated messages from leaving duplicate earphone entries.
        /// </summary>
        public void Handle(EarphoneEventMessage message)
        {
            if(message!=null)
            {
                if(message.IsExist)
                {
                    try
                    {
                        var ears = this.Devices.Where(d => d.DeviceType == DeviceType.Earphone).ToList();
                        if (ears != null && ears.Count > 0)
                            this.Devices.RemoveRange(ears);
                        var audios =  nordeTiaAudioDeviceList.GetiGameAudioDeviceList(false);
                        // Nothing is added unless the list reports IsInit and a positive
                        // DeviceCount. In that case the removal above leaves Devices with no
                        // earphone entries at all.
                        if (audios.IsInit && audios.DeviceCount > 0)
                        {
                            var usbs = audios.USBLEDDeviceList;
                            var mics = audios.MicPhoneList;
                            var ediphones = audios.EarPhoneList;
                            foreach (var el in ediphones)
                            {
                                nordeTiaAudioDevice micphone = null;
                                USBHIDDevice usb = null;  
                                if (mics!=null&&mics.Length>0)
                                {
                                    // Microphones and USB devices are paired to an earphone by
                                    // exact Device_Name equality, taking the first match. When
                                    // nothing matches, the view model gets null for that part.
                                    var _mic =  mics.Where(m => m.Device_Name == el.Device_Name);
                                    if (_mic != null && _mic.ToArray().Length > 0)
                                        micphone = _mic.First();
                                }
                                if (usbs != null && usbs.Length > 0)
                                {
                                    var _usb = usbs.Where(m => m.Device_Name == el.Device_Name);
                                    if (_usb != null && _usb.ToArray().Length > 0)
                                        usb = _usb.First();
                                }                                
                                // Earphone view models are built with the earphone config manager
                                // and event aggregator only, unlike the other device types, which
                                // also take the window manager and logger factory.
                                this.Devices.Add(new EarphoneViewModel( earphoneConfigManager, eventAggregator, el,  micphone,usb));
                            }
                            
                        }
                    }
                    catch (Exception ex)
                    {
                        this.logger.Error(ex.ToString());
                    }
                }
                else
                {
                    var ears = this.Devices.Where(d => d.DeviceType == DeviceType.Earphone).ToList();
                    if (ears != null && ears.Count > 0)
                        this.Devices.RemoveRange(ears);
                }
            }
        }
        #endregion
    }
}
