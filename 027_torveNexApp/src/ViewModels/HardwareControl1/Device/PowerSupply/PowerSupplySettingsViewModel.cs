/*
 * Drives the settings page for one power supply. Device events (sensor samples, device info,
 * serial number, errors) are moved onto the UI thread and copied into bindable properties. The
 * user's temperature-source choice is saved to a per-device config file, and the user's fan-mode
 * choice is sent to the device. A shared _isLoading flag separates values pushed from the config
 * or the device from user edits, so that loaded values are not written back. Dispose detaches the
 * event handlers and disposes the device.
 */
using System;
using System.Collections.ObjectModel;
using Castle.Core.Logging;
using evreNia.Contracts.PowerSupply;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs.PowerSupply;
using torveNex.App.Views.HardwareControl1.Device.PowerSupply;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.PowerSupply
{
    public class PowerSupplySettingsViewModel : BaseDevice, IDisposable
    {
        private readonly nordeTiaDevice_PowerSupply _device;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly IConfigManager<PowerSupplyConfig> _fanConfigManager;
        private bool _isLoading;
        private bool _disposed;

        public PowerSupplySettingsViewModel(
            nordeTiaDevice_PowerSupply device,
            ILoggerFactory logFactory,
            IConfigManagerFactory configManagerFactory,
            IEventAggregator eventAggregator)
        {
            // Only device and configManagerFactory are null-checked; logFactory and
            // eventAggregator are used as given.
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _eventAggregator = eventAggregator;
            _logger = logFactory.Create(GetType());
            if (configManagerFactory == null)
                throw new ArgumentNullException(nameof(configManagerFactory));
            // The config path is built from a key derived from the device, so each key gets its
            // own PowerSupplyConfig file.
            _fanConfigManager = configManagerFactory.CreateConfigManager<PowerSupplyConfig>(
                SpecialPath.GetConfigPath<PowerSupplyConfig>(PowerSupplyFanConfigHelper.GetDeviceConfigKey(device)));
            // The config is initialized before TempSourceType is read below, so the read sees
            // initialized values.
            PowerSupplyFanConfigHelper.EnsureInitialized(_fanConfigManager.Config);

            // With _isLoading set, the CurPowerSupplyMode setter refreshes the temperature display
            // but does not save the value it was just given back to the config.
            _isLoading = true;
            CurPowerSupplyMode = (int)_fanConfigManager.Config.TempSourceType;
            _isLoading = false;

            // A config still at its defaults is saved once, so the file exists on disk from then
            // on.
            if (_fanConfigManager.IsDefaultConfig)
                _fanConfigManager.SaveConfig();

            DeviceType = DeviceType.PowerSupply;
            DisplayName = Language.PowerSupply_BS0001;
            Series = "nordeTia";
            Epithet = Language.PowerSupply_BS0001;
            IsSupportLED = false;
            IsGlobalLighting = false;


            // This must run before the event subscriptions and cached-info replay below, so
            // FanModeItems exists before any fan mode is reported.
            RebuildComboItems();

            _device.SensorDataReceived += OnSensorDataReceived;
            _device.DeviceInfoReceived += OnDeviceInfoReceived;
            _device.DeviceSnReceived += OnDeviceSnReceived;
            _device.ErrorOccurred += OnErrorOccurred;

            // The device's cached info and serial number are replayed here, so a view model
            // created after the device has already reported shows those values at once.
            if (_device.LastDeviceInfo != null)
            {
                ApplyDeviceInfo(_device.LastDeviceInfo);
            }

            if (!string.IsNullOrEmpty(_device.LastSerialNumber))
            {
                SerialNumberText = _device.LastSerialNumber;
                ProductIdentifyId = SerialNumberText;
                NotifyOfPropertyChange(nameof(SerialNumberText));
                NotifyOfPropertyChange(nameof(ProductIdentifyId));
            }

            if (_device.IsConnected)
            {
                // Fresh info requested here comes back through OnDeviceInfoReceived, which
                // overwrites whatever the cached replay set.
                _device.QueryDeviceInfo();
            }

            if (!string.IsNullOrEmpty(DisplayName))
            {
                // The message is published only when DisplayName is non-empty, and DisplayName at
                // this point is the model name from cached info if there was any.
                _eventAggregator.Publish(new ClientResInEventMessage
                {
                    Name = DisplayName,
                    clientResourceEnum = ClientResourceEnum.PowerSupplyImage
                });
            }
        }

        private ObservableCollection<string> _fanModeItems;
        public ObservableCollection<string> FanModeItems
        {
            get => _fanModeItems;
            private set
            {
                if (Equals(_fanModeItems, value))
                    return;
                _fanModeItems = value;
                OnPropertyChanged(nameof(FanModeItems));
            }
        }

        /// <summary>
        /// Replaces the five localized fan-mode labels. The selected index is written back to the
        /// field, not through CurFanMode, so no SetFanMode command reaches the device. The
        /// notification then lets the view reselect the same index.
        /// </summary>
        private void RebuildComboItems()
        {
            var prevFanIndex = _curFanMode;

            FanModeItems = new ObservableCollection<string>
            {
                Language.PowerSupply_BS0009,
                Language.PowerSupply_BS0010,
                Language.PowerSupply_BS0011,
                Language.PowerSupply_BS0012,
                Language.PowerSupply_BS0013
            };
            NotifyOfPropertyChange(nameof(FanModeItems));

            _curFanMode = prevFanIndex;
            NotifyOfPropertyChange(nameof(CurFanMode));
        }

        public nordeTiaDevice_PowerSupply Device => _device;

        private double _inputPower;
        public double InputPower
        {
            get => _inputPower;
            set
            {
                if (_inputPower == value)
                    return;
                _inputPower = value;
                OnPropertyChanged(nameof(InputPower));
            }
        }

        private double _inputVoltage;
        public double InputVoltage
        {
            get => _inputVoltage;
            set
            {
                if (_inputVoltage == value)
                    return;
                _inputVoltage = value;
                OnPropertyChanged(nameof(InputVoltage));
            }
        }

        private double _inputFrequency;
        public double InputFrequency
        {
            get => _inputFrequency;
            set
            {
                if (_inputFrequency == value)
                    return;
                _inputFrequency = value;
                OnPropertyChanged(nameof(InputFrequency));
            }
        }

        private double _voltageV3_3;
        public double Voltage_V3_3
        {
            get => _voltageV3_3;
            set
            {
                if (_voltageV3_3 == value)
                    return;
                _voltageV3_3 = value;
                OnPropertyChanged(nameof(Voltage_V3_3));
            }
        }

        private double _voltageV5;
        public double Voltage_V5
        {
            get => _voltageV5;
            set
            {
                if (_voltageV5 == value)
                    return;
                _voltageV5 = value;
                OnPropertyChanged(nameof(Voltage_V5));
            }
        }

        private double _voltageV12;
        public double Voltage_V12
        {
            get => _voltageV12;
            set
            {
                if (_voltageV12 == value)
                    return;
                _voltageV12 = value;
                OnPropertyChanged(nameof(Voltage_V12));
            }
        }

        private double _voltageV5Sb;
        public double Voltage_V5SB
        {
            get => _voltageV5Sb;
            set
            {
                if (_voltageV5Sb == value)
                    return;
                _voltageV5Sb = value;
                OnPropertyChanged(nameof(Voltage_V5SB));
            }
        }

        private double _powerSupplyTemp;
        public double PowerSupplyTemp
        {
            get => _powerSupplyTemp;
            set
            {
                if (_powerSupplyTemp == value)
                    return;
                _powerSupplyTemp = value;
                OnPropertyChanged(nameof(PowerSupplyTemp));
            }
        }

        private double _fanRpm;
        public double FanRPM
        {
            get => _fanRpm;
            set
            {
                if (_fanRpm == value)
                    return;
                _fanRpm = value;
                OnPropertyChanged(nameof(FanRPM));
            }
        }

        /// <summary>
        /// All three raw temperatures are kept so that switching the temperature source can
        /// redisplay a value without waiting for the next sample.
        /// </summary>
        private float _tempPfc;
        private float _tempSec;
        private float _tempAmb;

        private int _curPowerSupplyMode;
        /// <summary>
        /// The value is a temperature-source index that is cast to EnumPowerSupplyTempSource. It is
        /// saved to the config only when _isLoading is false, which means only when the user
        /// changes it.
        /// </summary>
        public int CurPowerSupplyMode
        {
            get { return _curPowerSupplyMode; }
            set
            {
                if (_curPowerSupplyMode == value)
                    return;
                if (!SetAndNotify(ref _curPowerSupplyMode, value))
                    return;
                RefreshTempDisplay();
                
                if (!_isLoading)
                {
                    _fanConfigManager.Config.TempSourceType = (EnumPowerSupplyTempSource)value;
                    _fanConfigManager.SaveConfig();
                }
                
                OnPropertyChanged(nameof(CurPowerSupplyMode));
            }
        }

        private int _curFanMode;
        /// <summary>
        /// An index into FanModeItems. A user change sends the matching fan mode to the device. A
        /// change made while _isLoading is set, such as the mode reported in a sensor sample, only
        /// updates the view. This keeps the device's own report from being echoed back to it as a
        /// command.
        /// </summary>
        public int CurFanMode
        {
            get { return _curFanMode; }
            set
            {
                if (_curFanMode == value)
                    return;
                if (!SetAndNotify(ref _curFanMode, value))
                    return;
                NotifyOfPropertyChange(nameof(IsSpeedAdjustVisible));
                

                if (!_isLoading)
                {
                    var mode = UiIndexToFanMode(value);
                    _device.SetFanMode(mode);
                }
                
                OnPropertyChanged(nameof(CurFanMode));
            }
        }

        /// <summary>
        /// Index 3 maps to EnumPowerSupplyFanMode.Speed in UiIndexToFanMode, so the speed adjuster
        /// shows only in that mode.
        /// </summary>
        public bool IsSpeedAdjustVisible => CurFanMode == 3;

        /// <summary>
        /// The field stays None, so the text shows "---", until device info supplies a level.
        /// Because it is a plain field, ApplyDeviceInfo and DeviceInfoUpdate raise the
        /// CertificateText notification themselves.
        /// </summary>
        private EnumPowerSupplyCertificate _certificateLevel = EnumPowerSupplyCertificate.None;

        public string CertificateText
        {
            get
            {
                return _certificateLevel switch
                {
                    EnumPowerSupplyCertificate.Bronze => Language.PowerSupply_BS0023,
                    EnumPowerSupplyCertificate.Silver => Language.PowerSupply_BS0024,
                    EnumPowerSupplyCertificate.Gold => Language.PowerSupply_BS0025,
                    EnumPowerSupplyCertificate.Platinum => Language.PowerSupply_BS0026,
                    EnumPowerSupplyCertificate.Titanium => Language.PowerSupply_BS0027,
                    EnumPowerSupplyCertificate.None => "---",
                    _ => "---"
                };
            }
        }

        private string _firmwareText = "---";
        public string FirmwareText
        {
            get => _firmwareText;
            set
            {
                if (string.Equals(_firmwareText, value, StringComparison.Ordinal))
                    return;
                _firmwareText = value;
                OnPropertyChanged(nameof(FirmwareText));
            }
        }

        private string _inputVoltageRangeText = "---";
        public string InputVoltageRangeText
        {
            get => _inputVoltageRangeText;
            set
            {
                if (string.Equals(_inputVoltageRangeText, value, StringComparison.Ordinal))
                    return;
                _inputVoltageRangeText = value;
                OnPropertyChanged(nameof(InputVoltageRangeText));
            }
        }

        private string _currentRangeText = "---";
        public string CurrentRangeText
        {
            get => _currentRangeText;
            set
            {
                if (string.Equals(_currentRangeText, value, StringComparison.Ordinal))
                    return;
                _currentRangeText = value;
                OnPropertyChanged(nameof(CurrentRangeText));
            }
        }

        private string _serialNumberText = "---";
        public string SerialNumberText
        {
            get => _serialNumberText;
            set
            {
                if (string.Equals(_serialNumberText, value, StringComparison.Ordinal))
                    return;
                _serialNumberText = value;
                OnPropertyChanged(nameof(SerialNumberText));
            }
        }

        /// <summary>
        /// Opens a modal fan-curve dialog that shares this device and this config manager, so
        /// settings changed in the dialog go to the same device and config file. The owner is set
        /// only when a main window exists and is visible. ShowDialog blocks until the dialog
        /// closes.
        /// </summary>
        public void OpenFanCurveCommand()
        {
            var curveViewModel = new PowerSupplyFanCtrlViewModel(
                _device,
                _fanConfigManager,
                _logger);
            var view = new PowerSupplyFanCtrlView
            {
                DataContext = curveViewModel
            };
            var mainWindow = System.Windows.Application.Current?.MainWindow;
            if (mainWindow != null && mainWindow.IsVisible)
                view.Owner = mainWindow;
            view.ShowDialog();
        }

        /// <summary>
        /// Device events are handled on the UI thread through Stylet's Execute.OnUIThread. A null
        /// event argument or a null Data value drops the sample.
        /// </summary>
        private void OnSensorDataReceived(object sender, PowerSupplySensorDataEventArgs e)
        {
            var data = e?.Data;
            if (data == null)
                return;
            
            Execute.OnUIThread(() =>
            {
                // _isLoading is raised for the whole update, so the CurFanMode assignment below
                // reflects the device's reported mode without calling SetFanMode.
                _isLoading = true;
                
                InputPower = data.AcInPower;
                InputVoltage = data.Vin;
                InputFrequency = data.VacFreq;
                Voltage_V3_3 = data.Volt3V3;
                Voltage_V5 = data.Volt5V;
                Voltage_V12 = data.Volt12V;
                Voltage_V5SB = data.Volt5VSb;
                FanRPM = data.FanRpm;
                
                _tempPfc = data.TempPfc;
                _tempSec = data.TempSec;
                _tempAmb = data.TempAmb;
                RefreshTempDisplay();
                
                // A reported mode outside the known values maps to index 1, the Auto entry.
                CurFanMode = FanModeToUiIndex((EnumPowerSupplyFanMode)data.FanMode);
                
                NotifyOfPropertyChange(nameof(InputPower));
                NotifyOfPropertyChange(nameof(InputVoltage));
                NotifyOfPropertyChange(nameof(InputFrequency));
                NotifyOfPropertyChange(nameof(Voltage_V3_3));
                NotifyOfPropertyChange(nameof(Voltage_V5));
                NotifyOfPropertyChange(nameof(Voltage_V12));
                NotifyOfPropertyChange(nameof(Voltage_V5SB));
                NotifyOfPropertyChange(nameof(FanRPM));
                
                _isLoading = false;
            });
        }

        private void OnDeviceInfoReceived(object sender, PowerSupplyDeviceInfoEventArgs e)
        {
            var info = e?.Info;
            if (info == null)
                return;

            Execute.OnUIThread(() =>
            {
                ApplyDeviceInfo(info);
            });
        }

        /// <summary>
        /// Copies device info into the view. A field that is empty or zero in the info keeps its
        /// current text, which starts as "---". For example, AcInMinVoltage 100 with AcInMaxVoltage
        /// 240 gives "100V~240V", and AcInMaxCurrent 10 with DcOutMaxCurrent 50 gives "10A/50A".
        /// Both the display name and the series take the model name when one is present.
        /// </summary>
        private void ApplyDeviceInfo(PowerSupplyDeviceInfo info)
        {
            if (info == null)
                return;

            if (!string.IsNullOrEmpty(info.Model))
            {
                DisplayName = info.Model;
                Series = info.Model;
            }

            _certificateLevel = info.CertificateLevel;

            // Unlike the range fields, the firmware text is reset to "---" when McuVersion is
            // empty.
            FirmwareText = string.IsNullOrEmpty(info.McuVersion) ? "---" : info.McuVersion;
            if (info.AcInMinVoltage > 0 || info.AcInMaxVoltage > 0)
            {
                InputVoltageRangeText = $"{info.AcInMinVoltage}V~{info.AcInMaxVoltage}V";
            }
            if (info.AcInMaxCurrent > 0 || info.DcOutMaxCurrent > 0)
            {
                CurrentRangeText = $"{info.AcInMaxCurrent}A/{info.DcOutMaxCurrent}A";
            }
            if (!string.IsNullOrEmpty(info.SerialNumber))
            {
                SerialNumberText = info.SerialNumber;
                ProductIdentifyId = info.SerialNumber;
            }

            NotifyOfPropertyChange(nameof(CertificateText));
            NotifyOfPropertyChange(nameof(FirmwareText));
            NotifyOfPropertyChange(nameof(InputVoltageRangeText));
            NotifyOfPropertyChange(nameof(CurrentRangeText));
            NotifyOfPropertyChange(nameof(SerialNumberText));
            NotifyOfPropertyChange(nameof(DisplayName));
            NotifyOfPropertyChange(nameof(ProductIdentifyId));
        }

        /// <summary>
        /// Rebuilding the labels and notifying CertificateText makes both re-read the Language
        /// strings, while the selected fan-mode index stays the same.
        /// </summary>
        public override void DeviceInfoUpdate()
        {
            RebuildComboItems();
            NotifyOfPropertyChange(nameof(CertificateText));
        }

        /// <summary>
        /// An empty or null serial number is ignored. Unlike ApplyDeviceInfo and the constructor,
        /// this updates only SerialNumberText and leaves ProductIdentifyId as it was.
        /// </summary>
        private void OnDeviceSnReceived(object sender, PowerSupplySerialNumberEventArgs e)
        {
            if (string.IsNullOrEmpty(e?.SerialNumber))
                return;

            Execute.OnUIThread(() =>
            {
                SerialNumberText = e.SerialNumber;
                NotifyOfPropertyChange(nameof(SerialNumberText));
            });
        }

        /// <summary>
        /// Device errors are only logged as warnings and never change the view.
        /// </summary>
        private void OnErrorOccurred(object sender, PowerSupplyErrorEventArgs e)
        {
            if (e == null)
                return;

            _logger.Warn(e.Message);
        }

        /// <summary>
        /// Picks which stored temperature to show from the selected source: Secondary and Ambient
        /// map to their readings, and any other value, including out-of-range indices, shows the
        /// PFC reading.
        /// </summary>
        private void RefreshTempDisplay()
        {
            switch ((EnumPowerSupplyTempSource)CurPowerSupplyMode)
            {
                case EnumPowerSupplyTempSource.Secondary:
                    PowerSupplyTemp = _tempSec;
                    break;
                case EnumPowerSupplyTempSource.Ambient:
                    PowerSupplyTemp = _tempAmb;
                    break;
                default:
                    PowerSupplyTemp = _tempPfc;
                    break;
            }
            NotifyOfPropertyChange(nameof(PowerSupplyTemp));
        }

        /// <summary>
        /// The index order must match the label order in RebuildComboItems. Any index outside 0 to
        /// 4, such as -1 when nothing is selected, falls back to Auto.
        /// </summary>
        private static EnumPowerSupplyFanMode UiIndexToFanMode(int uiIndex)
        {
            return uiIndex switch
            {
                0 => EnumPowerSupplyFanMode.Disable,
                1 => EnumPowerSupplyFanMode.Auto,
                2 => EnumPowerSupplyFanMode.Cool,
                3 => EnumPowerSupplyFanMode.Speed,
                4 => EnumPowerSupplyFanMode.Stop,
                _ => EnumPowerSupplyFanMode.Auto
            };
        }

        /// <summary>
        /// This is the inverse of UiIndexToFanMode, and an unrecognized mode falls back to index 1
        /// (Auto).
        /// </summary>
        private static int FanModeToUiIndex(EnumPowerSupplyFanMode mode)
        {
            return mode switch
            {
                EnumPowerSupplyFanMode.Disable => 0,
                EnumPowerSupplyFanMode.Auto => 1,
                EnumPowerSupplyFanMode.Cool => 2,
                EnumPowerSupplyFanMode.Speed => 3,
                EnumPowerSupplyFanMode.Stop => 4,
                _ => 1
            };
        }

        /// <summary>
        /// A second call does nothing because of _disposed. The handlers are detached before the
        /// device is disposed, so later device events no longer reach this view model. The view
        /// model disposes the device it was given, so that device instance is not usable
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            
            if (_device != null)
            {
                _device.SensorDataReceived -= OnSensorDataReceived;
                _device.DeviceInfoReceived -= OnDeviceInfoReceived;
                _device.DeviceSnReceived -= OnDeviceSnReceived;
                _device.ErrorOccurred -= OnErrorOccurred;
                _device.Dispose();
            }
        }
    }
}
