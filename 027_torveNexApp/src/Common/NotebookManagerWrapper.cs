/*
 * Connects a NotebookManager to the rest of the app: the constructor stops early when there is no
 * notebook API; otherwise it builds binding models, wires fan, water-cooling and GPU-power
 * handlers, installs hotkey callbacks and a shared keyboard hook, and on ultrabooks adjusts the
 * offered system modes on AC/battery changes. The fan and water-cooling handlers feed boolean
 * inputs into the smart monitor controller. The GPU-power and system-mode handlers pick an
 * integrated or discrete GPU name, write it into the SystemInfo cached by Handle, republish it and
 * set the flag read when hardware readings arrive. ProcessVpetKeywordInfo turns integer keys into
 * lighting, fan or system-mode calls. ApplicationExiting detaches everything and disposes the
 * monitor and API.
 */
using Castle.Core.Logging;
using Hotkey.WPF;
using evreNia.Notebook.Common;
using evreNia.Notebook.Common.ViewModel;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Interface;
using evreNia.Notebook.Contracts.Mappings;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Notebook.OSD;
using torveNex.App.Utils;
using torveNex.App.ViewModels;
using torveNex.App.ViewModels.HardwareControl1.Device.NoteBook;
using torveNex.Contracts.Hardware;
using torveNex.Hardware;
using torveNex.Hardware.ComputerInfo.HwInfo;
using iGCExtendsModels.Vultune;
using Stylet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace torveNex.App.Common
{
    /// <summary>
    /// Implements IHandle so that, once the constructor subscribes it to the event aggregator,
    /// Handle receives every SystemInfoEventMessage and caches its SystemInfo.
    /// </summary>
    public class NotebookManagerWrapper : IHandle<SystemInfoEventMessage>
    {
        #region 字段

        // 日志记录器工厂，用于创建各种组件的日志记录器
        private readonly ILoggerFactory _loggerFactory;

        // 窗口管理器
        private readonly IWindowManager _windowManager;

        // 日志记录器
        private readonly ILogger _logger;

        // 散热控制器
        private readonly ISmartMonitorController _smartMonitorController;

        // 笔记本硬件监控器
        private readonly INotebookHardwareMonitor _hardwareMonitor;

        // 超极本硬件监控器（外层）
        private readonly UltrabookHardwareMonitor _ultrabookMonitor;

        // 水冷模块属性更改事件处理程序
        private PropertyChangedEventHandler _waterCoolingPropertyChangedHandler;

        // 风扇模式属性更改事件处理程序
        private PropertyChangedEventHandler _fanPropertyChangedHandler;

        // 性能模式属性更改事件处理程序
        private PropertyChangedEventHandler _nvPowerPropertyChangedHandler;

        // 系统模式属性更改事件处理程序
        private PropertyChangedEventHandler _nvPowerSysModePropertyChangedHandler;

        // Events Handle
        private readonly IEventAggregator _eventAggregator;
        private readonly PowerEventMessage _powerEvent;

        /// <summary>
        /// Tri-state display flag for the GPU temperature: null until a GPU-power or system-mode
        /// handler decides, false when the integrated GPU name is chosen, true when the discrete
        /// one is. NotebookHardwareInfoEventHandler falls back to the raw reading while it is null.
        /// </summary>
        private bool? isShowGPUTemp = null;

        #endregion 字段

        #region 属性

        /// <summary>
        /// 用于管理和控制笔记本电脑的功能和性能
        /// </summary>
        public NotebookManager Manager { get; private set; }

        /// <summary>
        /// 赛影笔记本温度
        /// </summary>
        public SysInfo_NotebookBindingModel NotebookSysInfoModel { get; set; }

        /// <summary>
        /// 三色背光
        /// </summary>
        public NotebookViewModel NotebookViewModel { get; set; }

        /// <summary>
        /// 系统模式图片
        /// </summary>
        public SysModeImageViewModel SysModeImageViewModel { get; set; }

        /// <summary>
        /// 高级水冷属性
        /// </summary>
        public NotebookWaterCoolingViewModel NotebookWaterCoolingViewModel { get; set; }

        /// <summary>
        /// 硬件信息
        /// </summary>
        private SystemInfo SystemInfo { get; set; }
        /// <summary>
        /// Set to true only as the last step of the constructor, so it stays false when the
        /// notebook API is missing; IsColorfulNotebook depends on it.
        /// </summary>
        public bool IsInit { get; set; }
        public double MonitorInterval { get; set; }

        #endregion 属性

        #region 构造函数

        /// <summary>
        /// Order matters: the aggregator subscription and monitor lookup happen before the API
        /// check, and every later step assumes manager.NotebookAPI is non-null.
        /// </summary>
        public NotebookManagerWrapper(
            ILoggerFactory loggerFactory,
            IEventAggregator eventAggregator,
            PowerEventMessage _powerEvent,
            IWindowManager windowManager,
            NotebookManager manager,
            IViewModelFactory factory,
            ISmartMonitorController smartMonitorController,
            IHardwareMonitor hardwareMonitor)
        {
            this._loggerFactory = loggerFactory;

            this._eventAggregator = eventAggregator;
            // Subscribing before the early return means Handle still receives messages even when
            // the rest of the setup is skipped.
            this._eventAggregator.Subscribe(this);
            this._powerEvent = _powerEvent;

            this._windowManager = windowManager;

            this.Manager = manager;

            this._logger = loggerFactory.Create(this.GetType());

            this._smartMonitorController = smartMonitorController;

            // 获取散热监控器实例
            _ultrabookMonitor = hardwareMonitor as UltrabookHardwareMonitor;
            // Both monitor fields end up null when the injected monitor is not an
            // UltrabookHardwareMonitor; the inner monitor is also null if its NotebookMonitor does
            // not implement INotebookHardwareMonitor.
            _hardwareMonitor = (hardwareMonitor as UltrabookHardwareMonitor)?.NotebookMonitor as INotebookHardwareMonitor;

            // Without a notebook API the wrapper stays bare: the binding models and view models
            // stay null, IsInit stays false and no exit handler is attached.
            if (manager.NotebookAPI == null)
            {
                return;
            }

            // Cleanup depends on this subscription, so it is made only for instances that got past
            // the API check.
            EventHandlerMessage.ApplicationExiting += ApplicationExiting;
            NotebookSysInfoModel = new SysInfo_NotebookBindingModel();
            this.NotebookViewModel = factory.CreateNotebookViewModel();

            if (manager.WaterCoolingViewModel != null && manager.WaterCoolingViewModel.IsSupported)
            {
                // Left null when water cooling is absent or unsupported, so code that reads this
                // property must handle null.
                this.NotebookWaterCoolingViewModel = factory.CreateNotebookWaterCoolingViewModel();
            }

            // Each registration checks its own capabilities and returns silently when the feature
            // is missing, so calling all three unconditionally is harmless.
            RegisterFanPropertyChangedHandler(isRegister: true);
            RegisterWaterCoolingPropertyChangedHandler(isRegister: true);
            RegisterNVPowerPropertyChangedHandler(isRegister: true);

            this.SysModeImageViewModel = new SysModeImageViewModel(manager.SysModeViewModel);

            if (NotebookMappings.IsUltrabook(manager.NotebookAPI.HardwareStaticInfo.PCName))
            {
                // On AC, Quiet is offered and PowerSave hidden, and PowerSave becomes Normal; on
                // battery the reverse, and Quiet becomes PowerSave. Only mode pairs that are no
                // longer valid are moved.
                manager.NotebookAPI.PowerControl.OnPowerStateChanged += (s, e) =>
                {
                    // Only PowerStatusChange events are handled; every other power event leaves
                    // the mode visibility untouched.
                    if (e.Event == EnumPowerEvent.PowerStatusChange)
                    {
                        // Each flag is written only when it would actually change, so a repeated
                        // status event causes no extra writes.
                        if (e.CurrentState.IsOnAC)
                        {
                            if (!Manager.SysModeViewModel.IsQuietVisible)
                            {
                                Manager.SysModeViewModel.IsQuietVisible = true;
                            }

                            if (Manager.SysModeViewModel.IsPowerSaveVisible)
                            {
                                Manager.SysModeViewModel.IsPowerSaveVisible = false;
                            }

                            // Example: switching to AC while in PowerSaveMode moves the mode to
                            // NormalMode, since PowerSave is hidden on AC.
                            if (Manager.SysModeViewModel.SysMode == EnumSysMode.PowerSaveMode)
                            {
                                Manager.SysModeViewModel.SysMode = EnumSysMode.NormalMode;
                            }
                        }
                        else
                        {
                            if (Manager.SysModeViewModel.IsQuietVisible)
                            {
                                Manager.SysModeViewModel.IsQuietVisible = false;
                            }

                            if (!Manager.SysModeViewModel.IsPowerSaveVisible)
                            {
                                Manager.SysModeViewModel.IsPowerSaveVisible = true;
                            }

                            if (Manager.SysModeViewModel.SysMode == EnumSysMode.Quiet)
                            {
                                Manager.SysModeViewModel.SysMode = EnumSysMode.PowerSaveMode;
                            }
                        }
                    }
                };
            }

            // The confirmation callback is attached only when GPU mode switching is supported;
            // otherwise the view model keeps whatever callback it had.
            if (Manager.Capabilities.SupportedGPUMode != EnumGPUMode.Undefined)
            {
                Manager.GPUViewModel.ConfirmSwitchFunc = ConfirmGPUMode;
            }

            // Same pattern for GPU power: the YesNo prompt is attached only when some NVPower
            // option is supported.
            if (Manager.Capabilities.SupportedNVPower != EnumNVPower.None)
            {
                Manager.NVPowerViewmodel.ConfirmSwitchFunc = ConfirmNVPower;
            }

            // Each OSD type maps to a list of async callbacks run by the manager's hotkey
            // handling: the battery-mode key publishes the LED-control message, touch-off launches
            // the ColorNexus plugin, and the keyboard-backlight-off key opens the notebook LED
            // view.
            Manager.InitCustomHotkey(new Dictionary<EnumOSDType, List<Func<HotkeyContext, Task>>>() {
                {EnumOSDType.BatteryMode, new List<Func<HotkeyContext, Task>>() { OpenIGCAsync } },
                {EnumOSDType.TouchOff, new List<Func<HotkeyContext, Task>>() { OpenColorNexusAsync } },
                {EnumOSDType.NotebookKBGWOff, new List<Func<HotkeyContext, Task>>() { OpenLEDControlAsync } }
            });

            // The hook lives in a static field, so it is created and started once; any later
            // instance only adds its own listener.
            if (ConstConfig.keyboardHook == null)
            {
                ConstConfig.keyboardHook = new ScanerHook();
                ConstConfig.keyboardHook.Start();
            }

            // Each raw key string from the hook goes to HotkeyProcess, which hands it to the
            // manager's hotkey builder.
            ConstConfig.keyboardHook.RteKey += new ScanerHook._RetKey(HotkeyProcess);

            // Two listeners are attached: the OSD provider shows the on-screen display, and
            // OnOemAppHotkeyPressed runs the OEM action; ApplicationExiting removes both.
            if (Manager.NotebookAPI is ICustomHotkey CustomHotkey)
            {
                CustomHotkey.OSDControl.OnHotKeyPressed += OSDProvider.NotifyOSD;
                CustomHotkey.OSDControl.OnHotKeyPressed += OnOemAppHotkeyPressed;
            }

            IsInit = true;
        }

        #endregion 构造函数

        #region 方法

        /// <summary>
        /// True only when the constructor ran to completion and the manager reports a supported
        /// SDK; a missing API or an Unsupported SDK both give false.
        /// </summary>
        public bool IsColorfulNotebook()
        {
            return IsInit && Manager.SDKType != EnumNotebookSDK.Unsupported;
        }

        /// <summary>
        /// 水冷监控的方法，在连接状态和断开状态时触发
        /// </summary>
        /// <param name="isRegister">是否注册</param>
        private void RegisterWaterCoolingPropertyChangedHandler(bool isRegister)
        {
            // 获取水冷视图模型
            var waterCooling = Manager?.WaterCoolingViewModel;

            // Registration needs a supported water-cooling view model; unregistering needs only
            // that the model and a cached handler exist.
            if (isRegister == true)
            {
                if (waterCooling == null || !waterCooling.IsSupported)
                {
                    return;
                }

                // The lambda is built once and kept in a field so the same delegate instance can
                // later be removed with -=.
                if (_waterCoolingPropertyChangedHandler == null)
                {
                    _waterCoolingPropertyChangedHandler = (s, e) =>
                    {
                        var viewModel = s as WaterCooling_26ViewModel;
                        // Reacts only to IsConnected changes raised by a WaterCooling_26ViewModel;
                        // other senders or properties are ignored.
                        if (viewModel != null && e.PropertyName == "IsConnected")
                        {
                            UpdateWaterCoolingState(viewModel.IsConnected);
                        }
                    };
                }

                // 避免注册多次
                waterCooling.PropertyChanged -= _waterCoolingPropertyChangedHandler;
                waterCooling.PropertyChanged += _waterCoolingPropertyChangedHandler;

                // Pushes the current connection state right away so the monitor input and
                // super-mode flag are correct before any change event.
                UpdateWaterCoolingState(waterCooling.IsConnected);
            }
            else
            {
                if (waterCooling != null && _waterCoolingPropertyChangedHandler != null)
                {
                    waterCooling.PropertyChanged -= _waterCoolingPropertyChangedHandler;
                }
            }
        }

        /// <summary>
        /// Keeps two things in step with the connection: the "WaterCoolingControl" input of the
        /// smart monitor controller, and IsSuperEnable on the system-mode view model, which is true
        /// only while connected.
        /// </summary>
        private void UpdateWaterCoolingState(bool isConnected)
        {
            _smartMonitorController?.UpdateInput("WaterCoolingControl", isConnected);

            var sysMode = Manager?.SysModeViewModel;
            if (sysMode != null)
            {
                sysMode.IsSuperEnable = isConnected;
            }
        }

        /// <summary>
        /// Three gates apply to both registering and unregistering: a manager must exist, Custom
        /// must be among the supported fan modes, and the API must implement
        /// ICustomFanControlBySoftware.
        /// </summary>
        private void RegisterFanPropertyChangedHandler(bool isRegister)
        {
            var manager = Manager;
            if (manager == null)
                return;

            // Comparing with != true makes missing Capabilities count as unsupported instead of
            // throwing.
            if (manager.Capabilities?.SupportedFanMode.HasFlag(EnumFanMode.Custom) != true)
                return;

            if (!(manager.NotebookAPI is ICustomFanControlBySoftware))
                return;

            var fan = manager.FanViewModel;
            if (isRegister)
            {
                if (fan == null)
                    return;

                if (_fanPropertyChangedHandler == null)
                {
                    _fanPropertyChangedHandler = (s, e) =>
                    {
                        // Only FanMode changes from a FanViewModel are forwarded; nameof ties the
                        // check to the property name.
                        if (s is FanViewModel viewModel && e.PropertyName == nameof(viewModel.FanMode))
                        {
                            UpdateFanCustomModeState(viewModel.FanMode);
                        }
                    };
                }

                fan.PropertyChanged -= _fanPropertyChangedHandler;
                fan.PropertyChanged += _fanPropertyChangedHandler;

                // Sends the current fan mode once so the controller input matches the state at
                // registration time.
                UpdateFanCustomModeState(fan.FanMode);
            }
            else
            {
                if (fan != null && _fanPropertyChangedHandler != null)
                {
                    fan.PropertyChanged -= _fanPropertyChangedHandler;
                }
            }
        }

        /// <summary>
        /// The "FanCustomControl" input is true only when the mode equals Custom exactly; Auto, Max
        /// or any combined value give false.
        /// </summary>
        private void UpdateFanCustomModeState(EnumFanMode currentMode)
        {
            bool isCustomMode = currentMode == EnumFanMode.Custom;
            _smartMonitorController?.UpdateInput("FanCustomControl", isCustomMode);
        }

        /// <summary>
        /// Runs only when the GPU mode is UnSwitched and the API supports NVPower; these gates
        /// apply to unregistering too. Two handlers are set up: one for the NVPower on/off state
        /// and one for system-mode changes, both choosing which GPU name to publish.
        /// </summary>
        private void RegisterNVPowerPropertyChangedHandler(bool isRegister)
        {
            var manager = Manager;
            if (manager == null)
                return;

            if (manager.GPUViewModel.GPUMode != EnumGPUMode.UnSwitched)
                return;

            if (manager.NotebookAPI is not INVPowerControl || manager.Capabilities.SupportedNVPower == EnumNVPower.None)
                return;

            var vm = manager.NVPowerViewmodel;
            var sysVm = manager.SysModeViewModel;
            if (isRegister)
            {
                if (vm == null)
                    return;

                if (_nvPowerPropertyChangedHandler == null)
                {
                    // IsOn selects the integrated GPU (first entry of IGPUNames) and hides the GPU
                    // temperature; off selects the discrete GPU (first entry of DGPUNames) and
                    // shows it.
                    _nvPowerPropertyChangedHandler = (s, e) =>
                    {
                        var viewModel = s as NVPowerViewModel;
                        if (viewModel != null && e.PropertyName == "IsOn")
                        {
                            if (viewModel.IsOn)
                            {
                                // The else below belongs to the inner if, so the WMI fallback also
                                // runs only when SystemInfo is set; isShowGPUTemp is still updated
                                // either way.
                                if (SystemInfo != null)
                                if (manager.NotebookAPI.HardwareStaticInfo.IGPUNames != null && manager.NotebookAPI.HardwareStaticInfo.IGPUNames.Length >= 1)
                                {
                                    string gpuName_ = manager.NotebookAPI.HardwareStaticInfo.IGPUNames[0];
                                    // SystemInfo is set only by Handle; it stays null until the
                                    // first SystemInfoEventMessage arrives, and these writes
                                    // are skipped until then.
                                    SystemInfo.GraphicsCardName = gpuName_;
                                    _eventAggregator.Publish(new SystemInfoEventMessage()
                                    {
                                        SystemInfo = SystemInfo,
                                    });
                                }
                                else
                                {
                                    // When no integrated name is cached, WMI is queried; a found
                                    // name is stored in IGPUNames so later changes use the cached
                                    // value instead of querying again.
                                    var gpuname = WMIUtils.GetIntel_Nvidia_AMDGPUs();
                                    if (gpuname.iNvGpuName != null)
                                    {
                                        manager.NotebookAPI.HardwareStaticInfo.IGPUNames = [gpuname.iNvGpuName];
                                        SystemInfo.GraphicsCardName = gpuname.iNvGpuName;
                                        _eventAggregator.Publish(new SystemInfoEventMessage()
                                        {
                                            SystemInfo = SystemInfo,
                                        });
                                    }
                                }

                                isShowGPUTemp = false;
                            }
                            else
                            {
                                // Mirrors the integrated branch with DGPUNames and the WMI
                                // discrete name, again only while SystemInfo is set.
                                if (SystemInfo != null)
                                if (manager.NotebookAPI.HardwareStaticInfo.DGPUNames != null && manager.NotebookAPI.HardwareStaticInfo.DGPUNames.Length >= 1)
                                {
                                    string gpuName_ = manager.NotebookAPI.HardwareStaticInfo.DGPUNames[0];
                                    SystemInfo.GraphicsCardName = gpuName_;
                                    _eventAggregator.Publish(new SystemInfoEventMessage()
                                    {
                                        SystemInfo = SystemInfo,
                                    });
                                }
                                else
                                {
                                    var gpuname = WMIUtils.GetIntel_Nvidia_AMDGPUs();
                                    if (gpuname.iNvOrAmdGpuName != null)
                                    {
                                        manager.NotebookAPI.HardwareStaticInfo.DGPUNames = [gpuname.iNvOrAmdGpuName];
                                        SystemInfo.GraphicsCardName = gpuname.iNvOrAmdGpuName;
                                        _eventAggregator.Publish(new SystemInfoEventMessage()
                                        {
                                            SystemInfo = SystemInfo,
                                        });
                                    }
                                }

                                isShowGPUTemp = true;
                            }
                        }
                    };
                }

                // In NormalMode the choice follows the current NVPower state; in every other
                // system mode the discrete GPU name is always chosen and the temperature is shown.
                if (_nvPowerSysModePropertyChangedHandler == null)
                {
                    _nvPowerSysModePropertyChangedHandler = (s, e) =>
                    {
                        var viewModel = s as SysModeViewModel;
                        if (viewModel != null && e.PropertyName == nameof(viewModel.SysMode))
                        {
                            if (viewModel.SysMode == EnumSysMode.NormalMode)
                            {
                                // vm is the NVPower view model captured at registration, so this
                                // reads the live IsOn state of that same instance.
                                if (vm.IsOn)
                                {
                                    if (SystemInfo != null)
                                    if (manager.NotebookAPI.HardwareStaticInfo.IGPUNames != null && manager.NotebookAPI.HardwareStaticInfo.IGPUNames.Length >= 1)
                                    {
                                        string gpuName_ = manager.NotebookAPI.HardwareStaticInfo.IGPUNames[0];
                                        // On the cached path a message is published only when the
                                        // name actually changes, so re-selecting the same mode
                                        // sends nothing.
                                        if (SystemInfo.GraphicsCardName != gpuName_)
                                        {
                                            SystemInfo.GraphicsCardName = gpuName_;
                                            _eventAggregator.Publish(new SystemInfoEventMessage()
                                            {
                                                SystemInfo = SystemInfo,
                                            });
                                        }
                                    }
                                    else
                                    {
                                        // The WMI fallback publishes whenever it finds a name,
                                        // without comparing it to the current one.
                                        var gpuname = WMIUtils.GetIntel_Nvidia_AMDGPUs();
                                        if (gpuname.iNvGpuName != null)
                                        {
                                            manager.NotebookAPI.HardwareStaticInfo.IGPUNames = [gpuname.iNvGpuName];
                                            SystemInfo.GraphicsCardName = gpuname.iNvGpuName;
                                            _eventAggregator.Publish(new SystemInfoEventMessage()
                                            {
                                                SystemInfo = SystemInfo,
                                            });
                                        }
                                    }

                                    isShowGPUTemp = false;
                                }
                                else
                                {
                                    if (SystemInfo != null)
                                    if (manager.NotebookAPI.HardwareStaticInfo.DGPUNames != null && manager.NotebookAPI.HardwareStaticInfo.DGPUNames.Length >= 1)
                                    {
                                        string gpuName_ = manager.NotebookAPI.HardwareStaticInfo.DGPUNames[0];
                                        if (SystemInfo.GraphicsCardName != gpuName_)
                                        {
                                            SystemInfo.GraphicsCardName = gpuName_;
                                            _eventAggregator.Publish(new SystemInfoEventMessage()
                                            {
                                                SystemInfo = SystemInfo,
                                            });
                                        }
                                    }
                                    else
                                    {
                                        var gpuname = WMIUtils.GetIntel_Nvidia_AMDGPUs();
                                        if (gpuname.iNvOrAmdGpuName != null)
                                        {
                                            manager.NotebookAPI.HardwareStaticInfo.DGPUNames = [gpuname.iNvOrAmdGpuName];
                                            SystemInfo.GraphicsCardName = gpuname.iNvOrAmdGpuName;
                                            _eventAggregator.Publish(new SystemInfoEventMessage()
                                            {
                                                SystemInfo = SystemInfo,
                                            });
                                        }
                                    }

                                    isShowGPUTemp = true;
                                }
                            }
                            else
                            {
                                // Any mode other than NormalMode lands here, for example a
                                // performance mode, and forces the discrete GPU name.
                                if (SystemInfo != null)
                                if (manager.NotebookAPI.HardwareStaticInfo.DGPUNames != null && manager.NotebookAPI.HardwareStaticInfo.DGPUNames.Length >= 1)
                                {
                                    string gpuName_ = manager.NotebookAPI.HardwareStaticInfo.DGPUNames[0];
                                    if (SystemInfo.GraphicsCardName != gpuName_)
                                    {
                                        SystemInfo.GraphicsCardName = gpuName_;
                                        _eventAggregator.Publish(new SystemInfoEventMessage()
                                        {
                                            SystemInfo = SystemInfo,
                                        });
                                    }

                                }
                                else
                                {
                                    var gpuname = WMIUtils.GetIntel_Nvidia_AMDGPUs();
                                    if (gpuname.iNvOrAmdGpuName != null)
                                    {
                                        manager.NotebookAPI.HardwareStaticInfo.DGPUNames = [gpuname.iNvOrAmdGpuName];
                                        SystemInfo.GraphicsCardName = gpuname.iNvOrAmdGpuName;
                                        _eventAggregator.Publish(new SystemInfoEventMessage()
                                        {
                                            SystemInfo = SystemInfo,
                                        });
                                    }
                                }

                                // The flag is set whether the discrete name was cached or looked
                                // up through WMI.
                                isShowGPUTemp = true;
                            }
                        }
                    };
                }

                // Each handler is removed before being added so that calling the registration
                // twice leaves one subscription per view model, not two.
                vm.PropertyChanged -= _nvPowerPropertyChangedHandler;
                vm.PropertyChanged += _nvPowerPropertyChangedHandler;

                sysVm.PropertyChanged -= _nvPowerSysModePropertyChangedHandler;
                sysVm.PropertyChanged += _nvPowerSysModePropertyChangedHandler;

                // Initial state is set only for NormalMode with NVPower on. It writes
                // HardwareStaticInfo.GPUName instead of SystemInfo and publishes nothing; in any
                // other state isShowGPUTemp keeps its current value until the first change event.
                if (manager.SysModeViewModel.SysMode == EnumSysMode.NormalMode && manager.NVPowerViewmodel.IsOn)
                {
                    if (manager.NotebookAPI.HardwareStaticInfo.IGPUNames != null && manager.NotebookAPI.HardwareStaticInfo.IGPUNames.Length >= 1)
                    {
                        string gpuName_ = manager.NotebookAPI.HardwareStaticInfo.IGPUNames[0];
                        manager.NotebookAPI.HardwareStaticInfo.GPUName = gpuName_;
                    }
                    else
                    {
                        var gpuname = WMIUtils.GetIntel_Nvidia_AMDGPUs();
                        if (gpuname.iNvGpuName != null)
                        {
                            manager.NotebookAPI.HardwareStaticInfo.IGPUNames = [gpuname.iNvGpuName];
                            manager.NotebookAPI.HardwareStaticInfo.GPUName = gpuname.iNvGpuName;
                        }
                    }

                    isShowGPUTemp = false;
                }
            }
            else
            {
                // Both handlers are detached independently, each only if its view model and cached
                // delegate exist.
                if (vm != null && _nvPowerPropertyChangedHandler != null)
                {
                    vm.PropertyChanged -= _nvPowerPropertyChangedHandler;
                }

                if (sysVm != null && _nvPowerSysModePropertyChangedHandler != null)
                {
                    sysVm.PropertyChanged -= _nvPowerSysModePropertyChangedHandler;
                }
            }
        }


        /// <summary>
        /// 释放和断开链接
        /// </summary>
        private void ApplicationExiting(object sender, EventArgs e)
        {
            // Removing a newly built delegate works because delegates compare equal by target and
            // method, so this detaches the one added in the constructor before the shared hook is
            // stopped.
            ConstConfig.keyboardHook.RteKey -= new ScanerHook._RetKey(HotkeyProcess);
            ConstConfig.keyboardHook.Stop();
            if (Manager.NotebookAPI is ICustomHotkey CustomHotkey)
            {
                CustomHotkey.OSDControl.OnHotKeyPressed -= torveNex.App.Notebook.OSD.OSDProvider.NotifyOSD;
                CustomHotkey.OSDControl.OnHotKeyPressed -= OnOemAppHotkeyPressed;
            }

            // 释放监控器资源
            if (_ultrabookMonitor is UltrabookHardwareMonitor monitor)
            {
                // Disposes the outer ultrabook monitor, which holds the notebook monitor taken
                // from it in the constructor.
                monitor.Dispose();
                Console.WriteLine($"{DateTime.Now} - NotebookManagerWrapper - monitor.Dispose完毕");
            }

            // The view-model handlers are detached first and the notebook API is disposed last, so
            // no handler runs against a disposed API.
            if (Manager.NotebookAPI != null)
            {
                RegisterFanPropertyChangedHandler(isRegister: false);
                RegisterWaterCoolingPropertyChangedHandler(isRegister: false);
                RegisterNVPowerPropertyChangedHandler(isRegister: false);
                Manager.NotebookAPI.Dispose();
            }
            Console.WriteLine($"{DateTime.Now} - NotebookManagerWrapper - ApplicationExiting完毕");
        }

        /// <summary>
        /// 处理 OEM 热键按下事件
        /// </summary>
        /// <param name="args">事件参数</param>
        private void OnOemAppHotkeyPressed(object sender, OSDEventArgs args)
        {
            // Only the keyboard-backlight-off OSD type triggers OEM work; null arguments and every
            // other type return immediately.
            if (args == null)
                return;

            if (args.OSDType != EnumOSDType.NotebookKBGWOff)
                return;

            // 使用异常处理捕获异步操作中的异常
            Manager.ExecuteOemHotkeyAsync(args.OSDType)
                .ContinueWith(t =>
                {
                    // The continuation runs only when the task faults; it logs the innermost
                    // exception, and any failure while logging is swallowed so nothing escapes the
                    // continuation. The event handler itself returns without waiting for the task.
                    if (t.Exception != null)
                    {
                        try
                        {
                            var innerException = t.Exception.Flatten().GetBaseException();
                            _logger.Error($"OEM热键业务执行失败: {innerException}");
                        }
                        catch (Exception) { }
                    }
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        /// <summary>
        /// 闭源软件热键
        /// </summary>
        /// <param name="key"></param>
        private void HotkeyProcess(string key)
        {
            // Fire-and-forget like the OEM handler: the hook callback returns at once, and only a
            // faulted task leads to a logged error.
            Manager.HotkeyBuilder.ExecuteAsync(key, null)
               .ContinueWith(t =>
               {
                   if (t.Exception != null)
                   {
                       try
                       {
                           var innerException = t.Exception.Flatten().GetBaseException();
                           _logger.Error($"NotebookOSD快捷键执行失败: {innerException}");
                       }
                       catch (Exception) { }
                   }
               }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        /// <summary>
        /// 极窗
        /// </summary>
        private async Task OpenIGCAsync(HotkeyContext hc)
        {
            // Publishes the LED-control message on the UI thread with the navigation flag left at
            // its default; the method has no await, so the task it returns is already complete.
            _eventAggregator.PublishOnUIThread(new NotebookLEDControlMessage());
        }

        /// <summary>
        /// 键盘灯效
        /// </summary>
        private async Task OpenLEDControlAsync(HotkeyContext hc)
        {
            // Same message as OpenIGCAsync but with IsNaviToNotebookView set, which asks the
            // receiver to navigate to the notebook view.
            _eventAggregator.PublishOnUIThread(new NotebookLEDControlMessage()
            {
                IsNaviToNotebookView = true
            });
        }


        /// <summary>
        /// 色彩矩阵
        /// </summary>
        private async Task OpenColorNexusAsync(HotkeyContext hc)
        {
            // Builds the main executable path from the install location found by the utility; the
            // plugin is launched only when both that executable and the plugin exist.
            var igcPath = Path.Combine(torveNex.App.Utils.Utils.FindAppInstallPath64("torveNex"), "torveNex.exe");
            if (!String.IsNullOrEmpty(igcPath))
            {
                if (File.Exists(igcPath))
                {
                    // The plugin executable is expected under Plugin/ColorNexus next to the main
                    // executable.
                    var appPath = Path.Combine(Path.GetDirectoryName(igcPath), "Plugin", "ColorNexus", "TorveNexAI.exe");
                    if (File.Exists(appPath))
                    {
                        // The "runas" verb asks Windows for elevation, and verbs only apply when
                        // UseShellExecute is true.
                        var startInfo = new ProcessStartInfo
                        {
                            FileName = appPath,
                            UseShellExecute = true,
                            Verb = "runas"
                        };
                        // Starting the process on the thread pool keeps the hotkey callback from
                        // blocking; the returned Process object is not kept.
                        await Task.Run(() => Process.Start(startInfo));
                    }
                }
            }
        }

        /// <summary>
        /// Turns a keyword request into a hardware call chosen by KeywordType; nothing happens
        /// without a manager or with an Unsupported SDK. Each handled case returns after acting;
        /// unsupported combinations break out and do nothing.
        /// </summary>
        public void ProcessVpetKeywordInfo(KeywordInfo keywordInfo)
        {
            if (Manager == null || Manager.SDKType == EnumNotebookSDK.Unsupported)
                return;
            switch (keywordInfo.KeywordType)
            {
                case KeywordType.RGB:
                case KeywordType.CapsLock:
                    // The else below belongs to the inner if: with no extended LED capabilities, a
                    // simple-color API sets every module and a white-LED API sets brightness; if
                    // the API is neither, control falls to the extended checks, none of which
                    // match null.
                    if (Manager.Capabilities.LEDExCapabilities == null)
                        if (Manager.NotebookAPI is ISimpleColorLEDControl module)
                        {
                            var aura = VPetPrimaryKeyToAura(keywordInfo.PrimaryKey);
                            uint nb;
                            ColorInfo colorInfo;
                            // Every LED module except None is updated: its current brightness and
                            // color are read, brightness is raised to the maximum unless the aura
                            // is Off, and the aura is written back. Off therefore keeps the
                            // brightness just read.
                            foreach (EnumLEDModule enumLEDModule in Enum.GetValues(typeof(EnumLEDModule)))
                            {
                                if (enumLEDModule == EnumLEDModule.None)
                                {
                                    continue;
                                }
                                // The aura check does not depend on the module, so either every
                                // module is updated or none is; the method returns after the loop
                                // in both cases.
                                if (Manager.Capabilities.SupportedKeyboardAura.HasFlag(aura))
                                {
                                    module.GetSimpleColorLED(enumLEDModule, out nb, out colorInfo);
                                    if (aura != EnumAura.Off)
                                    {
                                        nb = Manager.Capabilities.MaxKeyboardBrightness;
                                    }
                                    module.SetSimpleColorLED(enumLEDModule, aura, nb, colorInfo);
                                }
                            }
                            return;
                        }
                        else
                        {
                            if (Manager.NotebookAPI is IWhiteLEDControl whitechange)
                            {
                                var aura = VPetPrimaryKeyToAura(keywordInfo.PrimaryKey);
                                // A white-only keyboard understands just two keys: Static sets
                                // maximum brightness, Off sets 0, and any other aura does nothing.
                                if (aura != EnumAura.Off && aura != EnumAura.Static)
                                {
                                    break;
                                }
                                else if (aura == EnumAura.Static)
                                {
                                    whitechange.SetKeyBri(Manager.Capabilities.MaxKeyboardBrightness);
                                    return;
                                }
                                else if (aura == EnumAura.Off)
                                {
                                    whitechange.SetKeyBri(0);
                                    return;
                                }
                            }
                        }
                    // Each extended LED type follows the same steps: skip unsupported auras, read
                    // the current config, then write it back with the new mode.
                    if (Manager.Capabilities.LEDExCapabilities is MultiZone_LightBarLEDCapabilities multilight)
                    {
                        var aura = VPetPrimaryKeyToAura(keywordInfo.PrimaryKey);
                        if (!Manager.Capabilities.SupportedKeyboardAura.HasFlag(aura)) break;
                        var pkc = Manager.NotebookAPI as IMultiZone_LightBarLEDControl;
                        var config = pkc.GetMultiZone_LightBarLEDInfo();
                        if (aura == EnumAura.Off)
                        {
                            config.KeyboardBrightness = 0;
                            config.KeyboardAuraMode = EnumAura.Off;
                            pkc.SetMultiZone_LightBarLEDInfo(config);
                            return;
                        }
                        else
                        {
                            // Restores brightness after an earlier Off: for example Off stores 0,
                            // and a later Breathe request raises it to the capability's
                            // MaxBrightness before setting the mode.
                            if (config.KeyboardBrightness is uint ub && ub <= 0) config.KeyboardBrightness = multilight.MaxBrightness;
                            config.KeyboardAuraMode = aura;
                            pkc.SetMultiZone_LightBarLEDInfo(config);
                            return;
                        }
                    }
                    else if (Manager.Capabilities.LEDExCapabilities is PerkeyLEDCapabilities perkeyled)
                    {
                        var aura = VPetPrimaryKeyToAura(keywordInfo.PrimaryKey);
                        if (!Manager.Capabilities.SupportedKeyboardAura.HasFlag(aura)) break;
                        var pkc = Manager.NotebookAPI as IPerkeyLEDControl;
                        var config = pkc.GetPerkeyLEDInfo();
                        if (aura == EnumAura.Off)
                        {
                            config.KeyboardBrightness = 0;
                            config.KeyboardAuraMode = EnumAura.Off;
                            pkc.SetLEDInfo(config);
                            return;
                        }
                        else
                        {
                            if (config.KeyboardBrightness is uint ub && ub <= 0) config.KeyboardBrightness = perkeyled.MaxBrightness;
                            config.KeyboardAuraMode = aura;
                            pkc.SetLEDInfo(config);
                            return;
                        }
                    }
                    else if (Manager.Capabilities.LEDExCapabilities is Quanta_26LEDCapabilities quantaled)
                    {
                        var aura = VPetPrimaryKeyToAura(keywordInfo.PrimaryKey);
                        if (!Manager.Capabilities.SupportedKeyboardAura.HasFlag(aura)) break;
                        var pkc = Manager.NotebookAPI as IQuanta_26LEDControl;
                        var config = pkc.GetLEDInfo();
                        if (aura == EnumAura.Off)
                        {
                            config.KeyboardBrightness = 0;
                            config.KeyboardAuraMode = EnumAura.Off;
                            pkc.SetLEDInfo(config);
                            return;
                        }
                        else
                        {
                            if (config.KeyboardBrightness is uint ub && ub <= 0) config.KeyboardBrightness = quantaled.MaxBrightness;
                            config.KeyboardAuraMode = aura;
                            pkc.SetLEDInfo(config);
                            return;
                        }
                    }
                    break;
                case KeywordType.MotherBoard_FanControl:
                    // Requires a fan-control API and some defined fan mode; PrimaryKey 0 selects
                    // Auto and any other value selects Max.
                    if (Manager.NotebookAPI is IFanControl fan)
                    {
                        if (Manager.Capabilities.SupportedFanMode != EnumFanMode.Undefined)
                        {
                            fan.SetFanMode(keywordInfo.PrimaryKey == 0u ? EnumFanMode.Auto : EnumFanMode.Max);
                            return;
                        }
                    }
                    break;
                case KeywordType.CPUMode:
                    // The key is mapped through the supported system modes; Unspecified means
                    // nothing is mapped and nothing is set.
                    var syssMode = VPetPrimaryKeyToSysMode(keywordInfo.PrimaryKey);
                    if (syssMode != EnumSysMode.Unspecified)
                    {
                        if (Manager.NotebookAPI is ISysModeControl sys)
                        {
                            // When water cooling is supported but disconnected, a request for
                            // SuperMode is changed to CustomMode before being applied.
                            if (Manager.WaterCoolingViewModel != null && Manager.WaterCoolingViewModel.IsSupported && !Manager.WaterCoolingViewModel.IsConnected && syssMode == EnumSysMode.SuperMode) syssMode = EnumSysMode.CustomMode;
                            sys.SetSysMode(syssMode);
                        }
                    }
                    break;
                // These keyword types are accepted but cause no hardware change.
                case KeywordType.KeyboardLight:
                case KeywordType.KeyboardRotateMode:
                case KeywordType.KeyboardRotateSpeed:
                case KeywordType.KeyboardRotateDirection:
                    break;
                default:
                    break;
            }
        }

       
        /// <summary>
        /// No dialog when the mode is unchanged, which returns false; otherwise a 430-wide YesNo
        /// prompt is shown and only Yes returns true.
        /// </summary>
        private bool ConfirmGPUMode(EnumGPUMode newMode, EnumGPUMode oldMode)
        {
            if (newMode != oldMode)
            {
                return WindowManagerEx.ShowMessageBoxEx(this._windowManager, Language.NoteBook_Garnelia_BS0028, "", MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, width: 430) == MessageBoxResult.Yes;
            }
            return false;
        }

        /// <summary>
        /// Same as ConfirmGPUMode for the NVPower on/off switch: unchanged values return false, and
        /// a change needs Yes in the prompt.
        /// </summary>
        private bool ConfirmNVPower(bool newMode, bool oldMode)
        {
            if (newMode != oldMode)
            {
                return WindowManagerEx.ShowMessageBoxEx(this._windowManager, Language.NoteBook_Garnelia_BS0052, "", MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, width: 430) == MessageBoxResult.Yes;
            }
            return false;
        }

        /// <summary>
        /// Maps keys 0 to 15 onto fixed aura modes; any other value, including a negative one,
        /// falls back to Static, so 99 gives Static.
        /// </summary>
        private EnumAura VPetPrimaryKeyToAura(int primaryKey)
        {
            switch (primaryKey)
            {
                case 0:
                    return EnumAura.Off;
                case 1:
                    return EnumAura.Static;
                case 2:
                    return EnumAura.Breathe;
                case 3:
                    return EnumAura.Strobe;
                case 4:
                    return EnumAura.Cycle;
                case 5:
                    return EnumAura.Wave;
                case 6:
                    return EnumAura.Monochrome;
                case 7:
                    return EnumAura.Rainbow;
                case 8:
                    return EnumAura.Ripple;
                case 9:
                    return EnumAura.Fireworks;
                case 10:
                    return EnumAura.AuraWave;
                case 11:
                    return EnumAura.Triad;
                case 12:
                    return EnumAura.FivePolySparse;
                case 13:
                    return EnumAura.FivePolyBlend;
                case 14:
                    return EnumAura.LightBarWave;
                case 15:
                    return EnumAura.Dynamic;

                default:
                    return EnumAura.Static;
            }
        }

        /// <summary>
        /// Reads the key as a 1-based index into the supported single-bit system modes sorted by
        /// value, clamped at both ends. With three supported modes: key 1 gives the first, key 3
        /// the third, key 7 the last, and key 0 or below the first.
        /// </summary>
        private EnumSysMode VPetPrimaryKeyToSysMode(int primaryKey)
        {
            var sys = EnumSysMode.Unspecified;
            if (Manager.NotebookAPI is ISysModeControl)
            {
                // An empty supported set returns Unspecified before any indexing, and so does an
                // API without ISysModeControl.
                if (Manager.Capabilities.SupportedSysMode == EnumSysMode.Unspecified)
                {
                    return EnumSysMode.Unspecified;
                }

                var list = GetIndividualFlags(Manager.Capabilities.SupportedSysMode);
                var index = primaryKey - 1;
                if (index > list.Count() - 1)
                {
                    sys = list.Last();
                }
                else if (index < 0)
                {
                    sys = list.First();
                }
                else
                {
                    sys = list[index];
                }
            }
            return sys;
        }

        /// <summary>
        /// Splits a flags value into its single-bit members in ascending numeric order. Zero-valued
        /// and multi-bit enum members are skipped, and any exception yields an empty list.
        /// </summary>
        private List<EnumSysMode> GetIndividualFlags(EnumSysMode value)
        {
            try
            {
                if (value == EnumSysMode.Unspecified)
                {
                    return new List<EnumSysMode>();
                }

                var flags = new List<EnumSysMode>();

                // Distinct drops repeated values so enum aliases with the same number are counted
                // once.
                foreach (EnumSysMode flag in Enum.GetValues(typeof(EnumSysMode)).Cast<EnumSysMode>().Distinct())
                {
                    long flagValue = Convert.ToInt64(flag);

                    // x & (x - 1) clears the lowest set bit, so it is 0 only for powers of two: 4
                    // & 3 = 0 is kept, 6 & 5 = 4 is skipped as a combined value.
                    if (flagValue != 0 && (flagValue & (flagValue - 1)) == 0 && value.HasFlag(flag))
                    {
                        flags.Add(flag);
                    }
                }

                return flags.OrderBy(e => (int)e).ToList();
            }
            catch (Exception ex)
            {
            }
            return new List<EnumSysMode>();
        }

        /// <summary>
        /// 处理获取到的笔记本硬件信息
        /// </summary>
        /// <param name="info">笔记本硬件状态信息</param>
        public void NotebookHardwareInfoEventHandler(NotebookHardwareInfo info)
        {
            // The custom fan view gets four readings in a fixed order: CPU temperature, CPU fan
            // duty, GPU temperature, GPU fan duty.
            if (Manager.FanViewModel?.CustomFanViewModel != null)
            {
                Manager.FanViewModel.CustomFanViewModel.RefreshhardwareMonitorInfo(
                    [
                        info.CPUTemperature,
                        info.CPUFanDuty,
                        info.GPUTemperature,
                        info.GPUFanDuty
                    ]);
            }

            if (Manager.WaterCoolingViewModel != null)
            {
                Manager.WaterCoolingViewModel.RefreshhardwareMonitorInfo(info.CPUTemperature, info.GPUTemperature);
            }

            NotebookSysInfoModel.CPUTemperature = info.CPUTemperature;
            NotebookSysInfoModel.GPUTemperature = info.GPUTemperature;
            NotebookSysInfoModel.CPUFanSpeed = info.CPUFanSpeed;
            NotebookSysInfoModel.GPUFanSpeed = info.GPUFanSpeed;
            // DRAM duty is cast to uint for the binding model.
            NotebookSysInfoModel.DRAMDuty = (uint)info.DRAMDuty;
            // A zero GPU temperature always hides it. Otherwise the handler flag wins when set,
            // and when it is null the inner test is true here, so the temperature is shown.
            // Example: 55 with null gives true, 55 with false gives false.
            NotebookSysInfoModel.IsShowGPUTemp = info.GPUTemperature != 0 ? isShowGPUTemp ?? info.GPUTemperature != 0 : false;
        }

        #endregion 方法

        /// <summary>
        /// Replaces the cached reference with the one in the message. The GPU handlers change this
        /// object and publish a message that carries the same instance.
        /// </summary>
        public void Handle(SystemInfoEventMessage message)
        {
            SystemInfo = message.SystemInfo;
        }
    }
}
