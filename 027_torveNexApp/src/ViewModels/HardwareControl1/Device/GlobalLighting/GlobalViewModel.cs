/*
 * Backs the global lighting page. It gathers the detected LED-capable devices into a selectable
 * list, mirrors the shared global-lighting switch, and sends light-on, light-off and
 * performance-mode commands to the LED service. Load must be called with a device detector to
 * build the LED view and the device list. OnViewLoaded reads the saved light and performance flags
 * once, and SaveConfig writes them back only after that first read. The on/off state lives in the
 * shared PageManager.pgm, and effect-parameter changes raised there re-save the config and
 * re-apply that state here.
 */
using Castle.Core.Logging;
using evreNia.Contracts;
using evreNia.Contracts.LED;
using torveNex.App.BindingModels;
using torveNex.App.Common;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.App.ViewModels.HardwareControl1.Device.Controller;
using torveNex.App.ViewModels.HardwareControl1.Device.DeviceBase;
using torveNex.App.ViewModels.HardwareControl1.Device.DRAM;
using torveNex.App.ViewModels.HardwareControl1.Device.GCard;
using torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting.SpaceLight;
using torveNex.App.ViewModels.HardwareControl1.Device.Keyboard;
using torveNex.App.ViewModels.HardwareControl1.Device.MBoard;
using torveNex.App.ViewModels.HardwareControl1.Device.USBLED;
using torveNex.ConfigManager;
using torveNex.Web.nordeTiaServer;
using Stylet;
using System;
using System.Windows;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting
{
    // the newer device page, not the older torveNex.App.ViewModels.DeviceViewModel
    using DeviceViewModel = torveNex.App.ViewModels.HardwareControl1.Device.DeviceBase.DeviceViewModel;

    public class GlobalViewModel : Screen
    {
        #region Define
        private readonly IConfigManager<torveNex.ConfigManager.GlobalLightingConfig> GlobalLightingConfig;
        private GlobalLightingViewModel GlobalLightingViewModel;
        private IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledServiceApi;
        private IWindowManager windowManager;
        private ILogger logger;
        private IEventAggregator eventAggregator;
        private bool Init;
        /// <summary>
        /// Set once the saved config has been read in OnViewLoaded. SaveConfig does nothing until
        /// then, so defaults are not written over the stored flags before they are loaded.
        /// </summary>
        private bool IsInited;
        /// <summary>
        /// One device page is built in the constructor and reused for every selection.
        /// SelectionChanged reloads it with the chosen device instead of creating a new page.
        /// </summary>
        private DeviceViewModel DeviceViewModel;
        private GlobalLEDViewModel ledViewModel;
        /// <summary>
        /// 设备LED视图
        /// </summary>
        public GlobalLEDViewModel LEDViewModel
        {
            get => ledViewModel;
            set
            {
                if (Equals(ledViewModel, value)) return;
                ledViewModel = value;
                NotifyOfPropertyChange(() => LEDViewModel);
            }
        }
        /// <summary>
        /// Typed as Screen so the view can host it. SelectionChanged sets it to the shared
        /// DeviceViewModel.
        /// </summary>
        private Screen deviceLEDViewModel;
        /// <summary>
        /// 设备LED视图
        /// </summary>
        public Screen DeviceLEDViewModel
        {
            get => deviceLEDViewModel;
            set
            {
                if (Equals(deviceLEDViewModel, value)) return;
                deviceLEDViewModel = value;
                NotifyOfPropertyChange(() => DeviceLEDViewModel);
            }
        }
        private bool isEnableGlobalLighting;
        public bool IsEnableGlobalLighting
        {
            get => isEnableGlobalLighting;
            set
            {
                if (isEnableGlobalLighting == value) return;
                isEnableGlobalLighting = value;
                NotifyOfPropertyChange(() => IsEnableGlobalLighting);
            }
        }
        /// <summary>
        /// GetLEDsToDevice fills this with only those detected devices whose LED view exists. It is
        /// cleared and refilled on every Load.
        /// </summary>
        private BindableCollection<BaseDevice> ledDevices = new BindableCollection<BaseDevice>();
        public BindableCollection<BaseDevice> LEDDevices { get => ledDevices; set { if (Equals(ledDevices, value)) return; ledDevices = value; NotifyOfPropertyChange(() => LEDDevices); } }
        private BaseDevice selectedBaseDevice;
        /// <summary>
        /// 当前选择设备
        /// </summary>
        public BaseDevice SelectedBaseDevice { get => selectedBaseDevice; set { if (Equals(selectedBaseDevice, value)) return; selectedBaseDevice = value; NotifyOfPropertyChange(() => SelectedBaseDevice); } }

        private SpaceLightViewModel spaceLightViewModel;
        /// <summary>
        /// 空间灯效果
        /// </summary>
        public SpaceLightViewModel SpaceLightViewModel { get => spaceLightViewModel; set { if (Equals(spaceLightViewModel, value)) return; spaceLightViewModel = value; NotifyOfPropertyChange(() => SpaceLightViewModel); } }

        #endregion

        #region 构造函数

        public GlobalViewModel(IViewModelFactory _viewModelFactory,
            IEventAggregator eventAggregator,
            IConfigManager<torveNex.ConfigManager.GlobalLightingConfig> globalLightingConfig,
            IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledServiceApi,
            ILoggerFactory logFactory,
            IWindowManager windowManager,
            IiGameServerClient nordeTiaServerClient,
            ILanguageManager languageManager,
            GlobalLightingViewModel globalLightingViewModel
            )
        {
            this.ledServiceApi = ledServiceApi;
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            // The logger is keyed to the runtime type and is passed, with the window manager, to
            // ExceptionTool for each service call.
            logger = logFactory.Create(GetType());

            SpaceLightViewModel = _viewModelFactory.CreateSpaceLightViewModel();
            this.GlobalLightingConfig = globalLightingConfig;

            this.GlobalLightingViewModel = globalLightingViewModel;
            // Subscribes to the shared PageManager instance, so an effect parameter change raised
            // through it saves the config and re-applies the light state on this page.
            PageManager.pgm.EffectParameterChanged += LEDViewModel_EffectParameterChanged;
            // The device page gets this view model and the global lighting view model as its
            // context.
            DeviceViewModel = new DeviceViewModel(eventAggregator, _viewModelFactory, nordeTiaServerClient, this, globalLightingViewModel, languageManager);
        }

        #endregion
        private bool isExLedDev;
        public bool IsExLedDev { get => isExLedDev; set { if (isExLedDev == value) return; isExLedDev = value; NotifyOfPropertyChange(() => IsExLedDev); } }
        /// <summary>
        /// Can be called more than once. Each call builds a new LED view and rebuilds the device
        /// list. The handlers on IsEnableGlobalLightingChanged and LoadEffect are attached once
        /// and use the detector from the latest call.
        /// </summary>
        public void Load(IViewModelFactory _viewModelFactory, DeviceDetector DeviceDetector)
        {
            //加载状态
            if (!Init)
            {
                Init = true;
            }
            // A new LED view is made on each call and replaces the one previously bound to the
            // page.
            LEDViewModel = new GlobalLEDViewModel(_viewModelFactory, eventAggregator, GlobalLightingViewModel, DeviceDetector);
            // The list is rebuilt from this detector, so devices from an earlier detector do not
            // remain.
            GetLEDsToDevice(DeviceDetector);
            IsEnableGlobalLighting = GlobalLightingViewModel.IsEnableGlobalLighting;
            // Removing the handler before adding it keeps a single subscription, however many
            // times Load runs.
            GlobalLightingViewModel.IsEnableGlobalLightingChanged -= GlobalLightingViewModel_IsEnableGlobalLightingChanged;
            GlobalLightingViewModel.IsEnableGlobalLightingChanged += GlobalLightingViewModel_IsEnableGlobalLightingChanged;
            // Stored so that SpaceLightViewModel_LoadEffect marks the devices of the most recent
            // detector.
            currentDeviceDetector = DeviceDetector;
            SpaceLightViewModel.LoadEffect -= SpaceLightViewModel_LoadEffect;
            SpaceLightViewModel.LoadEffect += SpaceLightViewModel_LoadEffect;
            // IsExLedDev reflects the detector's raw LED device count, not the filtered LEDDevices
            // list, so a device without an LED view still sets it to true.
            if (DeviceDetector.LEDDevices.Count > 0)
            {
                IsExLedDev = true;
            }
            else
            {
                IsExLedDev = false;
            }
        }
        /// <summary>
        /// Copies from the detector only devices of six types whose LED view model is present;
        /// every other type, Earphone included, is skipped. Each cast expects DeviceType to match
        /// the concrete view-model class.
        /// </summary>
        private void GetLEDsToDevice(DeviceDetector DeviceDetector)
        {
            LEDDevices.Clear();
            foreach (BaseDevice baseDevice in DeviceDetector.LEDDevices)
            {
                switch (baseDevice.DeviceType)
                {
                    case DeviceType.GraphicsCard:
                        var nvCardViewModel = (NVCardViewModel)baseDevice;
                        // The null-conditional chain leaves out a card that has no container or no
                        // LED view.
                        if (nvCardViewModel?.LEDContainerViewModel?.LEDViewModel != null)
                        {
                            LEDDevices.Add(baseDevice);
                        }
                        break;
                    case DeviceType.MotherBoard:
                        var mb = (MBoardViewModel)baseDevice;
                        if (mb.LEDViewModel != null)
                        {
                            LEDDevices.Add(baseDevice);
                        }
                        break;
                    case DeviceType.DRAM:
                        var dram = (DRAMViewModel)baseDevice;

                        // A DRAM entry is listed only if its container holds at least one LED
                        // view. An empty container leaves it out.
                        if (dram.LEDContainerViewModel != null && dram.LEDContainerViewModel.LEDViewModels.Count > 0)
                        {
                            LEDDevices.Add(baseDevice);
                        }
                        break;
                    case DeviceType.ControlBox:
                        var controlBoxViewModel = (ControlBoxViewModel)baseDevice;
                        if (controlBoxViewModel.LEDViewModel != null)
                        {
                            LEDDevices.Add(baseDevice);
                        }
                        break;
                    case DeviceType.Keyboard:
                        var keyboardViewModel = (KeyboardViewModel)baseDevice;
                        if (keyboardViewModel.LEDViewModel != null)
                        {
                            LEDDevices.Add(baseDevice);
                        }
                        break;
                    case DeviceType.USBLED:
                        var USBLED = (USBLEDViewModel)baseDevice;
                        if (USBLED.LEDViewModel != null)
                        {
                            LEDDevices.Add(baseDevice);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps this page's switch in step with the shared global lighting view model after Load
        /// has subscribed.
        /// </summary>
        private void GlobalLightingViewModel_IsEnableGlobalLightingChanged(bool IsEnableGlobalLighting)
        {
            this.IsEnableGlobalLighting = IsEnableGlobalLighting;
        }

        private DeviceDetector currentDeviceDetector;

        /// <summary>
        /// The result flag is not read. Once any Load has run, every detected LED device is
        /// switched to global lighting, not only those in LEDDevices.
        /// </summary>
        private void SpaceLightViewModel_LoadEffect(bool Result)
        {
            if (currentDeviceDetector != null)
            {
                foreach (BaseDevice dev in currentDeviceDetector.LEDDevices)
                {
                    dev.IsGlobalLighting = true;
                }
            }
        }


        private int selectedModelIndex;
        public int SelectedModelIndex { get => selectedModelIndex; set { if (selectedModelIndex == value) return; selectedModelIndex = value; NotifyOfPropertyChange(() => SelectedModelIndex); } }
        private bool hasChassisDevice;

        public bool HasChassisDevice { get => hasChassisDevice; set { if (hasChassisDevice == value) return; hasChassisDevice = value; NotifyOfPropertyChange(() => HasChassisDevice); } }

        /// <summary>
        /// The first view load reads the saved flags. Later loads of the same instance skip this,
        /// so changes held in memory are kept.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!IsInited)
            {
                InitConfig();
                IsInited = true;
            }
        }

        /// <summary>
        /// The light state goes to the shared PageManager, while performance mode stays on this
        /// instance. Setting them here sends nothing to the LED service.
        /// </summary>
        public void InitConfig()
        {
            PageManager.pgm.IsOpenLight = GlobalLightingConfig.Config.IsOpenLight;
            IsOpenPerformanceMode = GlobalLightingConfig.Config.IsOpenPerformanceMode;
        }
        public void SaveConfig()
        {
            if (!IsInited) return;
            // The shared light flag and this page's performance flag are written into the config
            // object and then persisted through the config manager.
            GlobalLightingConfig.Config.IsOpenLight = PageManager.pgm.IsOpenLight;
            GlobalLightingConfig.Config.IsOpenPerformanceMode = IsOpenPerformanceMode;
            GlobalLightingConfig.SaveConfig();
        }
        /// <summary>
        /// 开灯
        /// </summary>
        public void OpenLight()
        {
            // Saves first, so the stored light flag matches what is about to be sent to the
            // service.
            SaveConfig();
            // When the light is on, the service restores its lighting effect. When it is off, a
            // static effect with colour 0,0,0 is pushed instead.
            if (PageManager.pgm.IsOpenLight)
            {
                ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                {
                    ledServiceApi.Service.InitLightingEffect();
                });
            }
            else
            {
                // Every field of the off-state parameter is filled with fixed values, so the
                // request does not depend on the current effect settings.
                nordeTiaEasyCalc_LEDParameter nordeTiaEasyCalcLedParameter = new nordeTiaEasyCalc_LEDParameter();
                RGB rGB = new RGB { B = 0, G = 0, R = 0 };
                nordeTiaEasyCalc_LEDType ledType = nordeTiaEasyCalc_LEDType.Static;
                nordeTiaEasyCalcLedParameter.Color = rGB;
                nordeTiaEasyCalcLedParameter.LEDType = ledType;
                nordeTiaEasyCalcLedParameter.Speed = 5;
                nordeTiaEasyCalcLedParameter.Brightness = 1;
                nordeTiaEasyCalcLedParameter.Sensitivity = 10;
                nordeTiaEasyCalcLedParameter.Direction = Convert.ToInt32(LEDDirection.Left);
                nordeTiaEasyCalcLedParameter.LEDCount = 100;

                try
                {
                    if (ledServiceApi != null)
                    {
                        // Locks on the service object, so this call does not interleave with other
                        // code that locks the same object.
                        lock (ledServiceApi.Service)
                        {
                            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                            {
                                // The PageManager flag is set inside the guarded call, just before
                                // the effect is sent.
                                PageManager.pgm.IsTriggerAtmosSyncLightingEffect = true;
                                ledServiceApi.Service.SetAtmosSyncLightingEffect(nordeTiaEasyCalcLedParameter);
                            });
                        }
                        // Tells subscribers that the space light is now off. This is reached only
                        // when the service API exists.
                        eventAggregator.Publish(new SpaceLightControlEventMessage { IsOpen = false });
                    }
                }
                catch (TimeoutException)
                {
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Handler for PageManager.EffectParameterChanged. SaveConfig runs here and then again
        /// inside OpenLight.
        /// </summary>
        public void LEDViewModel_EffectParameterChanged(object sender, RoutedEventArgs e)
        {
            SaveConfig();
            OpenLight();
        }

        private bool isOpenPerformanceMode;
        public bool IsOpenPerformanceMode { get => isOpenPerformanceMode; set { if (isOpenPerformanceMode == value) return; isOpenPerformanceMode = value; NotifyOfPropertyChange(() => IsOpenPerformanceMode); } }
        /// <summary>
        /// 性能模式
        /// </summary>
        public void PerformanceMode()
        {
            // Performance-mode commands are sent only while the light is on. Otherwise the method
            // returns without saving.
            if (!PageManager.pgm.IsOpenLight) return;
            // The start or stop request follows the IsOpenPerformanceMode value that is already
            // bound.
            if (IsOpenPerformanceMode)
            {
                ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                {
                    ledServiceApi.Service.StartPerformanceMode();
                });
            }
            else
            {
                ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                {
                    ledServiceApi.Service.StopPerformanceMode();
                });
            }
            // The config is saved only on the lit path, after the start or stop request.
            SaveConfig();
        }
        /// <summary>
        /// 切换操作模式
        /// </summary>
        public void SelectionChanged()
        {
            // Every selection change sets the mode index to 2 first, even when no device is
            // selected.
            SelectedModelIndex = 2;
            if (DeviceViewModel != null && SelectedBaseDevice != null)
            {
                // For types outside these cases, the current device page stays in place.
                switch (SelectedBaseDevice.DeviceType)
                {
                    case DeviceType.GraphicsCard:
                    case DeviceType.MotherBoard:
                    case DeviceType.USBLED:
                    case DeviceType.DRAM:
                    case DeviceType.Earphone:
                    case DeviceType.Keyboard:
                    case DeviceType.ControlBox:
                        {
                            // The same DeviceViewModel instance is reassigned, and its Load call
                            // switches it to the selected device.
                            DeviceLEDViewModel = DeviceViewModel;
                            DeviceViewModel.Load(SelectedBaseDevice, true);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public void LoadEffect(bool Result)
        {

        }
    }
}
