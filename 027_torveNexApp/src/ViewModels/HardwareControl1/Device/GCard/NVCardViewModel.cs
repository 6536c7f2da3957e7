/*
 * Builds the device page for one NVIDIA card and owns its sub-pages. The constructor queries the
 * LED service for lighting devices whose ID contains the card ID and, when any match, creates the
 * LED container and RGB correction pages. It also creates the overclocking page, adds an
 * illumination-zone page when the card reports zones, and sets the name and thumbnail through
 * InitDeviceImage. After construction the instance reacts to page changes from the view and to
 * device-connected and GPU-image messages from the event aggregator. Page-change handling waits
 * until the view has loaded once.
 */
using Castle.Core.Logging;
using evreNia.Contracts;
using evreNia.NVAPI.CSharp;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.Hardware.StaticData;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using Stylet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using evreNia.Contracts.LCD;
using torveNex.Web.nordeTiaServer;
using NVIllumZoneViewModel = torveNex.App.ViewModels.Devices.GCard.NVIllumZoneViewModel;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GCard
{
    public class NVCardViewModel : BaseDevice, IHandle<DeviceConnectedEventArg>,IHandle<ClientGPUOutEventMessage>
    {
        private IWindowManager windowManager;
        private ILogger logger;
        private IConfigManager<GlobalLightingConfig> globalLightingConfigManager;
        private IServiceApi<ILEDAPIService> ledServiceApi;
        private IServiceApi<ILCDAPIService> lcdServiceApi;
        private IHardwareMonitor hardwareMonitor;
        private ILanguageManager _languageManager;
        
        private NvCard nvCard;
        public NvCard NvCard
        {
            get { return nvCard; }
            private set
            {
                if (object.Equals(nvCard, value))
                    return;
                nvCard = value;
                OnPropertyChanged();
            }
        }

        private LCD_IC_VERSION lcdIcVersion;
        /// <summary>
        /// LCD驱动IC信息
        /// </summary>
        public LCD_IC_VERSION LCD_IC_VERSION
        {
            get => lcdIcVersion;
            set
            {
                if (lcdIcVersion == value)
                    return;
                lcdIcVersion = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Always true as declared, so the overclocking page is created for every card.
        /// </summary>
        private bool Enable_OCFlag = true;
        /// <summary>
        /// Colour variant used to suffix VCARD names: 0 selects " Ultra" and any other value
        /// selects " Ultra W". It stays 1 unless the card is a VCARD, in which case the constructor
        /// loads it from GCardConfig.
        /// </summary>
        private int _deviceColor = 1;
        public int DeviceColor
        {
            get => _deviceColor;
            set
            {
                if (_deviceColor == value)
                    return;
                _deviceColor = value;
                OnPropertyChanged();
            }
        }

        public void InitDeviceImage()
        {
            // Normal2 is the default thumbnail. It is kept for every recognized card type and
            // replaced with Normal3 only for unrecognized cards whose baseboard reports a case
            // type other than "Desktop"; a null baseboard keeps Normal2.
            var tempThumbnail = @"/torveNex.Resource;component/Images/Devices/GCards/Normal2.png";
            var cardInfo = NvCard.CardInfo;
            var pcInfo = hardwareMonitor.LoadBaseboard();
            // Recognized cards have their display name rewritten by DeviceInfoUpdate and publish a
            // GPU-image request carrying the card's display name. Unrecognized cards keep the raw
            // display name set in the constructor. A ClientGPUOutEventMessage handled later can
            // replace the thumbnail chosen here.
            if (cardInfo.cardMainType == evreNia_CardMainType.GENERAL_GAME
                || cardInfo.cardMainType == evreNia_CardMainType.MMO
                || cardInfo.cardMainType == evreNia_CardMainType.SWORDMAN
                || cardInfo.cardMainType == evreNia_CardMainType.SHOOTING_GAME
                || cardInfo.cardMainType == evreNia_CardMainType.VCARD
                || cardInfo.cardMainType == evreNia_CardMainType.BATTLE_GAME
                || cardInfo.cardSubType == evreNia_CardSubType.NVIDIA_5090
                || cardInfo.cardBrandType == evreNia_CardBrandType.ROG)
            {
                DeviceInfoUpdate();
                eventAggregator.Publish(new ClientResInEventMessage()
                {
                    Name = NvCard.CardInfo.displayName,
                    clientResourceEnum = ClientResourceEnum.GPUImage,
                });
            }
            else if (cardInfo.cardBrandType == evreNia_CardBrandType.WIND_FORCE)
            {
                DeviceInfoUpdate();
                eventAggregator.Publish(new ClientResInEventMessage()
                {
                    Name = NvCard.CardInfo.displayName,
                    clientResourceEnum = ClientResourceEnum.GPUImage,
                });
            }
            else if (pcInfo != null && pcInfo.PCCaseType != "Desktop")
            {
                tempThumbnail = @"/torveNex.Resource;component/Images/Devices/GCards/Normal3.png";
            }

            Thumbnail = tempThumbnail;
            // The overclocking page shows the same image, so it is updated alongside Thumbnail
            // when it exists.
            if (OverclockingViewModel != null)
                OverclockingViewModel.DeviceImage = Thumbnail;
        }

        public override void DeviceInfoUpdate()
        {
            // Only the zh-CN language changes names here. A display name containing the title
            // substring has it replaced with localized text, and a BattleAX name containing "50"
            // is rebuilt from gpuName. A zh-CN name matching neither keeps its current
            // DisplayName, and every other language gets the raw display name.
            if (_languageManager.CurrentLanguage == "zh-CN")
            {
                if (NvCard.CardInfo.displayName.Contains("Black Myth Wukong"))
                {
                    DisplayName = NvCard.CardInfo.displayName.Replace("Black Myth Wukong",
                        "黑神话：悟空");
                }
                else if (NvCard.CardInfo.displayName.Contains("BattleAX ") && NvCard.CardInfo.displayName.Contains("50"))
                {
                    DisplayName = "战斧 " + NvCard.CardInfo.gpuName + " 豪华版";
                }
            }
            else
            {
                DisplayName = NvCard.CardInfo.displayName;
            }
            // The VCARD rewrite runs after the language step and overrides it, using NvCard.Name
            // rather than the display name. For example, "X Ultra 24G" with DeviceColor 1 becomes
            // "X Ultra W". A name without "Ultra" after its first character leaves DisplayName as
            // set above.
            if (NvCard.CardInfo.cardMainType == evreNia_CardMainType.VCARD)
            {
                // Cuts the name right before "Ultra" and then appends a colour suffix. This
                // only happens when "Ultra" is not at the start, since index 0 is skipped. The
                // result becomes the display name.
                var gpuName = NvCard.Name;
                int index = gpuName.IndexOf("Ultra");
                if (index > 0)
                {
                    gpuName = gpuName.Substring(0, index).TrimEnd();
                    if (DeviceColor == 0)
                    {
                        gpuName += " Ultra";
                    }
                    else
                    {
                        gpuName += " Ultra W";
                    }
                    DisplayName = gpuName;
                }
            }
        }

        private OverclockingViewModel overclockingViewModel;

        public OverclockingViewModel OverclockingViewModel
        {
            get { return overclockingViewModel; }
            set
            {
                if (object.Equals(overclockingViewModel, value))
                    return;
                overclockingViewModel = value;
                OnPropertyChanged();
            }
        }

        private RGBCorrectionViewModel rgbCorrectionViewModel = null;
        public RGBCorrectionViewModel RGBCorrectionViewModel
        {
            get { return rgbCorrectionViewModel; }
            set
            {
                if (object.Equals(rgbCorrectionViewModel, value))
                    return;
                rgbCorrectionViewModel = value;
                OnPropertyChanged();
            }
        }

        private Screen lcdViewModel;

        public Screen LCDViewModel
        {
            get { return lcdViewModel; }
            set
            {
                if (object.Equals(lcdViewModel, value))
                    return;
                lcdViewModel = value;
                OnPropertyChanged();
            }
        }

        private LEDContainerViewModel ledContainerViewModel;

        public LEDContainerViewModel LEDContainerViewModel
        {
            get { return ledContainerViewModel; }
            set
            {
                if (object.Equals(ledContainerViewModel, value))
                    return;
                ledContainerViewModel = value;
                OnPropertyChanged();
            }
        }
        private NVIllumZoneViewModel nvIllumZoneViewModel;

        public NVIllumZoneViewModel NVIllumZoneViewModel
        {
            get { return nvIllumZoneViewModel; }
            set
            {
                if (object.Equals(nvIllumZoneViewModel, value))
                    return;
                nvIllumZoneViewModel = value;
                OnPropertyChanged();
            }
        }
        private PowerSupplyViewModel powerSupplyViewModel;

        public PowerSupplyViewModel PowerSupplyViewModel
        {
            get { return powerSupplyViewModel; }
            set
            {
                if (object.Equals(powerSupplyViewModel, value))
                    return;
                powerSupplyViewModel = value;
                OnPropertyChanged();
            }
        }

        private int selectedPageIndex=0;

        public int SelectedPageIndex
        {
            get => selectedPageIndex;
            set
            {
                if (selectedPageIndex == value)
                    return;
                selectedPageIndex = value;
                OnPropertyChanged();
            }
        }

        private bool isInited;

        private IEventAggregator eventAggregator;

        /// <summary>
        /// Set once the view has loaded; SelectedPageIndexChanged ignores page changes until then.
        /// </summary>
        private bool IsInited
        {
            get { return isInited; }
            set
            {
                if (isInited == value)
                    return;
                isInited = value;
                OnPropertyChanged();
            }
        }

        public NVCardViewModel(IWindowManager windowManager, ILanguageManager languageManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IHardwareMonitor hardwareMonitor, IConfigManagerFactory configManagerFactory,
            IConfigManager<GlobalLightingConfig> globalLightingConfigManager, IServiceApi<ILEDAPIService> ledServiceApi, IServiceApi<ILCDAPIService> lcdServiceApi, IiGameServerClient iiGameServerClient,NvCard nvCard)
        {
            this.ledServiceApi = ledServiceApi;
            this.lcdServiceApi = lcdServiceApi;
            this.hardwareMonitor = hardwareMonitor;
            _languageManager = languageManager;
            this.globalLightingConfigManager = globalLightingConfigManager;
            // Subscribing registers both IHandle implementations, so this instance receives the
            // DeviceConnectedEventArg and ClientGPUOutEventMessage messages published on the
            // aggregator.
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            this.logger = logFactory.Create(GetType());
            this.NvCard = nvCard;
            // A null card throws ArgumentException here, before any card data is read.
            if (nvCard == null)
                throw new ArgumentException();
            
            evreNia_BoardInfoOEM boardInfo = new evreNia_BoardInfoOEM();
            NvCard.GetBoardInfoOEM(ref boardInfo);
            this.DeviceType = BindingModels.DeviceType.GraphicsCard;
            DisplayName = NvCard.CardInfo.displayName;
            SourceName = NvCard.CardInfo.displayName;
            
                if (Enable_OCFlag)
                {
                    OverclockingViewModel = new OverclockingViewModel(windowManager,eventAggregator,logFactory,configManagerFactory, nvCard);
                }
                string id = NvCard.ID;
                try
                {
                    // LED pages are optional: a null service, no matching device or an exception
                    // leaves LEDContainerViewModel and RGBCorrectionViewModel null, and a failure
                    // is logged with the card ID.
                    List<evreNia_LEDCalc_LightingDeviceInfo> deviceInfos = null;
                    if (ledServiceApi != null)
                    {
                        // The lock on the shared service object serializes this query with the
                        // effect writes of the LED view models.
                        lock (ledServiceApi.Service)
                        {
                            deviceInfos = ledServiceApi.Service.GetDeviceInfos();
                        }
                    }

                    if (deviceInfos != null)
                    {
                        // Matching uses substring containment, so every lighting device whose ID
                        // includes the card ID belongs to this card. The LED container takes the
                        // first match, while RGB correction receives all of them.
                        var cards = deviceInfos.Where(x => x.ID.Contains(id));
                        if (cards.Count() > 0)
                        {
                            LEDContainerViewModel = new LEDContainerViewModel(windowManager,
                                logFactory, configManagerFactory,
                                ledServiceApi,
                                nvCard,
                                cards.First(), globalLightingConfigManager);

                            List<evreNia_LEDCalc_LightingDeviceInfo> infos =
                                new List<evreNia_LEDCalc_LightingDeviceInfo>();
                            infos.AddRange(cards);
                            // The DisplayName passed here is the raw display name set above,
                            // because DeviceInfoUpdate only rewrites it later in InitDeviceImage.
                            RGBCorrectionViewModel = new RGBCorrectionViewModel(windowManager, logFactory,
                                configManagerFactory,
                                ledServiceApi, infos,iiGameServerClient, evreNia_DeviceType.VIDEO_CARD,ProductIdentifyId,DisplayName);
                        }
                    }
                }
                catch (Exception exception)
                {
                    logger.Error(id + "获取LED信息异常");
                    logger.Error(exception.ToString());
                }

            IllumZonesInfo zonesInfo = new IllumZonesInfo();
            nvCard.GetNVIllumZoneInfo(ref zonesInfo);
            // The illumination-zone page is created only when the card reports at least one zone.
            if (zonesInfo.Count > 0)
            {
                NVIllumZoneViewModel = new NVIllumZoneViewModel(nvCard);
            }

            evreNia_CardInfo cardInfo = NvCard.CardInfo; 

            if (cardInfo.cardMainType == evreNia_CardMainType.VCARD)
            {
                IConfigManager<GCardConfig> cardConfig = configManagerFactory.CreateConfigManager<GCardConfig>(SpecialPath.GetConfigPath<GCardConfig>(NvCard.ID));
                // DeviceColor must be loaded before InitDeviceImage, because DeviceInfoUpdate uses
                // it to choose the VCARD name suffix.
                DeviceColor = cardConfig.Config.Color;
            }
            InitDeviceImage();
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!IsInited)
            {
                
                IsInited = true;
            }
        }

        public void SelectedPageIndexChanged()
        {
            if (!IsInited)
                return;
            // Page 2 is guarded: when bit 0 of ConnectedDevices in the global lighting config is
            // set, the user must confirm before staying on it. Yes publishes
            // DeviceDisconnectedEventArg for VIDEO_CARD; No sends the selection back to page 0.
            if (SelectedPageIndex == 2)
            {
                if ((this.globalLightingConfigManager.Config.ConnectedDevices & 1) != 0)
                {
                  var mbox = WindowManagerEx.ShowMessageBoxEx(this.windowManager,
                        this.DisplayName + Language.Normal_MS0006, string.Empty,
                        System.Windows.MessageBoxButton.YesNo);
                    if (mbox == System.Windows.MessageBoxResult.Yes)
                    {
                      this.eventAggregator.Publish(new DeviceDisconnectedEventArg() { DeviceType = evreNia_DeviceType.VIDEO_CARD });
                    }
                    else
                    {
                      // The reset to page 0 is deferred by a background task and a 20 ms sleep,
                      // then marshalled to the UI thread, so it runs after this handler returns
                      // rather than inside the current selection change.
                      Task.Run(() => 
                      {
                        Thread.Sleep(20);
                        Execute.OnUIThreadSync(() =>
                        {
                          this.SelectedPageIndex = 0;
                        });
                      });
                      
                    }
                   
                    return;
                }
               
            }
        }

        public void Handle(DeviceConnectedEventArg arg)
        {
            // Any video-card connection event moves this page back to page 0; a null argument or
            // another device type is ignored.
            if (null != arg && arg.DeviceType == evreNia_DeviceType.VIDEO_CARD)
            {
                SelectedPageIndex = 0;
            }
        }

        public void Handle(ClientGPUOutEventMessage message)
        {
            // The image is swapped only when the message names a file that exists on disk;
            // otherwise the current thumbnail stays.
            if (!string.IsNullOrEmpty(message.FileUri) && File.Exists(message.FileUri))
            {
                this.Thumbnail = message.FileUri;
                if (OverclockingViewModel != null)
                    OverclockingViewModel.DeviceImage = message.FileUri;
            }
           
        }
    }
}
