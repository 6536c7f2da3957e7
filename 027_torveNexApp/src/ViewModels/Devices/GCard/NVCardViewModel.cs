/*
 * Builds the page set for one graphics card. The overclocking page is always created; display,
 * lighting and illumination-zone pages are created only when the services or the card report
 * matching hardware, so those three may stay null. Product pictures are then chosen from card
 * type, GPU name and stored colour and handed to the pages that exist. After the view loads, one
 * page switch asks the user before publishing a disconnect, and a graphics-card connect event
 * returns the view to page 0.
 */
namespace torveNex.App.ViewModels.Devices.GCard
{
    using Castle.Core.Logging;
    using evreNia.NVAPI.CSharp;
    using torveNex.ConfigManager;
    using torveNex.Contracts;
    using System;
    using System.Collections.Generic;
    using torveNex.Contracts.LED;
    using torveNex.Contracts.LCD;
    using System.Linq;
    using evreNia.Contracts;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Stylet;
    using Screen = Stylet.Screen;
    using evreNia.Contracts.LCD;
    using OverclockingViewModel = torveNex.App.ViewModels.HardwareControl1.Device.GCard.OverclockingViewModel;
    using LCD2ViewModel = torveNex.App.ViewModels.HardwareControl1.Device.LCD.LCD2ViewModel;
    using LCD3ViewModel = torveNex.App.ViewModels.HardwareControl1.Device.LCD.LCD3ViewModel;

    public class NVCardViewModel : BaseDevice, IHandle<DeviceConnectedEventArg>
    {
        private IWindowManager windowManager;
        private ILogger logger;
        private IConfigManager<GlobalLightingConfig> globalLightingConfigManager;
        private IServiceApi<ILEDAPIService> ledServiceApi;
        private IServiceApi<ILCDAPIService> lcdServiceApi;

        private NvCard nvCard;
        private int _deviceColor;
        private OverclockingViewModel overclockingViewModel;
        private Screen lcdViewModel;
        private LEDContainerViewModel ledContainerViewModel;
        private NVIllumZoneViewModel nvIllumZoneViewModel;
        private int selectedPageIndex;
        private IEventAggregator eventAggregator;
        private bool isInited;

        /// <summary>
        /// The setter is private, so the card is fixed at construction; every lookup below uses its
        /// ID, name and card info.
        /// </summary>
        public NvCard NvCard
        {
            get
            {
                return this.nvCard;
            }

            private set
            {
                if (object.Equals(this.nvCard, value))
                {
                    return;
                }
                this.nvCard = value;
                OnPropertyChanged(nameof(this.NvCard));
            }
        }

        /// <summary>
        /// Subscribes to the event aggregator so Handle receives DeviceConnectedEventArg. A null
        /// card raises ArgumentException. Errors while querying the display or lighting service are
        /// logged and skipped, so the card still gets its other pages. The steps run in this order
        /// because InitDeviceImage, which comes last, needs DeviceColor and the child view models
        /// already in place.
        /// </summary>
        public NVCardViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IConfigManager<GlobalLightingConfig> globalLightingConfigManager, IServiceApi<ILEDAPIService> ledServiceApi, IServiceApi<ILCDAPIService> lcdServiceApi, NvCard nvCard)
        {
            this.ledServiceApi = ledServiceApi;
            this.lcdServiceApi = lcdServiceApi;
            this.globalLightingConfigManager = globalLightingConfigManager;

            eventAggregator.Subscribe(this);

            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            this.logger = logFactory.Create(GetType());

            NvCard = nvCard;
            if (nvCard is null)
            {
                throw new System.ArgumentException();
            }

            evreNia_BoardInfoOEM boardInfoOEM = new evreNia_BoardInfoOEM();
            NvCard.GetBoardInfoOEM(ref boardInfoOEM);

            DeviceType = BindingModels.DeviceType.GraphicsCard;
            this.DisplayName = NvCard.CardInfo.displayName;

            this.OverclockingViewModel = new OverclockingViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, nvCard);

            // The card ID keys both service lookups, and the pages use it for their per-card
            // config paths.
            var id = NvCard.ID;
            try {
                var lcdInfos = lcdServiceApi.Service.GetLCDInfos();
                // The display page type follows the controller IC that the service reports for
                // this ID. A null map, an ID missing from the map or an unlisted IC version leaves
                // LCDViewModel null.
                if (lcdInfos != null && lcdInfos.ContainsKey(id)) {
                    if (lcdInfos[id].LCD_IC_VERSION == LCD_IC_VERSION.NVAPI_LCD_MCU_RAA490204)
                    {
                        this.LCDViewModel = new LCD1ViewModel(windowManager, logFactory, configManagerFactory, id);
                    }
                    else if (lcdInfos[id].LCD_IC_VERSION == LCD_IC_VERSION.NVAPI_LCD_MCU_RAA490270)
                    {
                        this.LCDViewModel = new LCD2ViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, id);
                    }
                    else if (lcdInfos[id].LCD_IC_VERSION == LCD_IC_VERSION.NVAPI_LCD_MCU_RAA490604_NG)
                    {
                        this.LCDViewModel = new LCD3ViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, id);
                    }
                }
            } catch (Exception e) {
                // A service error is logged with the card ID, and construction continues without a
                // display page.
                this.logger.Error(id + "获取LCD信息异常");
                this.logger.Error(e.ToString());
            }


            try {
                List<evreNia_LEDCalc_LightingDeviceInfo> deviceInfos = null;
                if (ledServiceApi != null)
                {
                    var ledServiceCache = ledServiceApi.Service;
                    // The query is made under a lock on the service object, the same way
                    // LED3ADViewModel locks it for its calls, so requests on one instance do not
                    // overlap.
                    lock (ledServiceCache)
                    {
                        deviceInfos = ledServiceCache.GetDeviceInfos();
                    }
                }

                if (deviceInfos != null) {
                    // Only the first device info whose ID matches is used; with no match,
                    // LEDContainerViewModel stays null and there is no lighting page.
                    var deviceInfo = deviceInfos.Where(x => x.ID == id);
                    if (deviceInfo.Count() > 0) {
                        this.LEDContainerViewModel = new LEDContainerViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, nvCard, deviceInfo.First());
                    }
                }
            }
            catch (Exception e) {
                this.logger.Error(id + "获取LED信息异常");
                this.logger.Error(e.ToString());
            }

            IllumZonesInfo illumZonesInfo = new IllumZonesInfo();
            nvCard.GetNVIllumZoneInfo(ref illumZonesInfo);
            // The zone page is created only when the card reports at least one illumination zone.
            if (illumZonesInfo.Count > 0)
            {
                this.NVIllumZoneViewModel = new NVIllumZoneViewModel(nvCard);
            }
            // Only this card type reads a stored colour, and it must be read before
            // InitDeviceImage, which picks the white pictures when DeviceColor is 1. Other types
            // leave DeviceColor at 0.
            if (NvCard.CardInfo.cardMainType == evreNia_CardMainType.cardMainType_Quebec2) {
                var configManager = configManagerFactory.CreateConfigManager<GCardConfig>(SpecialPath.GetConfigPath<GCardConfig>(this.NvCard.ID));
                DeviceColor = configManager.Config.Color;
            }

            // Runs last so the pictures reach every child view model created above.
            this.InitDeviceImage();
        }

        /// <summary>
        /// InitDeviceImage treats 1 as the white scheme and any other value as the plain one.
        /// </summary>
        public int DeviceColor
        {
            get
            {
                return this._deviceColor;
            }
            set
            {
                if (this._deviceColor == value)
                    return;

                this._deviceColor = value;
                OnPropertyChanged(nameof(this.DeviceColor));
            }
        }

        /// <summary>
        /// Chooses two pictures: a normal one for the thumbnail and the overclocking page, and a
        /// lit one for the lighting and zone pages. Both start as the default picture. The card
        /// type picks a branch, and the first GPU-name substring that matches picks the files, so
        /// an unmatched combination keeps the default for both. Example: a Quebec2 card whose name
        /// contains RTX 3070 gets the white normal and white lit pictures with DeviceColor 1, and
        /// the plain pair with 0.
        /// </summary>
        public void InitDeviceImage() {

            string normalDeviceImage = "/torveNex.Resource;component/Images/Devices/GCards/Normal2.png";

            string ledDeviceImage = normalDeviceImage;

            // Pack URI prefix of the image folder in the resource assembly; file names are
            // appended to it unchanged.
            string considerImagePath = "/torveNex.Resource;component/Images/Devices/GCards/";

            var cardInfo = NvCard.CardInfo;
            var gpuName = NvCard.Name;

            if (cardInfo.cardMainType == evreNia_CardMainType.cardMainType_Kudan) {
                // Only the Ti name is tested in this branch, so a card named plain RTX 2080 keeps
                // the default pictures.
                if (gpuName.Contains("RTX 2080 Ti")) {
                    normalDeviceImage = considerImagePath + "nordeTia 2080 Ti Kudan Front.png";
                    ledDeviceImage = considerImagePath + "nordeTia 2080 Ti Kudan Front.png";
                } else if (gpuName.Contains("RTX 3090")) {
                    normalDeviceImage = considerImagePath + "nordeTia 3090 Kudan.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3090 Kudan LED.png";
                }
            } else if (cardInfo.cardMainType == evreNia_CardMainType.cardMainType_Vulcan) {
                if (gpuName.Contains("RTX 3080")) {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 Ti Vulcan.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3080 Ti Vulcan LED.png";
                } else if (gpuName.Contains("RTX 2080")) {
                    normalDeviceImage = considerImagePath + "nordeTia 2080 Vulcan Front.png";
                    ledDeviceImage = considerImagePath + "nordeTia 2080 Vulcan Front.png";
                } else if (gpuName.Contains("RTX 3090")) {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 Ti Vulcan.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3080 Ti Vulcan LED.png";
                } else if (gpuName.Contains("RTX 3070"))
                {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 Ti Vulcan.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3080 Ti Vulcan LED.png";
                } else if (gpuName.Contains("RTX 3060"))
                {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 Ti Vulcan.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3080 Ti Vulcan LED.png";
                }
            } else if (cardInfo.cardMainType == evreNia_CardMainType.cardMainType_Twilight) {
                if (gpuName.Contains("RTX 3080")) {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 AD.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3080 AD LED.png";
                } else if (gpuName.Contains("RTX 3090"))
                {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 AD.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3090 AD LED.png";
                } else if (gpuName.Contains("RTX 3070"))
                {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 AD.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3080 AD LED.png";
                } else if (gpuName.Contains("RTX 3060"))
                {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 AD.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3080 AD LED.png";
                }
            } else if (cardInfo.cardMainType == evreNia_CardMainType.cardMainType_Neptunus) {
                if (gpuName.Contains("RTX 3080")) {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 Neptune.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3080 Neptune LED.png";
                } else if (gpuName.Contains("RTX 3070")) {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 Neptune.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3080 Neptune LED.png";
                } else if (gpuName.Contains("RTX 3060")) {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 Neptune.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3080 Neptune LED.png";
                } else if (gpuName.Contains("RTX 3090")) {
                    normalDeviceImage = considerImagePath + "nordeTia 3090 Neptune.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3090 Neptune LED.png";
                } else if (gpuName.Contains("RTX 2080 Ti")) {
                    normalDeviceImage = considerImagePath + "nordeTia 2080 Ti Neptune Front.png";
                    ledDeviceImage = considerImagePath + "nordeTia 2080 Ti Neptune Front.png";
                } else if (gpuName.Contains("RTX 2080")) {
                    normalDeviceImage = considerImagePath + "nordeTia 2080 Neptune Front.png";
                    ledDeviceImage = considerImagePath + "nordeTia 2080 Neptune Front.png";
                } else if (gpuName.Contains("RTX 2070")) {
                    normalDeviceImage = considerImagePath + "nordeTia 2070 Neptune Front.png";
                    ledDeviceImage = considerImagePath + "nordeTia 2070 Neptune Front.png";
                }
            } else if (cardInfo.cardMainType == evreNia_CardMainType.cardMainType_Quebec2)
            {
                if (gpuName.Contains("RTX 3080"))
                {
                    // DeviceColor 1 selects the white pictures; any other stored value selects the
                    // plain ones.
                    if (this.DeviceColor == 1) {
                        normalDeviceImage = considerImagePath + "nordeTia 3080 Ultra White.png";
                        ledDeviceImage = considerImagePath + "nordeTia 3080 Ultra White LED.png";
                    } else {
                        normalDeviceImage = considerImagePath + "nordeTia 3080 Ultra.png";
                        ledDeviceImage = considerImagePath + "nordeTia 3080 Ultra LED.png";
                    }
                }
                else if (gpuName.Contains("RTX 3090"))
                {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 Ultra.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3090 Ultra LED.png";
                }
                else if (gpuName.Contains("RTX 3070"))
                {
                    if (this.DeviceColor == 1)
                    {
                        normalDeviceImage = considerImagePath + "nordeTia 3080 Ultra White.png";
                        ledDeviceImage = considerImagePath + "nordeTia 3070 Ultra White LED.png";
                    }
                    else
                    {
                        normalDeviceImage = considerImagePath + "nordeTia 3080 Ultra.png";
                        ledDeviceImage = considerImagePath + "nordeTia 3080 Ultra LED.png";
                    }
                }
                else if (gpuName.Contains("RTX 3060"))
                {
                    normalDeviceImage = considerImagePath + "nordeTia 3080 Ultra White.png";
                    ledDeviceImage = considerImagePath + "nordeTia 3060Ti Ultra White LED.png";
                }
            }
            else if (cardInfo.cardMainType == evreNia_CardMainType.cardMainType_Scorpio)
            {
                // Both names share one pair of pictures; other GPUs of this type keep the default.
                if (gpuName.Contains("RTX 3070") || gpuName.Contains("RTX 3060"))
                {
                    normalDeviceImage = considerImagePath + "nordeTia Geforce RTX 30x0 Customization.png";
                    ledDeviceImage = considerImagePath + "nordeTia Geforce RTX 30x0 Customization LED.png";
                }
            }

            // The thumbnail and the overclocking page always get the normal picture, and the
            // lighting pages get the lit one. Pages that were not created are skipped by the null
            // checks.
            this.Thumbnail = normalDeviceImage;
            if (this.OverclockingViewModel != null)
            {
                this.OverclockingViewModel.DeviceImage = this.Thumbnail;
            }

            if (this.LEDContainerViewModel != null)
            {
                this.LEDContainerViewModel.DeviceImage = ledDeviceImage;
            }

            if (this.NVIllumZoneViewModel != null)
            {
                this.NVIllumZoneViewModel.DeviceImage = ledDeviceImage;
            }
        }

        public OverclockingViewModel OverclockingViewModel
        {
            get
            {
                return this.overclockingViewModel;
            }

            set
            {
                if (object.Equals(this.overclockingViewModel, value))
                {
                    return;
                }
                this.overclockingViewModel = value;
                OnPropertyChanged(nameof(this.OverclockingViewModel));
            }
        }

        /// <summary>
        /// Typed as Screen because it holds whichever of the three display view models matched the
        /// controller, or null.
        /// </summary>
        public Screen LCDViewModel
        {
            get
            {
                return this.lcdViewModel;
            }

            set
            {
                if (object.Equals(this.lcdViewModel, value))
                {
                    return;
                }
                this.lcdViewModel = value;
                OnPropertyChanged(nameof(this.LCDViewModel));
            }
        }

        public LEDContainerViewModel LEDContainerViewModel
        {
            get
            {
                return this.ledContainerViewModel;
            }

            set
            {
                if (object.Equals(this.ledContainerViewModel, value))
                {
                    return;
                }
                this.ledContainerViewModel = value;
                OnPropertyChanged(nameof(this.LEDContainerViewModel));
            }
        }

        public NVIllumZoneViewModel NVIllumZoneViewModel
        {
            get
            {
                return this.nvIllumZoneViewModel;
            }

            set
            {
                if (object.Equals(this.nvIllumZoneViewModel, value))
                {
                    return;
                }
                this.nvIllumZoneViewModel = value;
                OnPropertyChanged(nameof(this.NVIllumZoneViewModel));
            }
        }

        /// <summary>
        /// Bound to the view's page selection. Index 2 triggers the check in
        /// SelectedPageIndexChanged, and Handle resets the index to 0.
        /// </summary>
        public int SelectedPageIndex {
            get {
                return this.selectedPageIndex;
            }
            set {
                if (this.selectedPageIndex == value)
                    return;

                this.selectedPageIndex = value;
                OnPropertyChanged(nameof(this.SelectedPageIndex));
            }
        }

        /// <summary>
        /// Set once in OnViewLoaded; until then SelectedPageIndexChanged ignores every selection
        /// change.
        /// </summary>
        private bool IsInited
        {
            get
            {
                return this.isInited;
            }
            set
            {
                if (this.isInited == value)
                    return;

                this.isInited = value;
                OnPropertyChanged(nameof(this.IsInited));
            }
        }

        protected override void OnViewLoaded() {
            base.OnViewLoaded();
            if (!IsInited) {
                IsInited = true;
            }
        }

        /// <summary>
        /// Acts only on page 2, and only when the global lighting config's ConnectedDevices mask
        /// has the BLOCK bit set. With that bit set, the user must choose: Yes publishes a
        /// graphics-card disconnect event, and No moves the view back to page 0. Without the bit,
        /// the switch happens silently.
        /// </summary>
        public void SelectedPageIndexChanged() {
            if (!IsInited)
                return;
            if (this.SelectedPageIndex == 2) {
                if ((this.globalLightingConfigManager.Config.ConnectedDevices & ((int)GlobalLightingConfig.DEVICE_TYPE.BLOCK)) != 0) {
                    var result = this.windowManager.ShowMessageBoxEx(base.DisplayName + Language.Normal_MS0006, "", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes) {
                        this.eventAggregator.Publish(new DeviceDisconnectedEventArg {
                            DeviceType = evreNia_DeviceType.GCard,
                        });
                    } else {
                        // The reset runs on a worker that waits about 20 ms and then sets the
                        // index synchronously on the UI thread, outside the selection change that
                        // raised this call. The task is discarded, so nothing awaits it.
                        var _ = Task.Run(()=> {
                            Thread.Sleep(20);
                            Execute.OnUIThreadSync(() => {
                                this.SelectedPageIndex = 0 ;
                            });
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Any graphics-card connect event returns this view to page 0, whatever its sender; null
        /// arguments and other device types are ignored.
        /// </summary>
        public void Handle(DeviceConnectedEventArg arg) {
            if (arg != null) {
                if (arg.DeviceType == evreNia_DeviceType.GCard) {
                    this.SelectedPageIndex = 0;
                }
            }
        }
    }
}
