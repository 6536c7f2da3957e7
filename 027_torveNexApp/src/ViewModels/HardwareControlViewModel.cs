/*
 * Decides which sub view model the hardware page shows: global lighting, a shared container for
 * most device types, a cached wrapper per LCD device, or a notebook device itself. The constructor
 * builds a DeviceDetector through the factory, subscribes to its device-selected, USB-detected and
 * notebook-detected events, loads GlobalViewModel with that same detector, and then creates
 * DeviceContainer. On the first view load it selects a notebook if the detector lists one or
 * ConstConfig.IsNoteBook is set, and otherwise selects global lighting. UsbDevice, LedDevice and
 * IsGlobalLighting are kept mutually exclusive, and each device the detector reports as selected
 * is routed to Screen by its DeviceType.
 */
using evreNia.Notebook.Contracts;
using torveNex.App.BindingModels;
using torveNex.App.Common;
using torveNex.App.EventMessages;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.App.ViewModels.HardwareControl1.Device.DeviceBase;
using torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting;
using torveNex.App.ViewModels.HardwareControl1.Device.LCD;
using torveNex.Web.nordeTiaServer;
using System;
using System.Collections.Generic;
using System.Linq;
using torveNex.ConfigManager;
using Castle.Core.Logging;
using Stylet;
using torveNex.Contracts.LED;
using torveNex.Contracts.LCD;
using evreNia.Contracts.LCD;
using torveNex.App.ViewModels.HardwareControl1.Device;
using torveNex.App.Views;
using DeviceType = torveNex.App.BindingModels.DeviceType;

namespace torveNex.App.ViewModels
{
    public class HardwareControlViewModel : Screen, IDisposable
    {
        IConfigManager<HardwareConfig> configManager;
        IConfigManager<GlobalLightingConfig> GlobalLightingConfig;
        private IServiceApi<ILEDAPIService> ledServiceApi;
        private IEventAggregator eventAggregator;
        private torveNex.Web.nordeTiaServer.IiGameServerClient nordeTiaServerClient;
        private IWindowManager windowManager;
        /// <summary>
        /// Set by ReloadDevice so that a reload request is published only once; this class only
        /// ever sets it to true, so another reload is sent only after code outside this class sets
        /// it back to false.
        /// </summary>
        public bool IsLoadReload = false;
        /// <summary>
        /// Turns true at the end of the first OnViewLoaded; until then USBSelectionChanged and
        /// LEDSelectionChanged ignore selection changes, and later view loads skip the initial
        /// notebook or global-lighting choice.
        /// </summary>
        private bool IsInited;
        private ILogger logger;
        private ILoggerFactory _logFactory;
        private IViewModelFactory _viewModelFactory;

        /// <summary>
        /// One LCDViewModel wrapper per LCD device object, created the first time that device is
        /// selected and reused afterwards, so a library screen made for a device survives later
        /// selections of it.
        /// </summary>
        Dictionary<BaseDevice, LCDViewModel> LCDViewModels = new Dictionary<BaseDevice, LCDViewModel>();

        public HardwareControlViewModel(IEventAggregator eventAggregator,
            IConfigManager<HardwareConfig> configManager,
            IServiceApi<ILEDAPIService> ledServiceApi,
            IServiceApi<ILCDAPIService> lcdServiceApi,
            torveNex.Web.nordeTiaServer.IiGameServerClient nordeTiaServerClient,
            IViewModelFactory _viewModelFactory,
            IWindowManager windowManager,
            ILoggerFactory logFactory,
            IConfigManager<GlobalLightingConfig> GlobalLightingConfig,
            ILanguageManager languageManager, GlobalLightingViewModel GlobalLightingViewModel
            )
        {
            this.ledServiceApi = ledServiceApi;
            this.configManager = configManager;
            this.eventAggregator = eventAggregator;
            this.nordeTiaServerClient = nordeTiaServerClient;
            this.windowManager = windowManager;
            this.GlobalLightingConfig = GlobalLightingConfig;

            this._logFactory = logFactory;
            this.logger = logFactory.Create(GetType());
            this._viewModelFactory = _viewModelFactory;
            // The detector has to exist before GlobalViewModel.Load, which receives it, and before
            // the handlers below can be attached to it.
            DeviceDetector = _viewModelFactory.CreateAllDeviceViewModel();
            DeviceDetector.SelectedAllDeviceChanged += DeviceViewModel_SelectedAllDeviceChanged;
            DeviceDetector.OnUSBDevicedDetected += OnUSBDevicedDetectedHandler;
            DeviceDetector.OnNotebookDetected += UIRefresh_Notebook;

            GlobalViewModel = _viewModelFactory.CreateGlobalViewModel();
            GlobalViewModel.Load(_viewModelFactory, DeviceDetector);

            // A single container shared by every non-LCD device type routed to it in
            // DeviceViewModel_SelectedAllDeviceChanged; each selection reloads it with the new
            // device rather than creating a new one.
            DeviceContainer = new HardwareControl1.Device.DeviceBase.DeviceViewModel(eventAggregator, _viewModelFactory, nordeTiaServerClient,GlobalViewModel, GlobalLightingViewModel, languageManager);
        }

        private Screen _Screen;

        /// <summary>
        /// The content the page currently shows; DeviceViewModel_SelectedAllDeviceChanged,
        /// ItemDoubleClick and the notebook path replace it, and the equality check skips the
        /// change notification when the same object is assigned again.
        /// </summary>
        public Screen Screen
        {
            get { return _Screen; }
            set
            {
                if (Equals(_Screen, value)) return;
                _Screen = value;
                NotifyOfPropertyChange(() => Screen);
            }
        }


        private DeviceDetector _DeviceDetector;
        public DeviceDetector DeviceDetector
        {
            get { return _DeviceDetector; }
            set
            {
                if (Equals(_DeviceDetector, value)) return;
                _DeviceDetector = value;
                NotifyOfPropertyChange(() => DeviceDetector);
            }
        }


        private GlobalViewModel _GlobalViewModel;

        public GlobalViewModel GlobalViewModel
        {
            get { return _GlobalViewModel; }
            set
            {
                if (Equals(_GlobalViewModel, value)) return;
                _GlobalViewModel = value;
                NotifyOfPropertyChange(() => GlobalViewModel);
            }
        }


        private bool _ShowChassisList;
        public bool ShowChassisList
        {
            get { return _ShowChassisList; }
            set
            {
                if (_ShowChassisList == value)
                    return;
                _ShowChassisList = value;
                NotifyOfPropertyChange(() => ShowChassisList);

            }
        }

        HardwareControl1.Device.DeviceBase.DeviceViewModel _DeviceContainer;
        public HardwareControl1.Device.DeviceBase.DeviceViewModel DeviceContainer
        {
            get { return _DeviceContainer; }
            set
            {
                if (Equals(_DeviceContainer, value)) return;
                _DeviceContainer = value;
                NotifyOfPropertyChange(() => DeviceContainer);
            }
        }

        private BaseDevice _LedDevice;
        public BaseDevice LedDevice
        {
            get { return _LedDevice; }
            set
            {
                if (Equals(_LedDevice, value)) return;
                _LedDevice = value;
                NotifyOfPropertyChange(() => LedDevice);
            }
        }

        private BaseDevice _UsbDevice;
        public BaseDevice UsbDevice
        {
            get { return _UsbDevice; }
            set
            {
                if (Equals(_UsbDevice, value)) return;
                _UsbDevice = value;
                NotifyOfPropertyChange(() => UsbDevice);
            }
        }

        private bool _IsShowLink;
        public bool IsShowLink
        {
            get { return _IsShowLink; }
            set
            {
                if (_IsShowLink == value)
                    return;
                _IsShowLink = value;
                NotifyOfPropertyChange(() => IsShowLink);
            }
        }

        /// <summary>
        /// Cached view, used by RequestChassisExpandRefresh to refresh the expanded chassis list.
        /// </summary>
        torveNex.App.Views.HardwareControlView _view;
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            _view = this.View as torveNex.App.Views.HardwareControlView;

            // Runs on every view load, so the chassis list and link flags are recomputed before
            // the one-time initial selection below.
            RefreshUI();
            if (!IsInited)
            {
                var notebooks = DeviceDetector.Devices.Where(d => d.DeviceType == DeviceType.Notebook).ToList();
                // ConstConfig.IsNoteBook sends this branch to the notebook path even when no
                // notebook was detected; notebook is then null, and UIRefresh_Notebook searches
                // again and falls back to global lighting.
                if (notebooks.Count > 0 || ConstConfig.IsNoteBook)
                {
                    var notebook = notebooks.FirstOrDefault();
                    UIRefresh_Notebook(notebook);
                }
                else
                {
                    ItemDoubleClick();
                    if (GlobalViewModel.HasChassisDevice)
                    {
                        logger.Info("存在机箱内硬件，显示机箱列表");
                    }
                    else
                    {
                        logger.Info("不存在机箱内硬件");
                    }
                }
                IsInited = true;
            }
        }

        private void RefreshUI()
        {
            if (GlobalViewModel == null)
                return;

            // Copied into GlobalViewModel so that both view models agree on whether chassis
            // hardware is present.
            ShowChassisList = HasChassisDevice();
            GlobalViewModel.HasChassisDevice = ShowChassisList;
            //  如果全是USB设备或者全是用户自定义和机箱设备,则连接不显示
            if (DeviceDetector.USBDevices.Count == 0 || DeviceDetector.OtherDevices.Count == 0)
            {
                // For example, 2 USB devices and 0 other devices gives false, while 1 USB device
                // and 1 other device gives true.
                IsShowLink = false;
            }
            else
            {
                IsShowLink = true;
            }
        }

        private void OnUSBDevicedDetectedHandler()
        {
            // Runs synchronously on the UI thread, so bound properties change there whichever
            // thread raises the detection event.
            Execute.OnUIThreadSync(() =>
            {
                RefreshUI();
                // 没有选中全局光效时, 联动展开发现的机箱
                if (!IsGlobalLighting)
                {
                    RequestChassisExpandRefresh();
                }
            });
        }

        private void RequestChassisExpandRefresh()
        {
            Execute.OnUIThreadSync(() =>
            {
                // The view may not have been captured yet when the event arrives; if the view is
                // still null, the call below does nothing.
                if (_view == null)
                {
                    _view = this.View as HardwareControlView;
                }
                _view?.RefreshChassisExpandIfChecked();
            });
        }

        /// <summary>
        /// Handles the notebook-detected event and the first view load; a null argument means the
        /// first detected notebook is used, and if none is found the page falls back to global
        /// lighting. Exceptions are logged and swallowed, so this handler never throws back to the
        /// event source.
        /// </summary>
        private void UIRefresh_Notebook(BaseDevice notebook)
        {
            Execute.OnUIThreadSync(() =>
            {
                try
                {
                    RefreshUI();
                    if (notebook == null)
                    {
                        var notebooks = DeviceDetector.Devices.Where(d => d.DeviceType == DeviceType.Notebook).ToList();
                        logger.Info($"Notebooks数量{ notebooks.Count }");
                        notebook = notebooks.FirstOrDefault();
                    }


                    if (notebook != null)
                    {
                        LedDevice = null;
                        IsGlobalLighting = false;
                        // The setter skips notification when the value is already false, so this
                        // explicit call makes sure bindings re-read IsGlobalLighting anyway.
                        NotifyOfPropertyChange(nameof(IsGlobalLighting));
                        UsbDevice = notebook;
                        // Hands the notebook to the detector as its selected device; the
                        // null-conditional operator covers a detector that Dispose has already set
                        // to null.
                        DeviceDetector?.SelectedDeviceChanged(notebook);
                        RequestChassisExpandRefresh();
                    }
                    else
                    {
                        ItemDoubleClick();
                    }
                }
                catch (Exception ex)
                {
                    logger.Info("UIRefresh_Notebook抛出异常" + ex.ToString());
                }
            });
        }

        private bool _IsGlobalLighting;
        public bool IsGlobalLighting
        {
            get
            {
                return _IsGlobalLighting;
            }
            set
            {
                if (_IsGlobalLighting == value)
                    return;
                _IsGlobalLighting = value;
                NotifyOfPropertyChange(nameof(IsGlobalLighting));
            }
        }

        /// <summary>
        /// Switches to global lighting: both device selections are cleared and GlobalViewModel
        /// becomes the shown screen.
        /// </summary>
        public void ItemDoubleClick()
        {
            IsGlobalLighting = true;
            LedDevice = null;
            UsbDevice = null;
            Screen = GlobalViewModel;
        }

        /// <summary>
        /// 是否有机箱内硬件设备
        /// </summary>
        /// <returns></returns>
        public bool HasChassisDevice()
        {
            // True when the detector lists any device at all, including notebooks; an empty list
            // gives false.
            if (DeviceDetector.Devices.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selecting a USB device clears the LED selection and global lighting. A null selection
        /// does nothing, so when LEDSelectionChanged clears UsbDevice, that clearing is not turned
        /// into a further change here.
        /// </summary>
        public void USBSelectionChanged()
        {
            if (!IsInited)  return;
            if (UsbDevice != null)
            {
                LedDevice = null;
                IsGlobalLighting = false;
                DeviceDetector.SelectedDeviceChanged(UsbDevice);
            }
        }

        public void LEDSelectionChanged()
        {
            // Mirror of USBSelectionChanged: an LED selection clears the USB selection and global
            // lighting, and a null selection is ignored.
            if (!IsInited) return;
            if (LedDevice != null)
            {
                IsGlobalLighting = false;
                UsbDevice = null;
                DeviceDetector.SelectedDeviceChanged(LedDevice);
            }
        }

        /// <summary>
        /// 重新加载设备
        /// </summary>
        public void ReloadDevice()
        {
            // Guard that stops repeated clicks from publishing more than one
            // ReloadDeviceEventMessage.
            if (IsLoadReload)
                return;
            IsLoadReload = true;
            eventAggregator.Publish(new ReloadDeviceEventMessage());
        }

        /// <summary>
        /// Routes each device reported by the detector to Screen by its type. A null device, or an
        /// LCD whose inner LCDViewModel is null, returns early and leaves the current Screen shown.
        /// </summary>
        private void DeviceViewModel_SelectedAllDeviceChanged(BaseDevice device)
        {
            if (device == null)
            {
                return;
            }
            
            switch (device.DeviceType)
            {
                case DeviceType.LCD:
                    {
                        // All three LCD cases cast the device to LCDScreenViewModel, so any device
                        // with one of these types must be that class or the cast throws.
                        var lCDScreenViewModel = (LCDScreenViewModel)device;
                        if (lCDScreenViewModel.LCDViewModel == null)
                        {
                            return;
                        }

                        if (!LCDViewModels.Keys.Contains(device))
                        {
                            LCDViewModels.Add(device, new LCDViewModel());
                        }

                        // The IC version chooses the concrete inner view model, and Loaded runs on
                        // every selection. Versions 8800 and 8836 clear the library screen, while
                        // 8838 and 8833 create one the first time and keep it. Any other version
                        // shows the wrapper with whatever it already holds.
                        if (lCDScreenViewModel.LCD_IC_VERSION == LCD_IC_VERSION.LCD_IC_VERSION_8800)
                        {
                            var LCDScreenViewModel = (LCD1ViewModel)lCDScreenViewModel.LCDViewModel;
                            LCDScreenViewModel.Loaded();

                            LCDViewModels[device].LCDViewModelScreen = LCDScreenViewModel;
                            LCDViewModels[device].LCDLibViewModelScreen = null;
                        }
                        else if (lCDScreenViewModel.LCD_IC_VERSION == LCD_IC_VERSION.LCD_IC_VERSION_8836)
                        {
                            var LCDScreenViewModel = (LCD2ViewModel)lCDScreenViewModel.LCDViewModel;
                            LCDScreenViewModel.Loaded();

                            LCDViewModels[device].LCDViewModelScreen = LCDScreenViewModel;
                            LCDViewModels[device].LCDLibViewModelScreen = null;
                        }
                        else if (lCDScreenViewModel.LCD_IC_VERSION == LCD_IC_VERSION.LCD_IC_VERSION_8838)
                        {
                            var LCDScreenViewModel = (LCD3ViewModel)lCDScreenViewModel.LCDViewModel;
                            LCDScreenViewModel.Loaded();

                            LCDViewModels[device].LCDViewModelScreen = LCDScreenViewModel;

                            if (LCDViewModels[device].LCDLibViewModelScreen == null)
                            {
                                LCDViewModels[device].LCDLibViewModelScreen = new LCDLibViewModel(nordeTiaServerClient, windowManager, eventAggregator);
                            }
                        }
                        else if (lCDScreenViewModel.LCD_IC_VERSION == LCD_IC_VERSION.LCD_IC_VERSION_8833)
                        {
                            var LCDScreenViewModel = (LCD4ViewModel)lCDScreenViewModel.LCDViewModel;
                            LCDScreenViewModel.Loaded();

                            LCDViewModels[device].LCDViewModelScreen = LCDScreenViewModel;

                            if (LCDViewModels[device].LCDLibViewModelScreen == null)
                            {
                                LCDViewModels[device].LCDLibViewModelScreen = new LCDLibViewModel(nordeTiaServerClient, windowManager, eventAggregator);
                            }
                        }
                        Screen = LCDViewModels[device];
                        break;
                    }
                case DeviceType.LCD5:
                    {
                        var lCDScreenViewModel = (LCDScreenViewModel)device;
                        if (lCDScreenViewModel.LCDViewModel == null)
                        {
                            return;
                        }
                        if (!LCDViewModels.Keys.Contains(device))
                        {
                            LCDViewModels.Add(device, new LCDViewModel());
                        }

                        // Only versions X79 and X98 fill the wrapper here; for any other version a
                        // new wrapper is shown empty.
                        if (lCDScreenViewModel.LCD_IC_VERSION == LCD_IC_VERSION.LCD_IC_VERSION_X79 || lCDScreenViewModel.LCD_IC_VERSION == LCD_IC_VERSION.LCD_IC_VERSION_X98)
                        {
                            var LCDScreenViewModel = (LCD5ViewModel)lCDScreenViewModel.LCDViewModel;
                            LCDScreenViewModel.Loaded();

                            LCDViewModels[device].LCDViewModelScreen = LCDScreenViewModel;
                            if (LCDViewModels[device].LCDLibViewModelScreen == null)
                            {
                                LCDViewModels[device].LCDLibViewModelScreen = new LCDLibViewModel(nordeTiaServerClient, windowManager, eventAggregator);
                            }
                        }

                        Screen = LCDViewModels[device];
                        break;
                    }
                case DeviceType.LCDMboard1:
                    {
                        var lCDScreenViewModel = (LCDScreenViewModel)device;
                        if (lCDScreenViewModel.LCDViewModel == null)
                        {
                            return;
                        }

                        if (!LCDViewModels.Keys.Contains(device))
                        {
                            LCDViewModels.Add(device, new LCDViewModel());
                        }
                        // Unlike the other LCD branches, this one stores the inner view model
                        // without calling Loaded on it.
                        if (lCDScreenViewModel.LCD_IC_VERSION == LCD_IC_VERSION.LCD_IC_VERSION_Mbard1)
                        {
                            var LCDScreenViewModel = (LCDMboard1ViewModel)lCDScreenViewModel.LCDViewModel;
                            LCDViewModels[device].LCDViewModelScreen = LCDScreenViewModel;
                            if (LCDViewModels[device].LCDLibViewModelScreen == null)
                            {
                                LCDViewModels[device].LCDLibViewModelScreen = new LCDLibViewModel(nordeTiaServerClient, windowManager, eventAggregator);
                            }
                        }
                        Screen = LCDViewModels[device];
                        break;
                    }
                // These types all share DeviceContainer, which is reloaded with the selected
                // device each time.
                case DeviceType.GraphicsCard:
                case DeviceType.MotherBoard:
                case DeviceType.Keyboard:
                case DeviceType.DRAM:
                case DeviceType.Earphone:
                case DeviceType.ControlBox:
                case DeviceType.NotebookWaterCooling:
                case DeviceType.PowerSupply:
                case DeviceType.USBLED:
                    Screen = DeviceContainer;
                    DeviceContainer.Load(device, false);
                    break;
                case DeviceType.Notebook:
                    // A notebook device is itself used as the screen and also becomes the USB-list
                    // selection.
                    Screen = device;
                    UsbDevice = device;
                    break;
                default:
                    // Any type not listed above clears the content area.
                    Screen = null;
                    break;
            }
        }

        public void PerformanceMode()
        {
            // Both actions are forwarded to GlobalViewModel and do nothing when it is null.
            GlobalViewModel?.PerformanceMode();
        }

        public void OpenLight()
        {
            GlobalViewModel?.OpenLight();
        }

        /// <summary>
        /// Detaches the USB and notebook handlers before disposing the detector, then nulls the
        /// property so its setter sends a change notification.
        /// </summary>
        public void Dispose()
        {
            if (DeviceDetector != null)
            {
                DeviceDetector.OnUSBDevicedDetected -= OnUSBDevicedDetectedHandler;
                DeviceDetector.OnNotebookDetected -= UIRefresh_Notebook;
            }

            DeviceDetector?.Dispose();
            DeviceDetector = null;
        }

        public void SwitchToNotebook()
        {
            // Selects the first detected notebook in the USB list; unlike UIRefresh_Notebook, it
            // leaves LedDevice, IsGlobalLighting and the detector's selection unchanged. When no
            // notebook is listed, nothing changes.
            var notebook = DeviceDetector.Devices.Where(d => d.DeviceType == DeviceType.Notebook).ToList().FirstOrDefault();
            if (notebook != null)
            {
                UsbDevice = notebook;
            }
        }
    }
}
