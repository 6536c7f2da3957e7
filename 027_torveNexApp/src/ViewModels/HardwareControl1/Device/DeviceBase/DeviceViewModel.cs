/*
 * Builds the per-device detail area. Load takes a device view model, fills PageSreens with a map
 * from tab type to that device's child screens, and picks which tab opens; PageChange then turns
 * SelectedDeviceBtnType into SelectedScreen. The tab chosen for each device is kept in
 * DeviceBtnInfos, so returning to a device reopens the tab it was left on. On a device's first
 * load, its nickname, epithet and series are filled in from ConstConfig.ProductNickNameDtos: power
 * supplies try an identifier match first, and all types fall back to product-name matching. Child
 * LED and overclocking view models report busy state through LoadEffect into Loading. Language
 * changes are passed on to the current device, and the settings-button caption is refreshed at the
 * same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.App.ViewModels.HardwareControl1.Device.AccessEquipment;
using torveNex.App.ViewModels.HardwareControl1.Device.Controller;
using torveNex.App.ViewModels.HardwareControl1.Device.DRAM;
using torveNex.App.ViewModels.HardwareControl1.Device.GCard;
using torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting;
using torveNex.App.ViewModels.HardwareControl1.Device.Keyboard;
using torveNex.App.ViewModels.HardwareControl1.Device.MBoard;
using torveNex.App.ViewModels.HardwareControl1.Device.NoteBook;
using torveNex.App.ViewModels.HardwareControl1.Device.PowerSupply;
using torveNex.App.ViewModels.HardwareControl1.Device.USBLED;
using torveNex.App.ViewModelInterface;
using Stylet;
using torveNex.App.EventMessages;
using torveNex.App.BindingModels;
using ProductNickNameDto = torveNex.Web.nordeTiaServer.Dtos.ProductNickNameDto;
using torveNex.Web.nordeTiaServer;

namespace torveNex.App.ViewModels.HardwareControl1.Device.DeviceBase
{
    /// <summary>
    /// A Stylet Screen that also receives LanguageChangedEventMessage through the event aggregator
    /// it subscribes to in its constructor.
    /// </summary>
    public class DeviceViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        /// <summary>
        /// The child screen shown for the selected tab. In this class it is cleared by Load and
        /// assigned by PageChange, so it stays null until PageChange finds a page for the selected
        /// tab.
        /// </summary>
        private Screen _selectedScreen;
        private ILanguageManager _languageManager;
        /// <summary>
        /// A single lighting page shared by every device type that shows lighting through it. Each
        /// Load re-runs its Load and LoadEffect for the new device, so it holds the state of
        /// whichever device was loaded last.
        /// </summary>
        private DeviceLEDViewModel DeviceLEDViewModel1;
        private IiGameServerClient _nordeTiaServerClient;
        private BaseDevice _baseDevice;
        private DeviceBtnType _selectedDeviceBtnType;
        private bool _isOnlyShowLED;
        /// <summary>
        /// Remembers the last selected tab for each device object ever passed to Load.
        /// DeviceBtnType.None means no tab has been chosen yet. The shown code adds entries but
        /// never removes them.
        /// </summary>
        private Dictionary<BaseDevice, DeviceBtnType> DeviceBtnInfos = new Dictionary<BaseDevice, DeviceBtnType>();
        /// <summary>
        /// Holds the pages of the current device only. Load clears and refills this same instance
        /// rather than replacing it.
        /// </summary>
        private Dictionary<DeviceBtnType, Screen> _pageSreens = new Dictionary<DeviceBtnType, Screen>();
        /// <summary>
        /// The caption for the settings tab. Load changes it only for the earphone, keyboard,
        /// notebook water cooling and power supply cases, so other device types keep whatever
        /// caption was set before.
        /// </summary>
        private string _settingBtnName = Language.Earphone_BS0005;
        public Screen SelectedScreen
        {
            get { return _selectedScreen; }
            set
            {
                // The equality guard skips the change notification when the same screen is
                // assigned again. The other properties follow the same pattern.
                if (Equals(_selectedScreen, value))
                {
                    return;
                }
                _selectedScreen = value;
                NotifyOfPropertyChange(() => SelectedScreen);
            }
        }
        public string SettingBtnName
        {
            get { return _settingBtnName; }
            set
            {
                // Uses an ordinal comparison, so a caption that differs only in letter case still
                // counts as a change and raises a notification.
                if (string.Equals(_settingBtnName, value,StringComparison.Ordinal))
                {
                    return;
                }
                _settingBtnName = value;
                NotifyOfPropertyChange(() => SettingBtnName);
            }
        }
        private IiGameServerClient nordeTiaServerClient
        {
            get { return _nordeTiaServerClient; }
            set
            {
                if (Equals(_nordeTiaServerClient, value))
                {
                    return;
                }
                _nordeTiaServerClient = value;
                NotifyOfPropertyChange(() => nordeTiaServerClient);
            }
        }
        public BaseDevice BaseDevice
        {
            get { return _baseDevice; }
            set
            {
                if (Equals(_baseDevice, value))
                {
                    return;
                }
                _baseDevice = value;
                NotifyOfPropertyChange(() => BaseDevice);
            }
        }


        /// <summary>
        /// Subscribes to the aggregator and creates the shared lighting page from the global
        /// lighting view model. The page is built once here and reused for every later Load.
        /// </summary>
        public DeviceViewModel(IEventAggregator eventAggregator, IViewModelFactory viewModelFactory, IiGameServerClient nordeTiaServerClient, GlobalViewModel GlobalViewModel, GlobalLightingViewModel GlobalLightingViewModel
            ,ILanguageManager languageManager)
        {
            // Registers this instance so that Handle(LanguageChangedEventMessage) is called when
            // the language changes.
            eventAggregator.Subscribe(this);
            this.nordeTiaServerClient = nordeTiaServerClient;
            DeviceLEDViewModel1 = new DeviceLEDViewModel(eventAggregator, viewModelFactory, GlobalLightingViewModel);
            this._languageManager = languageManager;
        }
        public DeviceBtnType SelectedDeviceBtnType
        {
            get { return _selectedDeviceBtnType; }
            set
            {
                if (_selectedDeviceBtnType == value)
                    return;

                _selectedDeviceBtnType = value;
                NotifyOfPropertyChange(() => SelectedDeviceBtnType);
            }
        }
        public Dictionary<DeviceBtnType, Screen> PageSreens
        {
            get { return _pageSreens; }
            set
            {
                if (Equals(_pageSreens, value))
                {
                    return;
                }
                _pageSreens = value;
                NotifyOfPropertyChange(() => PageSreens);
            }
        }


        public bool IsOnlyShowLED
        {
            get { return _isOnlyShowLED; }
            set
            {
                if (_isOnlyShowLED == value)
                    return;

                _isOnlyShowLED = value;
                NotifyOfPropertyChange(() => IsOnlyShowLED);
            }
        }
        /// <summary>
        /// Switches the detail area to baseDevice. The steps run in a fixed order: store the tab of
        /// the outgoing device, register the incoming device, play the view animation, rebuild
        /// PageSreens per device type, then restore the tab. The method is async void, so callers
        /// cannot await it, and its later steps run after the awaited animation call has returned.
        /// </summary>
        public async void Load(BaseDevice baseDevice, bool IsOnlyShowLED = false)
        {
            this.IsOnlyShowLED = IsOnlyShowLED;
            // The old screen is cleared before the pages are rebuilt, so no screen from the
            // previous device stays visible while the new pages are built.
            SelectedScreen = null;
            // Clearing is needed because Dictionary.Add throws on a duplicate key. Each case below
            // adds each tab type at most once, and it relies on starting from an empty map.
            PageSreens.Clear();
            // Saves the outgoing device's current tab before BaseDevice is replaced. Without this,
            // the tab the user switched to would be lost when they come back to that device.
            if (BaseDevice != null && DeviceBtnInfos.Keys.Contains(BaseDevice))
            {
                DeviceBtnInfos[BaseDevice] = SelectedDeviceBtnType;
            }
            BaseDevice = baseDevice;
            // A device seen for the first time gets its nickname data applied once and starts with
            // None. That lets the per-type code below choose its default tab.
            if (!DeviceBtnInfos.Keys.Contains(BaseDevice))
            {
                SetProductNickName(baseDevice);
                DeviceBtnInfos.Add(BaseDevice, DeviceBtnType.None);
            }
            // The animation runs only once a view is attached. Task.Run moves the wait off the
            // caller's thread, while OnUIThreadSync makes the view call itself on the UI thread.
            if (View!=null)
            {
                await Task.Run(() =>
                {
                    var DeviceView = (Views.HardwareControl1.Device.DeviceBase.DeviceView)View;
                    Execute.OnUIThreadSync(() => {
                        DeviceView.ImagDoubleAnimation();


                    });

                });
            }
            // Graphics card, motherboard, DRAM, control box, keyboard and USB LED use direct
            // casts, which throw if the object has the wrong type. Earphone, notebook and power
            // supply use `as` with a null check instead. In every case, a default tab is written
            // only while the stored value is still None.
            switch (baseDevice.DeviceType)
            {
                case DeviceType.GraphicsCard:
                    var gpu = (NVCardViewModel)baseDevice;
                    if (gpu.LEDContainerViewModel != null && gpu.LEDContainerViewModel.LEDViewModel != null)
                    {
                        #region
                        // The RGB correction page is added whenever a graphics card has an LED
                        // view model, whether or not IsOnlyShowLED is set.
                        if(gpu.RGBCorrectionViewModel!=null)
                        {
                            PageSreens.Add(DeviceBtnType.RGBCorrection, gpu.RGBCorrectionViewModel);
                        }
                        // The Lighting page and its effect hookup happen only when IsOnlyShowLED
                        // is true. Otherwise the graphics card's tabs are limited to correction,
                        // overclocking and power monitoring.
                        if (IsOnlyShowLED)
                        {
                            gpu.LEDContainerViewModel.LEDViewModel.Loaded();
                            // Removing the handler before adding it keeps exactly one LoadEffect
                            // subscription per child, even though Load runs many times for the
                            // same device.
                            gpu.LEDContainerViewModel.LEDViewModel.LoadEffect -= LoadEffect;
                            gpu.LEDContainerViewModel.LEDViewModel.LoadEffect += LoadEffect;
                            DeviceLEDViewModel1.Load(baseDevice);
                            DeviceLEDViewModel1.LoadEffect(gpu.LEDContainerViewModel.LEDViewModel);
                            PageSreens.Add(DeviceBtnType.Lighting, DeviceLEDViewModel1);
                            // For a graphics card on its first visit, the default tab is Lighting
                            // when it was added, else Overclocking, else PowerSupplyMonitoring.
                            // Each later check fails once an earlier one has set a value.
                            if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                            {
                                DeviceBtnInfos[BaseDevice] = DeviceBtnType.Lighting;
                            }
                        }
                        #endregion
                        

                    }
                    // The overclocking page is added independently of the LED checks above, so a
                    // card without LED support can still open on Overclocking.
                    if (gpu.OverclockingViewModel != null)
                    {
                        PageSreens.Add(DeviceBtnType.Overclocking, gpu.OverclockingViewModel);
                        if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.Overclocking;
                        }
                        else if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.RGBCorrection;
                        }
                    }
                    // Power monitoring is the last choice for the graphics card's default tab.
                    if (gpu.PowerSupplyViewModel != null)
                    {
                        PageSreens.Add(DeviceBtnType.PowerSupplyMonitoring, gpu.PowerSupplyViewModel);
                        if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.PowerSupplyMonitoring;
                        }
                        else if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.RGBCorrection;
                        }
                    }
                   
                    break;
                case DeviceType.MotherBoard:
                    // A motherboard adds LED order and RGB correction pages only when it has an
                    // LED view model. Its Lighting tab also depends on IsOnlyShowLED.
                    var sysboard = (MBoardViewModel)baseDevice;
                    if (sysboard.LEDViewModel != null)
                    {
                        if (sysboard.LEDOrderViewModel != null)
                        {
                            PageSreens.Add(DeviceBtnType.LEDOrder, sysboard.LEDOrderViewModel);
                        }
                        if (sysboard.RGBCorrectionViewModel != null)
                        {
                            PageSreens.Add(DeviceBtnType.RGBCorrection, sysboard.RGBCorrectionViewModel);
                        }
                        // The motherboard's LED view model is loaded and passed into the shared
                        // lighting page before that page is added under Lighting.
                        if (IsOnlyShowLED)
                        {
                            sysboard.LEDViewModel.Loaded();
                            sysboard.LEDViewModel.LoadEffect -= LoadEffect;
                            sysboard.LEDViewModel.LoadEffect += LoadEffect;
                            DeviceLEDViewModel1.Load(baseDevice);
                            DeviceLEDViewModel1.LoadEffect(sysboard.LEDViewModel);
                            PageSreens.Add(DeviceBtnType.Lighting, DeviceLEDViewModel1);
                            if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                            {
                                DeviceBtnInfos[BaseDevice] = DeviceBtnType.Lighting;
                            }
                        }
                       
                    }
                    // If overclocking exists it becomes the default when nothing is set yet. Its
                    // LoadEffect event is also wired to Loading after the cast to
                    // IMBoardOverclockingViewModel.
                    if (sysboard.MBoardOverclockingViewModel != null)
                    {
                        #region 主板超频

                        PageSreens.Add(DeviceBtnType.Overclocking, sysboard.MBoardOverclockingViewModel);
                        if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.Overclocking;
                        }
                        #endregion
                        ((IMBoardOverclockingViewModel)sysboard.MBoardOverclockingViewModel).LoadEffect -= LoadEffect;
                        ((IMBoardOverclockingViewModel)sysboard.MBoardOverclockingViewModel).LoadEffect += LoadEffect;
                    }
                    else if (sysboard.LEDViewModel != null)
                    {
                        // Runs only for a motherboard with LEDs but no overclocking page, and
                        // defaults to LEDOrder when no tab is stored.
                        if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.LEDOrder;
                        }
                        else if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.RGBCorrection;
                        }
                    }


                    break;
                case DeviceType.DRAM:
                    // DRAM keeps one LED view model per module in
                    // LEDContainerViewModel.LEDViewModels. The lighting page is built only when
                    // IsOnlyShowLED is set and at least one module exists.
                    var dram = (DRAMViewModel)baseDevice;

                    if (dram.LEDContainerViewModel != null)
                    {
                        #region

                        if (dram.RGBCorrectionViewModel != null)
                        {
                            PageSreens.Add(DeviceBtnType.RGBCorrection, dram.RGBCorrectionViewModel);
                        }
                        if (IsOnlyShowLED)
                        {
                            if (dram.LEDContainerViewModel.LEDViewModels.Count > 0)
                            {
                                // The module labels are built on the shared DeviceLEDViewModel1.
                                // Later DRAM loads reuse them unless the number of labelled
                                // modules differs.
                                if (DeviceLEDViewModel1.Drams == null || DeviceLEDViewModel1.Drams.Count() != Math.Min(dram.LEDContainerViewModel.LEDViewModels.Count, 4))
                                {
                                    // Labels go only to the first four modules. For example, with
                                    // six modules, indexes 0 to 3 get A to D, so Drams has 4
                                    // entries; Math.Min(6, 4) also gives 4, so the labels are
                                    // reused on the next load.
                                    string[] strs = new string[] { "A", "B", "C", "D" };
                                    Dictionary<int, string> Drams = new Dictionary<int, string>();
                                    for (int i = 0; i < dram.LEDContainerViewModel.LEDViewModels.Count; i++)
                                    {
                                        if (i < strs.Length)
                                        {
                                            Drams.Add(i, strs[i]);
                                        }
                                    }
                                    DeviceLEDViewModel1.Drams = Drams;
                                }
                                // SelectedDramIndex indexes LEDViewModels. When it is negative
                                // or not below Count, the first module is used instead.
                                var dramIndex = DeviceLEDViewModel1.SelectedDramIndex >= 0 && DeviceLEDViewModel1.SelectedDramIndex < dram.LEDContainerViewModel.LEDViewModels.Count ? DeviceLEDViewModel1.SelectedDramIndex : 0;
                                // Only the selected module is loaded. For example, if
                                // SelectedDramIndex is 3 but this kit has 2 modules, the index
                                // falls back to 0 and the first module's effect is shown.
                                dram.LEDContainerViewModel.LEDViewModels[dramIndex].Loaded();
                                // Every module, not only the selected one, gets the single
                                // LoadEffect subscription, so busy state from any module reaches
                                // Loading.
                                foreach (var item in dram.LEDContainerViewModel.LEDViewModels)
                                {
                                    item.LoadEffect -= LoadEffect;
                                    item.LoadEffect += LoadEffect;
                                }
                                DeviceLEDViewModel1.Load(baseDevice);

                                DeviceLEDViewModel1.LoadEffect(dram.LEDContainerViewModel.LEDViewModels[dramIndex]);
                                // Module sync is switched on only when there are two or more
                                // modules. For a single module the flag is left as it was.
                                if (dram.LEDContainerViewModel.LEDViewModels.Count > 1)
                                {
                                    DeviceLEDViewModel1.IsDRAMSync = true;//默认同步所有DRAM
                                }

                                PageSreens.Add(DeviceBtnType.Lighting, DeviceLEDViewModel1);
                                if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                                {
                                    DeviceBtnInfos[BaseDevice] = DeviceBtnType.Lighting;
                                }
                            }
                        }
                        #endregion
                    }
                    // When a DRAM device has an LED container but no default was chosen above, for
                    // example because IsOnlyShowLED was false, it opens on RGBCorrection.
                    if (dram.LEDContainerViewModel != null)
                    {
                        if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.RGBCorrection;
                        }
                    }
                    break;
                case DeviceType.ControlBox:
                    // A control box adds an LED order page but no RGB correction page. Lighting is
                    // added only with IsOnlyShowLED, and without it the default tab is LEDOrder.
                    var controlBox = (ControlBoxViewModel)baseDevice;
                    if (controlBox.LEDViewModel != null)
                    {
                        if (controlBox.LEDOrderViewModel != null)
                        {
                            PageSreens.Add(DeviceBtnType.LEDOrder, controlBox.LEDOrderViewModel);
                        }
                        if (IsOnlyShowLED)
                        {
                            controlBox.LEDViewModel.Loaded();
                            controlBox.LEDViewModel.LoadEffect -= LoadEffect;
                            controlBox.LEDViewModel.LoadEffect += LoadEffect;
                            DeviceLEDViewModel1.Load(baseDevice);
                            DeviceLEDViewModel1.LoadEffect(controlBox.LEDViewModel);
                            PageSreens.Add(DeviceBtnType.Lighting, DeviceLEDViewModel1);
                            if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                            {
                                DeviceBtnInfos[BaseDevice] = DeviceBtnType.Lighting;
                            }
                        }
                        if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.LEDOrder;
                        }
                    }

                    break;
                case DeviceType.Earphone:
                        SettingBtnName = Language.Earphone_BS0005;
                      // EarphoneViewModel is tried first. For it, the LED page is added whatever
                      // IsOnlyShowLED is, and the default order is Lighting, then Setting, then
                      // Equalizer.
                      var   HeadphonesTypes = baseDevice as EarphoneViewModel;
                    if (HeadphonesTypes!=null)
                    {
                        if (HeadphonesTypes.EarphoneLEDViewModel != null)
                        {
                            PageSreens.Add(DeviceBtnType.Lighting, HeadphonesTypes.EarphoneLEDViewModel);
                            HeadphonesTypes.EarphoneLEDViewModel.LoadEffect -= LoadEffect;
                            HeadphonesTypes.EarphoneLEDViewModel.LoadEffect += LoadEffect;
                            if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                            {
                                DeviceBtnInfos[BaseDevice] = DeviceBtnType.Lighting;
                            }
                        }
                        if (HeadphonesTypes.DeviceSettingsViewModel != null)
                        {
                            PageSreens.Add(DeviceBtnType.Setting, HeadphonesTypes.DeviceSettingsViewModel);
                            if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                            {
                                DeviceBtnInfos[BaseDevice] = DeviceBtnType.Setting;
                            }
                        }
                        if (HeadphonesTypes.EqualizerViewModel != null)
                        {
                            PageSreens.Add(DeviceBtnType.Equalizer, HeadphonesTypes.EqualizerViewModel);
                            if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                            {
                                DeviceBtnInfos[BaseDevice] = DeviceBtnType.Equalizer;
                            }
                        }

                    }
                    else
                        {
                            // Other earphone-type objects are tried as Sentry_26ViewModel. For one
                            // of these, three pages are added without null checks, since a
                            // Dictionary accepts null values, and Setting becomes the default.
                            var Sentry_26 = baseDevice as Sentry_26ViewModel;
                            if (Sentry_26 != null)
                            {
                                PageSreens.Add(DeviceBtnType.Setting, Sentry_26.SettingsViewModel);
                                PageSreens.Add(DeviceBtnType.CustomEqualizer, Sentry_26.CustomEqualizerViewModel);
                                PageSreens.Add(DeviceBtnType.VirtualSurround, Sentry_26.VirtualSurroundViewModel);
                                if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                                {
                                    DeviceBtnInfos[BaseDevice] = DeviceBtnType.Setting;
                                }
                            }
                        }

                    break;
                case DeviceType.Keyboard:
                    // The keyboard uses its own settings caption. Handle sets the same caption
                    // again after a language change.
                    SettingBtnName = Language.Keyboard_BS0009;
                    var keyboard = (KeyboardViewModel)baseDevice;
                    // The keyboard's Lighting tab needs both an LED view model and IsOnlyShowLED.
                    // Otherwise the keyboard's only possible default tab is Setting.
                    if (keyboard.LEDViewModel != null && IsOnlyShowLED)
                    {
                        keyboard.LEDViewModel.Loaded();
                        keyboard.LEDViewModel.LoadEffect -= LoadEffect;
                        keyboard.LEDViewModel.LoadEffect += LoadEffect;
                        DeviceLEDViewModel1.Load(baseDevice);
                        DeviceLEDViewModel1.LoadEffect(keyboard.LEDViewModel);

                        PageSreens.Add(DeviceBtnType.Lighting, DeviceLEDViewModel1);
                        if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.Lighting;
                        }
                    }
                    // KeyboardControlsViewModel is added under the Setting key, so it appears as
                    // the keyboard's settings tab.
                    if (keyboard.KeyboardControlsViewModel != null)
                    {
                        PageSreens.Add(DeviceBtnType.Setting, keyboard.KeyboardControlsViewModel);
                        if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.Setting;
                        }
                    }



                     break;

                case DeviceType.NotebookWaterCooling:
                    SettingBtnName = Language.Earphone_BS0005;
                    // The notebook water-cooling view model is itself the Setting page, so its one
                    // tab shows the device object directly.
                    var NotebookLED = baseDevice as NotebookWaterCoolingViewModel;
                    if (NotebookLED != null)
                    {
                        PageSreens.Add(DeviceBtnType.Setting, NotebookLED);
                        if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.Setting;
                        }
                    }
                    break;
                case DeviceType.PowerSupply:
                    SettingBtnName = Language.Earphone_BS0005;
                    // Like the notebook case, the power supply settings view model is both the
                    // device and its only page.
                    var PowerSupplyVMLED = baseDevice as PowerSupplySettingsViewModel;
                    if (PowerSupplyVMLED != null)
                    {
                        PageSreens.Add(DeviceBtnType.Setting, PowerSupplyVMLED);
                        if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.Setting;
                        }
                    }
                    break;
                case DeviceType.USBLED:
                    // USB LED follows the motherboard's LED layout. It has LED order and RGB
                    // correction pages, plus Lighting when IsOnlyShowLED is set.
                    var USBLED = (USBLEDViewModel)baseDevice;
                    if (USBLED.LEDViewModel != null)
                    {
                        if (USBLED.LEDOrderViewModel != null)
                        {
                            PageSreens.Add(DeviceBtnType.LEDOrder, USBLED.LEDOrderViewModel);
                        }
                        if (USBLED.RGBCorrectionViewModel != null)
                        {
                            PageSreens.Add(DeviceBtnType.RGBCorrection, USBLED.RGBCorrectionViewModel);
                        }
                        if (IsOnlyShowLED)
                        {
                            USBLED.LEDViewModel.Loaded();
                            USBLED.LEDViewModel.LoadEffect -= LoadEffect;
                            USBLED.LEDViewModel.LoadEffect += LoadEffect;
                            DeviceLEDViewModel1.Load(baseDevice);
                            DeviceLEDViewModel1.LoadEffect(USBLED.LEDViewModel);
                            PageSreens.Add(DeviceBtnType.Lighting, DeviceLEDViewModel1);
                            if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                            {
                                DeviceBtnInfos[BaseDevice] = DeviceBtnType.Lighting;
                            }
                        }
                    }
                    // When a USB LED device has LEDs but no tab was set above, it defaults to
                    // LEDOrder.
                    if (USBLED.LEDViewModel != null)
                    {
                        if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.LEDOrder;
                        }
                        else if (DeviceBtnInfos[BaseDevice] == DeviceBtnType.None)
                        {
                            DeviceBtnInfos[BaseDevice] = DeviceBtnType.RGBCorrection;
                        }
                    }

                    break;
                default:
                    break;
            }
            // Pages were changed inside the existing dictionary, so the setter never ran. This
            // explicit notification is what makes bindings re-read PageSreens.
            NotifyOfPropertyChange(() => PageSreens);
            // The setter skips equal values. Setting None first makes sure the restored value
            // below always raises a change, even when it equals the previous device's tab. If the
            // stored value is None, the selection simply ends at None.
            SelectedDeviceBtnType = DeviceBtnType.None;
            SelectedDeviceBtnType = DeviceBtnInfos[BaseDevice];
        }

   
        /// <summary>
        /// Fills in nickname data for a newly seen device. It does nothing when
        /// ConstConfig.ProductNickNameDtos is null or the device type is not listed. Load calls it
        /// after assigning BaseDevice, so here BaseDevice and baseDevice are the same object.
        /// </summary>
        private void SetProductNickName(BaseDevice baseDevice)
        {
            var ProductNickNameDtos = ConstConfig.ProductNickNameDtos;
            if (ConstConfig.ProductNickNameDtos != null)
            {
                var Type = "";
                // Each listed device type maps to a fixed product-type label that is compared with
                // ProductType on the DTOs. Control boxes and unlisted types get no nickname.
                switch (baseDevice.DeviceType)
                {

                    case DeviceType.GraphicsCard:
                        Type = "显卡";
                        SetProductNickNameViaProductName(baseDevice, Type);
                        break;
                    case DeviceType.MotherBoard:
                        Type = "主板";
                        SetProductNickNameViaProductName(baseDevice, Type);
                        break;
                    case DeviceType.DRAM:
                        Type = "内存";
                        SetProductNickNameViaProductName(baseDevice, Type);
                        break;
                    case DeviceType.Keyboard:
                        Type = "键盘";
                        SetProductNickNameViaProductName(baseDevice, Type);
                        break;
                    case DeviceType.Earphone:
                        Type = "耳机";
                        SetProductNickNameViaProductName(baseDevice, Type);
                        break;
                    case DeviceType.NotebookWaterCooling:
                        Type = "笔记本水冷";
                        SetProductNickNameViaProductName(baseDevice, Type);
                        break;
                    case DeviceType.USBLED:
                        Type = "USBLED";
                        SetProductNickNameViaProductName(baseDevice, Type);
                        break;
                    case DeviceType.PowerSupply:
                        Type = "电源";
                        // Power supplies try the identifier match first and use name matching only
                        // when it returns false.
                        if (!SetProductNickNameViaProductIdentifyId(baseDevice, Type))
                        {
                            SetProductNickNameViaProductName(baseDevice, Type);
                        }
                        break;
                    default:

                        break;
                }
            }

        }


        /// <summary>
        /// Matches DTOs of the given product type against the device's SourceName, then separately
        /// sets Epithet and Series from the first DTO whose ProductName contains DeviceTypeName.
        /// That second step also runs when the type or source name is blank.
        /// </summary>
        private void SetProductNickNameViaProductName(BaseDevice baseDevice,string Type)
        {
            // Name matching is skipped when Type is blank or SourceName is empty. The epithet and
            // series lookup below still runs.
            if (!string.IsNullOrWhiteSpace(Type) && !string.IsNullOrEmpty(baseDevice.SourceName))
            {
                var ProductNickNameDto1s = ConstConfig.ProductNickNameDtos.Where(p => p.ProductType == Type).ToList();
                foreach (var item in ProductNickNameDto1s)
                {
                    if (!string.IsNullOrWhiteSpace(item.ProductName))
                    {
                        // A '/' in ProductName lists alternative names, and any one of them that
                        // matches is enough. For example, "Q1/Q2" matches the source name "Item q2
                        // Plus" because "ITEM Q2 PLUS" contains "Q2".
                        if (item.ProductName.Trim().Contains("/"))
                        {
                            var Strs =   item.ProductName.Split('/');
                            foreach(var Str in Strs)
                            {
                                if (!string.IsNullOrWhiteSpace(Str) && baseDevice.SourceName.ToUpper().Trim().Contains(Str.ToUpper().Trim()))
                                {
                                    // Matching does not stop at the first hit. Every later
                                    // matching DTO reassigns ProductNickNameDto and calls
                                    // SetNickName again, so the last match in list order wins.
                                    baseDevice.ProductNickNameDto = item;
                                    baseDevice.SetNickName(new LanguageChangedEventMessage() { CurrentLanguage = _languageManager.CurrentLanguage });
                                }
                            }
                        }
                        else
                        {
                            // Without a '/', the whole ProductName is matched case-insensitively
                            // as a substring of SourceName. Neither side is trimmed.
                            if (baseDevice.SourceName.ToUpper().Contains(item.ProductName.ToUpper()))
                            {
                                baseDevice.ProductNickNameDto = item;
                                baseDevice.SetNickName(new LanguageChangedEventMessage() { CurrentLanguage = _languageManager.CurrentLanguage });
                            }
                        }

                    }
                }
            }
            // Convert.ToBoolean turns the null from ProductName?.Contains into false, so DTOs with
            // a null name are skipped. The match is case-sensitive and takes the first hit in list
            // order.
            var typeNameMatch = ConstConfig.ProductNickNameDtos.Where(p => Convert.ToBoolean(p.ProductName?.Contains(baseDevice.DeviceTypeName))).ToList().FirstOrDefault();
            if(typeNameMatch!=null)
            {
                // Blank values are ignored, so Epithet and Series are changed only when the DTO
                // supplies text for them.
                if (!string.IsNullOrWhiteSpace(typeNameMatch.ProductNickName))
                {
                    baseDevice.Epithet = typeNameMatch.ProductNickName;
                }
                if (!string.IsNullOrWhiteSpace(typeNameMatch.ProductSubjection))
                {
                    baseDevice.Series = typeNameMatch.ProductSubjection;
                }
            }
        }
        /// <summary>
        /// Finds a DTO by product type and ProductIdentifyId, updates the device's names, and
        /// applies the nickname. It returns true only when a DTO was applied, which tells the
        /// caller whether to fall back to name matching.
        /// </summary>
        private bool SetProductNickNameViaProductIdentifyId(BaseDevice baseDevice, string Type)
        {
            // A missing type or a blank identifier returns false at once, before the list is
            // searched.
            if (string.IsNullOrWhiteSpace(Type)|| string.IsNullOrEmpty(baseDevice.ProductIdentifyId)|| string.IsNullOrWhiteSpace(baseDevice.ProductIdentifyId))
            {
                return false;
            }
            // When several entries share the type and identifier, they are sorted newest-first by
            // CreatedTime, so First below takes the most recent one.
            var ProductNickNameDtos = ConstConfig.ProductNickNameDtos.Where(p=>p.ProductType==Type&&p.ProductIdentifyId==baseDevice.ProductIdentifyId)
                .OrderByDescending(p=>p.CreatedTime).ToList();
            if(ProductNickNameDtos.Count==0)
            {
                return false;
            }
            var ProductNickNameDto = ProductNickNameDtos.First();
            var ProductName = ProductNickNameDto.ProductName;
            // The name to apply comes from the DTO's ProductName, then DisplayName, then
            // SourceName, in that order of fallback.
            if(string.IsNullOrWhiteSpace(ProductName))
            {
                ProductName =baseDevice.DisplayName;
                if (string.IsNullOrWhiteSpace(ProductName))
                {
                    ProductName = BaseDevice.SourceName;
                }
            }
            // The writes go through the BaseDevice property, which Load has already pointed at
            // this same device. Once this block has run, SourceName and, when the name is
            // non-empty, DisplayName both equal ProductName.
            if(ProductName!= BaseDevice.SourceName)
            {
                BaseDevice.SourceName = ProductName;
            }
            
            if (!string.IsNullOrEmpty(ProductName))
            {
                if (ProductName != BaseDevice.SourceName)
                {
                    BaseDevice.SourceName = ProductName;
                }
                if (ProductName != BaseDevice.DisplayName)
                {
                    BaseDevice.DisplayName = ProductName;
                }
            }
            // The nickname is applied in the current language by passing a message built from
            // _languageManager.CurrentLanguage.
            baseDevice.ProductNickNameDto = ProductNickNameDto;
            baseDevice.SetNickName(new LanguageChangedEventMessage() { CurrentLanguage = _languageManager.CurrentLanguage });
            return true;
        }
        private bool _loading;

        /// <summary>
        /// Busy flag fed by the LoadEffect events of the child LED and overclocking view models.
        /// </summary>
        public bool Loading
        {
            get { return _loading; }
            set
            {
                if (_loading == value)
                    return;

                _loading = value;
                NotifyOfPropertyChange(() => Loading);
            }
        }
        /// <summary>
        /// The handler subscribed to child LoadEffect events. It copies the child's busy result
        /// into Loading.
        /// </summary>
        public void LoadEffect(bool Result)
        {
            Loading = Result;
        }
        /// <summary>
        /// Shows the page for the selected tab. When the tab has no page, including None,
        /// SelectedScreen keeps its current value, which right after Load is null.
        /// </summary>
        public void PageChange()
        {
            if (PageSreens.Keys.Contains(SelectedDeviceBtnType))
            {
                SelectedScreen = PageSreens[SelectedDeviceBtnType];
            }
        }

        /// <summary>
        /// Does nothing before the first Load. After that, it passes the message to the current
        /// device and re-reads the settings caption so that it appears in the new language.
        /// </summary>
        public void Handle(LanguageChangedEventMessage message)
        {
            if (BaseDevice != null)
            {
                BaseDevice.Handle(message);
                // Only the keyboard uses its own caption resource. Every other device type gets
                // the Earphone_BS0005 caption, even types for which Load left the caption
                // unchanged.
                if (BaseDevice.DeviceType == DeviceType.Keyboard)
                {
                    SettingBtnName = Language.Keyboard_BS0009;
                }
                else
                {
                    SettingBtnName = Language.Earphone_BS0005;
                }
            }
        }
    }
}
