/*
 * Backs the settings page: it reads and writes app options through two config managers, switches
 * Windows autostart between a registry entry and a scheduled task, and starts firmware update
 * dialogs for LCD and LED devices. The constructor reads the autostart state, may queue a delayed
 * background update check, and probes which devices exist. The first OnViewLoaded then loads
 * config into the bound properties and sets IsInited. Handlers bound to the view return early
 * until IsInited is true, so values pushed while InitConfig runs are not written back. The
 * isUpdateLCD3 and isUpdateLED flags are shared by the manual and automatic update paths, and
 * slider changes are debounced through a one-shot timer whose callback saves the write data times
 * and sends them to the LED service.
 */
using evreNia.Contracts;
using torveNex.App.Utils;
using torveNex.App.ViewModels.UpdateFW;
using torveNex.App.Views;
using torveNex.Contracts.LCD;
using torveNex.ConfigManager;
using Stylet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace torveNex.App.ViewModels
{
    public class SettingViewModel : Screen
    {
        /// <summary>
        /// Set once by the first OnViewLoaded, after InitConfig has run; until then every setter
        /// and handler that checks it ignores input.
        /// </summary>
        private bool IsInited { get; set; }
        /// <summary>
        /// Selects the registry mechanism for autostart; the value is only held here, and
        /// AutoStartRegChecked applies it when autostart is already on.
        /// </summary>
        public bool AutoStartReg
        {
            get => _autoStartReg;
            set
            {
                if (_autoStartReg == value) return;
                _autoStartReg = value;
                OnPropertyChanged(nameof(AutoStartReg));
            }
        }

        /// <summary>
        /// Selects the scheduled-task mechanism; AutoStartTaskChecked applies it when autostart is
        /// on, and the IsRunWhenStart setter reads it to pick a branch.
        /// </summary>
        public bool AutoStartTask
        {
            get => _autoStartTask;
            set
            {
                if (_autoStartTask == value) return;
                _autoStartTask = value;
                OnPropertyChanged(nameof(AutoStartTask));
            }
        }

        public bool IsRunWhenStart
        {
            get => _isRunWhenStart;
            set
            {
                if (_isRunWhenStart == value) return;

                // Changes made before the first view load are dropped without notification; the
                // constructor sets the field directly instead of going through this setter.
                if (!IsInited)
                    return;

                if(value != _isRunWhenStart)
                {
                    _isRunWhenStart = value;
                    OnPropertyChanged(nameof(IsRunWhenStart));
                    try
                    {
                        // Enabled with the task option drops the registry entry and creates the
                        // scheduled task; enabled otherwise adds the registry entry and deletes
                        // the task; disabled removes both.
                        if (_isRunWhenStart)
                        {
                            if (AutoStartTask)
                            {
                                torveNex.App.Utils.Utils.RunWhenStart(false, "torveNex", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
                                torveNex.App.Utils.Utils.AutoStartTaskScheduler("torveNexAutomaticStartTask", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"", "torveNex automatic start", "Contoso Ltd");
                            }
                            else
                            {
                                torveNex.App.Utils.Utils.RunWhenStart(true, "torveNex", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
                                torveNex.App.Utils.Utils.DeleteTaskScheduler("torveNexAutomaticStartTask");
                            }
                        }
                        else
                        {
                            torveNex.App.Utils.Utils.RunWhenStart(false, "torveNex", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
                            torveNex.App.Utils.Utils.DeleteTaskScheduler("torveNexAutomaticStartTask");
                        }
                    }
                    catch (Exception error)
                    {
                        _logger.Error(error.ToString());
                        // Restores the previous value and notifies, so the bound checkbox reverts
                        // before the user is shown the message.
                        _isRunWhenStart = !value;
                        OnPropertyChanged(nameof(IsRunWhenStart));
                        WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.Normal_MS0007, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Moves an active autostart from the scheduled task to the registry entry; when autostart
        /// is off nothing changes here. On failure the error is logged and a message shown, but no
        /// property is reverted.
        /// </summary>
        public void AutoStartRegChecked()
        {
            try
            {
                if (IsRunWhenStart)
                {
                    torveNex.App.Utils.Utils.RunWhenStart(true, "torveNex", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
                    torveNex.App.Utils.Utils.DeleteTaskScheduler("torveNexAutomaticStartTask");
                }
            }
            catch (Exception error)
            {
                _logger.Error(error.ToString());
                WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.Normal_MS0008, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None);
                return;
            }
        }

        /// <summary>
        /// The reverse switch: drop the registry entry, then create the scheduled task; it does
        /// nothing while autostart is off.
        /// </summary>
        public void AutoStartTaskChecked()
        {
            try
            {
                if (IsRunWhenStart)
                {
                    torveNex.App.Utils.Utils.RunWhenStart(false, "torveNex", System.Windows.Forms.Application.ExecutablePath);
                    torveNex.App.Utils.Utils.AutoStartTaskScheduler("torveNexAutomaticStartTask", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"", "torveNex automatic start", "Contoso Ltd");
                }
            }
            catch (Exception error)
            {
                _logger.Error(error.ToString());
                WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.Normal_MS0009, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None);
                return;
            }
        }

        /// <summary>
        /// This setter persists each real change at once; InitConfig writes the backing field
        /// directly, so loading the config does not trigger a save.
        /// </summary>
        public bool IsMinimizeAtStartup
        {
            get => isMinimizeAtStartup;
            set
            {
                if (isMinimizeAtStartup == value) return;
                isMinimizeAtStartup = value;
                NotifyOfPropertyChange("IsMinimizeAtStartup");

                _configManager.Config.IsMinimizeAtStartup = isMinimizeAtStartup;
                _configManager.SaveConfig();
            }
        }

        /// <summary>
        /// Only holds the choice; TempUnitChanged turns it into the stored unit code once the page
        /// is initialized.
        /// </summary>
        public bool IsFahrenheit
        {
            get => _isFahrenheit;
            set
            {
                if (_isFahrenheit == value) return;
                _isFahrenheit = value;
                OnPropertyChanged(nameof(IsFahrenheit));
            }
        }

        /// <summary>
        /// Index 0 and 1 are mapped to language codes by LanguageChanged and back by InitConfig.
        /// </summary>
        public int LanguageIndex
        {
            get => _languageIndex;
            set
            {
                if (_languageIndex == value) return;
                _languageIndex = value;
                OnPropertyChanged(nameof(LanguageIndex));
            }
        }

        /// <summary>
        /// The public setter saves the config on each real change; InitConfig assigns the private
        /// isLoadDRAM property instead, which notifies for this name without saving.
        /// </summary>
        public bool IsLoadDRAM
        {
            get => isLoadDRAM;
            set
            {
                if (IsLoadDRAM == value) return;
                isLoadDRAM = value;
                NotifyOfPropertyChange("IsLoadDRAM");
                _configManager.Config.IsLoadDRAM = isLoadDRAM;
                _configManager.SaveConfig();
            }
        }

        /// <summary>
        /// Set to true by LoadDRAMCkecked; nothing in this class resets it.
        /// </summary>
        public bool IsShowDRAMTip
        {
            get => _isShowDRAMTip;
            set
            {
                if (_isShowDRAMTip == value) return;
                _isShowDRAMTip = value;
                OnPropertyChanged(nameof(IsShowDRAMTip));
            }
        }
        /// <summary>
        /// Set once in the constructor when the LCD service reports at least one LCD3 device; it
        /// stays false if that query throws.
        /// </summary>
        public bool CanUpdateLCD3
        {
            get => _canUpdateLCD3;
            set
            {
                if (_canUpdateLCD3 == value) return;
                _canUpdateLCD3 = value;
                OnPropertyChanged(nameof(CanUpdateLCD3));
            }
        }

        /// <summary>
        /// Set once in the constructor when the LED service reports at least one device, otherwise
        /// left false.
        /// </summary>
        public bool CanUpdateLED
        {
            get => _canUpdateLED;
            set
            {
                if (_canUpdateLED == value) return;
                _canUpdateLED = value;
                OnPropertyChanged(nameof(CanUpdateLED));
            }
        }

        /// <summary>
        /// Child view model created once by the factory at the end of the constructor.
        /// </summary>
        public OSDSettingViewModel OSDSettingViewModel
        {
            get => _oSDSettingViewModel;
            private set
            {
                if (Equals(_oSDSettingViewModel, value)) return;
                _oSDSettingViewModel = value;
                OnPropertyChanged(nameof(OSDSettingViewModel));
            }
        }

        private IWindowManager _windowManager;
        /// <summary>
        /// Defaults to true, so the registry option starts selected before the constructor runs.
        /// </summary>
        private bool _autoStartReg = true;
        private bool _autoStartTask;
        private bool _isRunWhenStart;
        private bool isMinimizeAtStartup;
        private bool _isFahrenheit;
        private int _languageIndex;
        private bool _isShowDRAMTip;
        private bool _canUpdateLCD3 = false;
        private bool _canUpdateLED = false;
        private OSDSettingViewModel _oSDSettingViewModel;

        /// <summary>
        /// Created in the constructor for this type through the injected logger factory.
        /// </summary>
        private Castle.Core.Logging.ILogger _logger = null;
        private Castle.Core.Logging.ILoggerFactory _logFactory = null;
        private IConfigManager<NormalConfig> _configManager = null;
        private IConfigManager<RegConfig> _regConfigManager = null;
        private IServiceApi<Contracts.LED.ILEDAPIService> _ledServiceApi = null;
        private IServiceApi<Contracts.LCD.ILCDAPIService> _lcdServiceApi = null;
        private ILanguageManager _languageManager = null;
        private IUpdate _update = null;
        private IViewModelFactory _viewModelFactory = null;
        /// <summary>
        /// Dependencies are stored first so the later steps can log, read config and query the
        /// device services.
        /// </summary>
        public SettingViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, Castle.Core.Logging.ILoggerFactory logFactory, IConfigManager<NormalConfig> configManage, IConfigManager<RegConfig> regConfigManager, IServiceApi<Contracts.LED.ILEDAPIService> ledServiceApi, IServiceApi<Contracts.LCD.ILCDAPIService> lcdServiceApi, ILanguageManager languageManager, IUpdate update, IViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
            _regConfigManager = regConfigManager;
            _configManager = configManage;
            _ledServiceApi = ledServiceApi;
            _lcdServiceApi = lcdServiceApi;
            _logger = logFactory.Create(GetType());
            this._logFactory = logFactory;
            this._windowManager = windowManager;
            _languageManager = languageManager;
            _update = update;

            try
            {
                // The field is set directly because the IsRunWhenStart setter would ignore the
                // value before init and, after init, would rewrite the autostart entries. An
                // existing scheduled task counts as enabled; otherwise the registry is asked.
                // Errors leave autostart shown as off.
                if (torveNex.App.Utils.Utils.IsExistTaskScheduler("torveNexAutomaticStartTask"))
                {
                    _isRunWhenStart = true;
                    AutoStartTask = true;
                }
                else
                {
                    _isRunWhenStart = torveNex.App.Utils.Utils.IsRunWhenStart("torveNex");
                    AutoStartReg = true;
                }
            }
            catch (Exception error)
            {
            }

            // The single-argument Timer constructor starts with no due time, so the callback only
            // fires after WriteDataTimesSliderChanged arms it.
            Timer = new Timer(PageChangedTimerCallback);

            // The default of 30 days ago means a missing or unparsable stored date forces a check.
            // The '/' in the format stands for the culture's date separator, matching how dates
            // are written with ToString in OnViewLoaded.
            DateTime lastCheckUpdateTime = DateTime.Today.AddDays(-30);
            try
            {
                lastCheckUpdateTime = DateTime.ParseExact(_configManager.Config.LastCheckUpdateDate, "yyyy/MM/dd", CultureInfo.CurrentCulture);
            }
            catch (Exception error)
            {
            }

            // Checks when the last check is at least 5 days old: a date 10 days back plus 5 is
            // still before now, so the check runs; a date 2 days back plus 5 is 3 days ahead, so
            // it is skipped.
            if (lastCheckUpdateTime.AddDays(5) <= DateTime.Now)
            {
                Task.Run(() =>
                {
                    try
                    {
                        // The background check waits 10 seconds before calling CheckUpdate(false);
                        // any error is only logged.
                        Thread.Sleep(10000);
                        _logger.Info("自动检测更新");
                        update.CheckUpdate(false);
                    }
                    catch (Exception error)
                    {
                        _logger.Error(error.ToString());
                    }
                });
            }

            // This LCD3 update view model is kept and reused by both the automatic check and
            // UpdateLCD3, whereas the LED path creates a new view model each time.
            _fWUpdateViewModel = _viewModelFactory.CreateLCD3UpdateViewModel();
            try
            {
                // Device presence is probed only here; the update flags stay false when no device
                // is found or either service throws.
                if (_ledServiceApi.Service.GetDeviceInfos().Count > 0)
                    CanUpdateLED = true;
                if (_lcdServiceApi.Service.GetLCD3Infos().Count > 0)
                    CanUpdateLCD3 = true;
            }
            catch (Exception error)
            {
            }

            OSDSettingViewModel = _viewModelFactory.CreateOSDSettingViewModel();
        }

        /// <summary>
        /// Stylet calls this each time the view loads; the IsInited guard limits the config load
        /// and firmware check to the first time.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            if (!IsInited)
            {
                // InitConfig runs before IsInited is set, so the property changes it makes are
                // ignored by the guarded handlers and are not saved back.
                InitConfig();

                IsInited = true;

                Task.Run(() =>
                {
                    DateTime lastCheckUpdateTime = DateTime.Today.AddDays(-30);

                    try
                    {
                        lastCheckUpdateTime = DateTime.ParseExact(_configManager.Config.LastCheckLCDUpdateDate, "yyyy/MM/dd", CultureInfo.CurrentCulture);
                    }
                    catch (Exception error)
                    {
                    }

                    // Same 5-day rule as the app update check, with its own stored date. The new
                    // date is saved before checking, so a failed or declined check still waits 5
                    // days before the next one.
                    if (lastCheckUpdateTime.AddDays(5) <= DateTime.Now)
                    {
                        _configManager.Config.LastCheckLCDUpdateDate = DateTime.Today.ToString("yyyy/MM/dd");
                        _configManager.SaveConfig();

                        Thread.Sleep(5000);
                        bool ownsLCD3 = false;
                        try
                        {
                            // ownsLCD3 records whether this task took the flag, and finally clears
                            // it only then, so a manual UpdateLCD3 already running keeps its flag.
                            // The dialog is shown only when InitUpdate returns true, and
                            // OnUIThreadSync blocks this thread until the dialog closes.
                            if (!isUpdateLCD3)
                            {
                                isUpdateLCD3 = true;
                                ownsLCD3 = true;
                                if (_fWUpdateViewModel.InitUpdate())
                                {
                                    Execute.OnUIThreadSync(() =>
                                    {
                                        _windowManager.ShowDialog(_fWUpdateViewModel);
                                    });
                                }
                            }
                        }
                        catch (Exception error)
                        {
                            _logger.Error(error.ToString());
                        }
                        finally
                        {
                            if (ownsLCD3)
                                isUpdateLCD3 = false;
                        }

                        // After a 1-second pause the LED check follows the same pattern with a
                        // fresh view model, loaded before InitUpdate and unloaded in finally only
                        // if this task owned the flag.
                        Thread.Sleep(1000);
                        LEDUpdateViewModel ledUpdateViewModel = _viewModelFactory.CreateLEDUpdateViewModel();
                        bool ownsLED = false;
                        try
                        {
                            if (!isUpdateLED)
                            {
                                isUpdateLED = true;
                                ownsLED = true;
                                ledUpdateViewModel.Load();
                                if (ledUpdateViewModel.InitUpdate()) 
                                {
                                    Execute.OnUIThreadSync(() =>
                                    {
                                        _windowManager.ShowDialog(ledUpdateViewModel);
                                    });
                                }
                            }
                        }
                        catch (Exception error)
                        {
                            _logger.Error(error.ToString());
                        }
                        finally
                        {
                            if (ownsLED)
                            {
                                isUpdateLED = false;
                                ledUpdateViewModel.Unload();
                            }
                        }
                    }
                });
            }

        }

        /// <summary>
        /// Shared by UpdateLCD3 and the automatic check in OnViewLoaded; it is tested and set from
        /// both the UI thread and background tasks.
        /// </summary>
        private bool isUpdateLCD3 = false;
        /// <summary>
        /// Returns to the caller at the first await; the flag is cleared in finally only after the
        /// awaited task, which includes waiting for the dialog to close. Unlike the automatic path,
        /// the dialog is shown whatever InitUpdate returns.
        /// </summary>
        public async void UpdateLCD3()
        {
            if (isUpdateLCD3)
            {
                return;
            }
            isUpdateLCD3 = true;

            try
            {
                await Task.Run(() =>
                {
                    _fWUpdateViewModel.InitUpdate();

                    Execute.OnUIThreadSync(() =>
                    {
                        _windowManager.ShowDialog(_fWUpdateViewModel);

                    });

                });
            }
            catch (Exception error)
            {
                _logger.Error(error.ToString());
            }
            finally
            {
                isUpdateLCD3 = false;
            }
        }

        /// <summary>
        /// Set on the calling thread by UpdateLED and cleared by its background task after the
        /// dialog closes; the automatic check in OnViewLoaded uses it too.
        /// </summary>
        private bool isUpdateLED = false;

        private LCD3UpdateViewModel _fWUpdateViewModel;

        /// <summary>
        /// Creates a new LED update view model per call; the flag is set before the task starts, so
        /// a second click while one is running returns at once. Load, InitUpdate and the modal
        /// dialog run in order, and Unload runs in finally even when one of them throws.
        /// </summary>
        public void UpdateLED()
        {
            if (isUpdateLED)
                return;
            isUpdateLED = true;
            LEDUpdateViewModel ledUpdateViewModel =  _viewModelFactory.CreateLEDUpdateViewModel();
            Task.Run(() =>
            {
                try
                {
                    ledUpdateViewModel.Load();
                    ledUpdateViewModel.InitUpdate();
                    Execute.OnUIThreadSync(() => 
                    {
                        _windowManager.ShowDialog(ledUpdateViewModel);
                    });
                    
                }
                catch (Exception error)
                {
                    _logger.Error(error.ToString());
                }
                finally
                {
                    isUpdateLED = false;
                    ledUpdateViewModel.Unload();
                }
            });
        }


        /// <summary>
        /// Converts between the stored write data time and the slider value as 140 minus the input.
        /// Applying it twice gives back the input for values 0 to 140, so the same method serves
        /// both ways: a stored 40 shows as 100, and a slider at 100 is stored as 40.
        /// </summary>
        private uint transWriteDataTime(uint time)
        {
            return 140 - time;
        }

        /// <summary>
        /// Loads persisted options into the bound properties. Options whose setters save are
        /// assigned through their backing members and notified by hand, so loading writes nothing
        /// back.
        /// </summary>
        private void InitConfig()
        {
            isMinimizeAtStartup = _configManager.Config.IsMinimizeAtStartup;
            NotifyOfPropertyChange("IsMinimizeAtStartup");                    

            string language = _regConfigManager.Config.Language;
            // Only "en" selects index 1; any other value, null included, shows index 0, while the
            // raw stored string is still handed to the language manager.
            if (language == "en")
            {
                LanguageIndex = 1;
            }
            else
            {
                LanguageIndex = 0;
            }
            _languageManager.CurrentLanguage = language;

            // A stored unit of 1 means Fahrenheit; any other value shows as not Fahrenheit.
            IsFahrenheit = _configManager.Config.TempUnit == 1;

            isLoadDRAM = _configManager.Config.IsLoadDRAM;
            NotifyOfPropertyChange("IsLoadDRAM");

            Dictionary<evreNia_DeviceType, uint> writeDataTimes = _configManager.Config.WriteDataTimes;
            // A missing dictionary or device key leaves that slider at its current value, which is
            // 0 unless it was set earlier.
            if (writeDataTimes != null)
            {
                if (writeDataTimes.ContainsKey(evreNia_DeviceType.evreNia_DeviceType_GPU))
                {
                    WriteDataTimeGCard = transWriteDataTime(writeDataTimes[evreNia_DeviceType.evreNia_DeviceType_GPU]);
                }
                if (writeDataTimes.ContainsKey(evreNia_DeviceType.evreNia_DeviceType_MotherBoard))
                {
                    WriteDataTimeMBoard = transWriteDataTime(writeDataTimes[evreNia_DeviceType.evreNia_DeviceType_MotherBoard]);
                }
                if (writeDataTimes.ContainsKey(evreNia_DeviceType.evreNia_DeviceType_Memory))
                {
                    WriteDataTimeDRAM = transWriteDataTime(writeDataTimes[evreNia_DeviceType.evreNia_DeviceType_Memory]);
                }
                if (writeDataTimes.ContainsKey(evreNia_DeviceType.evreNia_DeviceType_Sata))
                {
                    WriteDataTimeSSD = transWriteDataTime(writeDataTimes[evreNia_DeviceType.evreNia_DeviceType_Sata]);
                }
            }
        }

        /// <summary>
        /// Maps index 1 to "en" and any other index to "zh-CN", applies it to the language manager
        /// and saves it through the second config manager.
        /// </summary>
        public void LanguageChanged()
        {
            if (!IsInited)
                return;
            string language = "zh-CN";

            if (LanguageIndex == 1)
            {
                language = "en";
            }
            else
            {
                language = "zh-CN";
            }

            _regConfigManager.Config.Language = language;
            _languageManager.CurrentLanguage = language;
            _regConfigManager.SaveConfig();
        }

        /// <summary>
        /// Stores 1 for Fahrenheit and 0 otherwise, then saves the config.
        /// </summary>
        public void TempUnitChanged()
        {
            if (!IsInited)
                return;

            if (IsFahrenheit)
            {
                _configManager.Config.TempUnit = 1;
            }
            else
            {
                _configManager.Config.TempUnit = 0;
            }
            _configManager.SaveConfig();
        }

        private bool _isLoadDRAM = true;
        /// <summary>
        /// Private counterpart of IsLoadDRAM that raises change notices for both names without
        /// touching the config.
        /// </summary>
        private bool isLoadDRAM
        {
            get => _isLoadDRAM;
            set
            {
                if (_isLoadDRAM == value) return;
                _isLoadDRAM = value;
                OnPropertyChanged(nameof(IsLoadDRAM));
                OnPropertyChanged(nameof(isLoadDRAM));
            }
        }

        /// <summary>
        /// Only raises the tip flag once initialized; the option itself is saved by the IsLoadDRAM
        /// setter.
        /// </summary>
        public void LoadDRAMCkecked()
        {
            if (!IsInited)
                return;
            IsShowDRAMTip = true;
        }

        /// <summary>
        /// Opens a new history dialog on each call; ShowDialog is modal.
        /// </summary>
        public void ShowHistory()
        {
            _windowManager.ShowDialog(new HistoryViewModel(_languageManager));
        }

        /// <summary>
        /// Runs on a thread-pool thread when the debounce timer fires. Each slider value is
        /// converted back, so a slider at 100 is stored as 40; the new dictionary replaces the
        /// stored one and is saved before the LED service is updated.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            Dictionary<evreNia_DeviceType, uint> writeDataTimes = new Dictionary<evreNia_DeviceType, uint>();
            writeDataTimes.Add(evreNia_DeviceType.evreNia_DeviceType_GPU, transWriteDataTime(WriteDataTimeGCard));
            writeDataTimes.Add(evreNia_DeviceType.evreNia_DeviceType_MotherBoard, transWriteDataTime(WriteDataTimeMBoard));
            writeDataTimes.Add(evreNia_DeviceType.evreNia_DeviceType_Memory, transWriteDataTime(WriteDataTimeDRAM));
            writeDataTimes.Add(evreNia_DeviceType.evreNia_DeviceType_Sata, transWriteDataTime(WriteDataTimeSSD));
            _configManager.Config.WriteDataTimes = writeDataTimes;
            _configManager.SaveConfig();

            try
            {
                if (_ledServiceApi != null)
                {
                    // The lock on the service object serializes these four calls with any other
                    // code that locks the same instance. A failure is only logged, and the config
                    // has already been saved by then.
                    lock (_ledServiceApi.Service)
                    {
                        _ledServiceApi.Service.SetWriteDataTime(evreNia_DeviceType.evreNia_DeviceType_GPU, transWriteDataTime(WriteDataTimeGCard));
                        _ledServiceApi.Service.SetWriteDataTime(evreNia_DeviceType.evreNia_DeviceType_MotherBoard, transWriteDataTime(WriteDataTimeMBoard));
                        _ledServiceApi.Service.SetWriteDataTime(evreNia_DeviceType.evreNia_DeviceType_Memory, transWriteDataTime(WriteDataTimeDRAM));
                        _ledServiceApi.Service.SetWriteDataTime(evreNia_DeviceType.evreNia_DeviceType_Sata, transWriteDataTime(WriteDataTimeSSD));
                    }
                }
            }
            catch (Exception error)
            {
                _logger.Error(error.ToString());
            }
        }

        private System.Threading.Timer Timer;

        /// <summary>
        /// Each of the four slider values is the converted form of a stored time; see
        /// transWriteDataTime.
        /// </summary>
        private uint _writeDataTimeGCard;
        public uint WriteDataTimeGCard
        {
            get => _writeDataTimeGCard;
            set
            {
                if (_writeDataTimeGCard == value) return;
                _writeDataTimeGCard = value;
                OnPropertyChanged(nameof(WriteDataTimeGCard));
            }
        }

        private uint _writeDataTimeMBoard;
        public uint WriteDataTimeMBoard
        {
            get => _writeDataTimeMBoard;
            set
            {
                if (_writeDataTimeMBoard == value) return;
                _writeDataTimeMBoard = value;
                OnPropertyChanged(nameof(WriteDataTimeMBoard));
            }
        }

        private uint _writeDataTimeDRAM;
        public uint WriteDataTimeDRAM
        {
            get => _writeDataTimeDRAM;
            set
            {
                if (_writeDataTimeDRAM == value) return;
                _writeDataTimeDRAM = value;
                OnPropertyChanged(nameof(WriteDataTimeDRAM));
            }
        }

        private uint _writeDataTimeSSD;
        public uint WriteDataTimeSSD
        {
            get => _writeDataTimeSSD;
            set
            {
                if (_writeDataTimeSSD == value) return;
                _writeDataTimeSSD = value;
                OnPropertyChanged(nameof(WriteDataTimeSSD));
            }
        }

        /// <summary>
        /// Each call resets the timer to fire once 500 ms later, with a period of -1 disabling
        /// repeats, so a slider drag saves only after 500 ms with no further change.
        /// </summary>
        public void WriteDataTimesSliderChanged()
        {
            if (!IsInited)
                return;

            Timer.Change(500, -1);
        }

        /// <summary>
        /// Runs the check on a thread-pool thread with true, where the constructor's automatic
        /// check passes false; exceptions thrown there are not observed here.
        /// </summary>
        public void CheckUpdate()
        {
            Task.Run(() => 
            {
                _update.CheckUpdate(true);
            });
                       
        }
    }
}
