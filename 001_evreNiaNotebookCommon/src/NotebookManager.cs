/*
 * Holds the application's single notebook session. It obtains the INotebookAPI from
 * NotebookAPIFactory, loads it, reads its capabilities and current state, and builds one view
 * model per feature from them. View models that depend on a reported capability (extended LED,
 * NVIDIA power, water cooling) are created only when it is present, so their properties otherwise
 * stay null. Initialize must run before RefreshLanguage or UpdateCommonHotkeyStatus reach
 * anything, and InitCustomHotkey supplies the handler table that ExecuteOemHotkeyAsync reads.
 */
using evreNia.Notebook.Common.ViewModel;
using evreNia.Notebook.Contracts;
using System;

namespace evreNia.Notebook.Common
{
    public class NotebookManager
    {
        private static readonly object _lock = new object();
        private static NotebookManager _instance;
        /// <summary>
        /// Keyed by OSD type; each key may hold several handlers, run in list order. Null until
        /// InitCustomHotkey.
        /// </summary>
        private System.Collections.Generic.Dictionary<EnumOSDType, System.Collections.Generic.List<Func<HotkeyContext, System.Threading.Tasks.Task>>> _oemHotkeyActions;

        public INotebookAPI NotebookAPI { get; private set; }
        /// <summary>
        /// Starts as an empty capabilities object so readers see a non-null value before
        /// Initialize, and it stays that way if loading fails.
        /// </summary>
        public NotebookCapabilities Capabilities { get; private set; } = new NotebookCapabilities();
        /// <summary>
        /// Set from the factory's out value, which is Unknown unless that call created the API.
        /// </summary>
        public EnumNotebookSDK SDKType { get; private set; }

        // Navigation ViewModels
        public GPUViewModel GPUViewModel { get; private set; }
        public SysModeViewModel SysModeViewModel { get; private set; }

        // Page 1
        public BatteryChargeViewModel BatteryChargeViewModel { get; private set; }
        public SimpleColorLEDViewModel KeyboardLEDViewModel { get; private set; }
        public SimpleColorLEDViewModel LogoLEDViewModel { get; private set; }

        // Page 2
        public FanViewModel FanViewModel { get; private set; }

        // Page 3
        // Toggle switch
        public WinLockViewModel WinLockViewModel { get; private set; }
        public WinFnSwapViewModel WinFnSwapViewModel { get; private set; }
        public FnLockViewModel FnLockViewModel { get; private set; }
        public CameraViewModel CameraViewModel { get; private set; }
        public AirPlaneViewModel AirPlaneViewModel { get; private set; }
        // Status OSD
        public HardwareMonitorViewModel HardwareMonitorViewModel { get; private set; }
        public evreNia.Notebook.Common.ViewModel.ScreenBrightnessViewModel ScreenBrightnessViewModel { get; private set; }
        public evreNia.Notebook.Common.ViewModel.ScreenRefreshRateViewModel ScreenRefreshRateViewModel { get; private set; }
        public evreNia.Notebook.Common.ViewModel.CommonHotkeyViewModel NumLockViewModel { get; private set; }
        public evreNia.Notebook.Common.ViewModel.CommonHotkeyViewModel ScrollLockViewModel { get; private set; }
        public evreNia.Notebook.Common.ViewModel.CommonHotkeyViewModel CapsLockViewModel { get; private set; }
        public evreNia.Notebook.Common.ViewModel.CommonHotkeyViewModel TouchpadViewModel { get; private set; }
        public HotkeyOSDViewModel HotkeyOSDViewModel { get; private set; }
        public WaterCooling_26ViewModel WaterCoolingViewModel { get; private set; }
        public NVPowerViewModel NVPowerViewmodel { get; private set; }

        // LED Ext Page ViewModel (重载5/8/26LED)
        public NotebookViewModelBase LEDExtViewModel { get; private set; }
        /// <summary>
        /// True only when InitializeLEDExtViewModel recognised the LED capability type.
        /// </summary>
        public bool IsLEDExtSupported => LEDExtViewModel != null;

        /// <summary>
        /// Created with the manager; InitCustomHotkey hands it to the API to register its actions.
        /// </summary>
        public IHotkeyBuilder HotkeyBuilder { get; private set; } = new HotkeyBuilder();

        /// <summary>
        /// Private, so Instance is the only way to obtain a manager.
        /// </summary>
        private NotebookManager() { }

        public static NotebookManager Instance
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the instance
                // exists, and the locked test stops two threads from both creating it.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new NotebookManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Runs start-up in a fixed order: get the API, load it, read capabilities, read state,
        /// build view models, then apply state. An error after a successful load reaches the
        /// caller, with any view models already created still assigned.
        /// </summary>
        public void Initialize()
        {
            try
            {
                System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();

                // 创建API实例
                NotebookAPI = NotebookAPIFactory.GetNotebookAPI(out EnumNotebookSDK sdkType);
                // Recorded even when the API comes back already loaded or later fails to load.
                SDKType = sdkType;
                sw.Restart();

                // An already loaded API returns here, so a repeated Initialize neither rebuilds
                // view models nor reapplies state.
                if (NotebookAPI == null || NotebookAPI.Loaded)
                {
                    return;
                }

                // 加载API
                try
                {
                    // A failed Load leaves the manager without an API, so nothing is read from or
                    // applied to the module and callers take their no-notebook path.
                    NotebookAPI.Load();
                    sw.Restart();
                }
                catch (Exception)
                {
                    NotebookAPI = null;
                    return;
                }

                // 获取硬件能力
                Capabilities = NotebookAPI.GetNotebookCapabilities();
                sw.Restart();

                // 获取硬件状态
                var state = NotebookAPI.GetNotebookState();
                sw.Restart();

                // 初始化所有ViewModel（按能力决定）
                InitializeViewModels(state);
                sw.Restart();

                // The state read earlier is passed back to the API only after all view models
                // exist.
                NotebookAPI.Apply(state);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Any exception from the API's registration is rethrown after the table has already been
        /// stored.
        /// </summary>
        public void InitCustomHotkey(System.Collections.Generic.Dictionary<EnumOSDType, System.Collections.Generic.List<Func<HotkeyContext, System.Threading.Tasks.Task>>> dic)
        {
            try
            {
                // Stored even when the API does not implement ICustomHotkey, so
                // ExecuteOemHotkeyAsync can still run the handlers.
                _oemHotkeyActions = dic;
                if (NotebookAPI is ICustomHotkey customHotkey)
                {
                    customHotkey.AddCustomHotkey(HotkeyBuilder, dic);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public async System.Threading.Tasks.Task ExecuteOemHotkeyAsync(EnumOSDType type)
        {
            // A missing table, no entry for this type, or a null list all end quietly.
            if (_oemHotkeyActions == null || !_oemHotkeyActions.TryGetValue(type, out var handlers))
                return;

            if (handlers == null)
                return;

            // 依次执行该按键绑定的所有处理方法
            foreach (var handler in handlers)
            {
                // Null entries are skipped; the rest are awaited one at a time with a null
                // HotkeyContext, and an exception from one stops those after it and reaches the
                // caller.
                if (handler != null)
                {
                    await handler(null);
                }
            }
        }

        /// <summary>
        /// 初始化所有ViewModel - 按硬件能力决定是否创建
        /// </summary>
        private void InitializeViewModels(NotebookState state)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();

            // GPU Mode
            GPUViewModel = new GPUViewModel(NotebookAPI);
            // Each view model is built with the API and then initialised with the capabilities and
            // state snapshot read in Initialize.
            GPUViewModel.Initialize(Capabilities, state);

            // SYS Mode
            SysModeViewModel = new SysModeViewModel(NotebookAPI);
            SysModeViewModel.Initialize(Capabilities, state);

            // Battery Charge
            BatteryChargeViewModel = new BatteryChargeViewModel(NotebookAPI);
            BatteryChargeViewModel.Initialize(Capabilities, state);

            // LED - 根据 LEDExCapabilities 是否为空决定创建扩展版还是简单版
            if (Capabilities.LEDExCapabilities != null)
            {
                // 机型支持扩展LED（如 5/8/26 重载款），创建 LEDExtViewModel
                InitializeLEDExtViewModel(state);
            }
            else
            {
                // 普通机型，创建简单LED控制
                KeyboardLEDViewModel = new SimpleColorLEDViewModel(NotebookAPI, EnumLEDModule.Keyboard);
                // Keyboard and logo LED view models exist only on this branch; on the extended
                // branch both stay null.
                KeyboardLEDViewModel.Initialize(Capabilities, state);

                LogoLEDViewModel = new SimpleColorLEDViewModel(NotebookAPI, EnumLEDModule.Logo);
                LogoLEDViewModel.Initialize(Capabilities, state);
            }

            // Fan
            FanViewModel = new FanViewModel(NotebookAPI);
            FanViewModel.Initialize(Capabilities, state);

            // Toggle items
            WinLockViewModel = new WinLockViewModel(NotebookAPI);
            WinLockViewModel.Initialize(Capabilities, state);

            WinFnSwapViewModel = new WinFnSwapViewModel(NotebookAPI);
            WinFnSwapViewModel.Initialize(Capabilities, state);

            FnLockViewModel = new FnLockViewModel(NotebookAPI);
            FnLockViewModel.Initialize(Capabilities, state);

            CameraViewModel = new CameraViewModel(NotebookAPI);
            CameraViewModel.Initialize(Capabilities, state);

            AirPlaneViewModel = new AirPlaneViewModel(NotebookAPI);
            AirPlaneViewModel.Initialize(Capabilities, state);

            // Screen brightness & refresh rate
            ScreenBrightnessViewModel = new evreNia.Notebook.Common.ViewModel.ScreenBrightnessViewModel();
            ScreenBrightnessViewModel.Initialize(Capabilities, state);

            ScreenRefreshRateViewModel = new evreNia.Notebook.Common.ViewModel.ScreenRefreshRateViewModel(NotebookAPI);
            ScreenRefreshRateViewModel.Initialize(Capabilities, state);

            // NVIDIA Power Mode
            if (Capabilities?.SupportedNVPower != EnumNVPower.UnSupported)
            {
                // Created for every value other than UnSupported; otherwise the property stays
                // null.
                NVPowerViewmodel = new NVPowerViewModel(NotebookAPI);
                NVPowerViewmodel.Initialize(Capabilities, state);
            }

            // Common Hotkeys (NumLock, ScrollLock, etc.)
            NumLockViewModel = new evreNia.Notebook.Common.ViewModel.CommonHotkeyViewModel(EnumCommonHotkeyCapablity.NumLock);
            // The four common hotkey view models take only capabilities, not the state, and each
            // is keyed by a single flag from EnumCommonHotkeyCapablity.
            NumLockViewModel.Initialize(Capabilities);

            ScrollLockViewModel = new evreNia.Notebook.Common.ViewModel.CommonHotkeyViewModel(EnumCommonHotkeyCapablity.ScrollLock);
            ScrollLockViewModel.Initialize(Capabilities);

            CapsLockViewModel = new evreNia.Notebook.Common.ViewModel.CommonHotkeyViewModel(EnumCommonHotkeyCapablity.CapsLock);
            CapsLockViewModel.Initialize(Capabilities);

            TouchpadViewModel = new evreNia.Notebook.Common.ViewModel.CommonHotkeyViewModel(EnumCommonHotkeyCapablity.Touchpad);
            TouchpadViewModel.Initialize(Capabilities);

            // HotkeyOSD
            HotkeyOSDViewModel = new HotkeyOSDViewModel(NotebookAPI);
            // HotkeyOSD is initialised with neither capabilities nor state.
            HotkeyOSDViewModel.Initialize();
            
            // Water Cooling
            if (Capabilities.IsSupportWaterCooling_26)
            {
                // Created only when IsSupportWaterCooling_26 is true, and initialised from
                // capabilities alone.
                WaterCoolingViewModel = new WaterCooling_26ViewModel(NotebookAPI);
                WaterCoolingViewModel.Initialize(Capabilities);
            }
        }

        /// <summary>
        /// 初始化扩展LED ViewModel（5/8/26重载款）
        /// </summary>
        private void InitializeLEDExtViewModel(NotebookState state)
        {
            // Reset first, so an LED capability type matched by none of the branches below leaves
            // LEDExtViewModel null and IsLEDExtSupported false; the simple keyboard and logo view
            // models are not created in that case either.
            LEDExtViewModel = null;

            // Branches are tried in this order and the first matching capability type wins.
            if (Capabilities.LEDExCapabilities is Quanta_26LEDCapabilities quanta26Cap)
            {
                var viewModel = new Quanta_26LEDViewModel(NotebookAPI);
                viewModel.Initialize(Capabilities, state);
                LEDExtViewModel = viewModel;
            }
            else if (Capabilities.LEDExCapabilities is MultiZone_LightBarLEDCapabilities lightBarCap)
            {
                var viewModel = new MultiZone_LightBarLEDViewModel(NotebookAPI);
                viewModel.Initialize(Capabilities, state);
                LEDExtViewModel = viewModel;
            }
            else if (Capabilities.LEDExCapabilities is PerkeyLEDCapabilities perkeyCap)
            {
                var viewModel = new PerkeyLEDViewModel(NotebookAPI);
                viewModel.Initialize(Capabilities, state);
                LEDExtViewModel = viewModel;
            }
        }

        /// <summary>
        /// Asks each existing view model to reload its text; the null-conditional calls skip view
        /// models that were never created, including all of them before Initialize. LEDExtViewModel
        /// is cast to each concrete LED type in turn, so only the matching one refreshes.
        /// </summary>
        public void RefreshLanguage()
        {
            // Refresh each ViewModel if they exist
            GPUViewModel?.RefreshLanguage();
            SysModeViewModel?.RefreshLanguage();
            FanViewModel?.RefreshLanguage();
            WinLockViewModel?.RefreshLanguage();
            WinFnSwapViewModel?.RefreshLanguage();
            FnLockViewModel?.RefreshLanguage();
            CameraViewModel?.RefreshLanguage();
            AirPlaneViewModel?.RefreshLanguage();
            ScreenBrightnessViewModel?.RefreshLanguage();
            KeyboardLEDViewModel?.RefreshLanguage();
            LogoLEDViewModel?.RefreshLanguage();

            (LEDExtViewModel as Quanta_26LEDViewModel)?.RefreshLanguage();
            (LEDExtViewModel as MultiZone_LightBarLEDViewModel)?.RefreshLanguage();
            (LEDExtViewModel as PerkeyLEDViewModel)?.RefreshLanguage();
            BatteryChargeViewModel?.RefreshLanguage();
            ScreenRefreshRateViewModel?.RefreshLanguage();

            NumLockViewModel?.RefreshLanguage();
            ScrollLockViewModel?.RefreshLanguage();
            CapsLockViewModel?.RefreshLanguage();
            TouchpadViewModel?.RefreshLanguage();
            HotkeyOSDViewModel?.RefreshLanguage();
        }

        /// <summary>
        /// Forwards newValue, null by default, to the view model for one hotkey; a combined value
        /// such as NumLock | CapsLock matches no case and updates nothing, and a hotkey whose view
        /// model does not exist yet is skipped.
        /// </summary>
        public void UpdateCommonHotkeyStatus(EnumCommonHotkeyCapablity capability, bool? newValue = null)
        {
            switch (capability)
            {
                case EnumCommonHotkeyCapablity.NumLock:
                    NumLockViewModel?.UpdateStatus(newValue);
                    break;
                case EnumCommonHotkeyCapablity.ScrollLock:
                    ScrollLockViewModel?.UpdateStatus(newValue);
                    break;
                case EnumCommonHotkeyCapablity.CapsLock:
                    CapsLockViewModel?.UpdateStatus(newValue);
                    break;
                case EnumCommonHotkeyCapablity.Touchpad:
                    TouchpadViewModel?.UpdateStatus(newValue);
                    break;
            }
        }
    }
}
