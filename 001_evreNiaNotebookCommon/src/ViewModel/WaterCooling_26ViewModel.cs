/*
 * Connects the notebook to a Bluetooth LE water-cooling unit through WaterCoolingBleService and
 * mirrors the service's state into bindable properties. The service's device, connection, status
 * and Bluetooth-state events each hand off to an Apply method through NotebookUiDispatcher.
 * Initialize must run first: it sets IsSupported, subscribes to power events and starts a
 * reconnect to the last saved MAC. Launch, resume and abnormal-flow reconnects share one
 * CancellationTokenSource, which is cancelled and replaced before each new attempt. Connection
 * changes also read and save the hyper-mode flag and may change the system mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using evreNia.Notebook.Common.Util;
using evreNia.Notebook.Common.WaterCooling;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Bluetooth;
using evreNia.Notebook.Contracts.WaterCooling;
using EnumFanMode = evreNia.Notebook.Contracts.WaterCooling.EnumFanMode;

namespace evreNia.Notebook.Common.ViewModel
{
    public class WaterCooling_26ViewModel : NotebookViewModelBase, IDisposable
    {
        /// <summary>
        /// Lets one suspend or resume handler run at a time, so a resume cannot reconnect while a
        /// suspend is still disconnecting.
        /// </summary>
        private readonly SemaphoreSlim _sleepResumeLock = new SemaphoreSlim(1, 1);

        private readonly INotebookAPI _notebookAPI;
        /// <summary>
        /// The same persister instance is passed to the BLE service and the curve view model, so
        /// all three read and write the same LastConnectMac, TrueFanMode and IsHyperMode values.
        /// </summary>
        private readonly ConfigPersister<WaterCooling_26Config> _config;
        public readonly WaterCoolingBleService _bleService;
        /// <summary>
        /// Cancels the current automatic reconnect. A cancelled source cannot be reused, so each
        /// new attempt first replaces it.
        /// </summary>
        private CancellationTokenSource _autoReconnectCts;

        #region Properties

        private bool _isSupported;
        private bool _isConnected;
        private bool _isBusy;
        private bool _isScanning;
        /// <summary>
        /// True while FanMode is being updated from a device status report, so the setter does not
        /// send that mode back to the device.
        /// </summary>
        private bool _isSyncingMode;
        private WaterCoolingDeviceItem _selectedDevice;
        private uint _fanDuty;
        private bool _isNormal = true;
        private float _fanRPM;
        private float _pumpLPM;
        private EnumFanMode _fanMode = EnumFanMode.BalanceMode;
        private bool _isBluetoothOn = true;
        private string _errorMessage = string.Empty;

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }


        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            private set
            {
                // Command availability depends on this flag, so CanExecute is re-queried only when
                // SetProperty reports a real change.
                if (SetProperty(ref _isConnected, value))
                {
                    ToggleConnectCommand?.RaiseCanExecuteChanged();
                    RescanCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (SetProperty(ref _isBusy, value))
                {
                    ToggleConnectCommand?.RaiseCanExecuteChanged();
                    RescanCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsScanning
        {
            get => _isScanning;
            private set => SetProperty(ref _isScanning, value);
        }

        /// <summary>
        /// Has no setter of its own; callers raise its change notification by hand after a
        /// reconnect attempt ends.
        /// </summary>
        public bool IsAutoReconnecting => _bleService?.IsAutoReconnecting ?? false;

        public bool IsBluetoothOn
        {
            get => _isBluetoothOn;
            private set => SetProperty(ref _isBluetoothOn, value);
        }

        public ObservableCollection<WaterCoolingDeviceItem> Devices { get; } =
            new ObservableCollection<WaterCoolingDeviceItem>();

        public WaterCoolingDeviceItem SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                // Choosing a device can enable the connect command, so its CanExecute is
                // refreshed.
                if (SetProperty(ref _selectedDevice, value))
                {
                    ToggleConnectCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        public uint FanDuty
        {
            get => _fanDuty;
            set => SetProperty(ref _fanDuty, value);
        }

        public bool IsNormal
        {
            get => _isNormal;
            set => SetProperty(ref _isNormal, value);
        }

        public float FanRPM
        {
            get => _fanRPM;
            set => SetProperty(ref _fanRPM, value);
        }

        public float PumpLPM
        {
            get => _pumpLPM;
            set => SetProperty(ref _pumpLPM, value);
        }

        public EnumFanMode FanMode
        {
            get => _fanMode;
            set
            {
                // Assigning the current mode again does nothing. A new mode is sent to the device
                // only while connected and not during a status sync; otherwise only the bound
                // value changes.
                if (!SetProperty(ref _fanMode, value))
                    return;

                if (_isSyncingMode || !IsConnected)
                    return;

                // The task is not awaited, so the setter returns at once while ApplyFanModeAsync
                // marks the view model busy until the device call finishes.
                ApplyFanModeAsync(value);
            }
        }

        public CustomWaterCoolingCurveViewModel CustomCurveViewModel { get; }

        public AsyncRelayCommand ToggleConnectCommand { get; }
        public AsyncRelayCommand RescanCommand { get; }

        public bool IsDebug => _bleService?.IsDebug ?? false;

        public AutoControlTelemetryRecorder TelemetryRecorder => _bleService?.TelemetryRecorder;

        public WaterCooling_26ViewModel(INotebookAPI notebookAPI)
        {
            _notebookAPI = notebookAPI;
            // Settings are saved in WaterCooling_26Config.json.
            _config = new ConfigPersister<WaterCooling_26Config>("WaterCooling_26Config.json");
            _bleService = new WaterCoolingBleService(_config, _notebookAPI);
            CustomCurveViewModel = new CustomWaterCoolingCurveViewModel(_config, _bleService);
            // Connect/disconnect needs the view model to be idle and either connected (so it can
            // disconnect) or to have a device selected. Rescan needs it to be idle and
            // disconnected.
            ToggleConnectCommand = new AsyncRelayCommand(
                OnToggleConnectAsync,
                () => !IsBusy && (IsConnected || SelectedDevice != null));
            RescanCommand = new AsyncRelayCommand(
                OnRescanAsync, () => !IsBusy && !IsConnected);
            _bleService.DevicesChanged += BleService_DevicesChanged;
            _bleService.ConnectionStateChanged += BleService_ConnectionStateChanged;
            _bleService.StatusUpdated += BleService_StatusUpdated;
            _bleService.BluetoothStateChanged += BleService_BluetoothStateChanged;
            // The Bluetooth state is read once without awaiting. Later changes arrive through
            // BluetoothStateChanged.
            _ = RefreshBluetoothStateAsync();

            // If the system is already in HyperSys at startup, the hyper flag is saved as true and
            // the system mode is set to EnumSysMode.Mode, but only when the sys-mode view model
            // supports it.
            if (_notebookAPI is ISysModeControl mode && mode.GetSysMode() == EnumSysMode.HyperSys)
            {
                _config.Set((c, v) => c.IsHyperMode = v, true);
                _config.Save();
                if (NotebookManager.Instance.SysModeViewModel.IsSupported)
                {
                    NotebookManager.Instance.SysModeViewModel.SysMode = EnumSysMode.Mode;
                }
            }
        }

        #endregion

        #region Public Methods

        public void Initialize(NotebookCapabilities capabilities)
        {
            // A null capabilities object counts as unsupported. In that case no power subscription
            // or reconnect is set up.
            IsSupported = (capabilities != null) && capabilities.IsSupportWaterCooling_26;
            if (!IsSupported)
                return;

            if (_notebookAPI?.PowerControl != null)
                _notebookAPI.PowerControl.OnPowerStateChanged += OnPowerStateChanged;

            // Calling Initialize again cancels any reconnect left from an earlier call before a
            // new one starts.
            _autoReconnectCts?.Cancel();
            _autoReconnectCts?.Dispose();
            _autoReconnectCts = new CancellationTokenSource();

            // An empty saved MAC means no device has been connected before, so no launch reconnect
            // is attempted.
            var lastMac = _config.Get(c => c.LastConnectMac, (c, v) => c.LastConnectMac = v, string.Empty);
            if (!string.IsNullOrEmpty(lastMac))
                _ = StartAutoReconnectOnLaunchAsync(lastMac);
        }

        private async Task StartAutoReconnectOnLaunchAsync(string mac)
        {
            try
            {
                // Passes a three-minute window and a three-second retry interval. Cancellation
                // through the shared token ends the attempt quietly.
                await _bleService.TryAutoReconnectByMacAsync(
                    mac,
                    TimeSpan.FromMinutes(3),
                    TimeSpan.FromSeconds(3),
                    _autoReconnectCts.Token);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Runs whether the attempt connected, failed or was cancelled, so the bound flags
                // end up matching the service.
                NotebookUiDispatcher.BeginInvoke(() =>
                {
                    IsConnected = _bleService.IsConnected;
                    IsScanning = _bleService.IsScanning;
                    OnPropertyChanged(nameof(IsAutoReconnecting));
                });
            }
        }

        /// <summary>
        /// Stops both the pending reconnect and any running scan. The token source is left
        /// cancelled, so any later reconnect must create a new one first.
        /// </summary>
        private void CancelAutoReconnect()
        {
            _autoReconnectCts?.Cancel();
            _bleService.StopScan();
        }

        #endregion

        #region Commands

        public async Task OnToggleConnectAsync()
        {
            if (!IsSupported)
                return;

            // A manual connect or disconnect overrides any automatic reconnect that is still
            // running.
            CancelAutoReconnect();
            try
            {
                NotebookUiDispatcher.Invoke(() => IsBusy = true);
                await _bleService.ToggleConnectAsync(SelectedDevice);
            }
            finally
            {
                // IsBusy is read back from the service rather than set to false, so it stays true
                // while the service is still working.
                NotebookUiDispatcher.BeginInvoke(() => IsBusy = _bleService.IsBusy);
            }
        }

        private async Task OnRescanAsync()
        {
            if (!IsSupported || IsConnected)
                return;

            CancelAutoReconnect();
            // The cancelled source is replaced so a later reconnect gets a live token.
            _autoReconnectCts?.Dispose();
            _autoReconnectCts = new CancellationTokenSource();

            try
            {
                NotebookUiDispatcher.Invoke(() => IsBusy = true);
                // Clears stale devices before the scan. The service's DevicesChanged event fills
                // the list again.
                NotebookUiDispatcher.Invoke(() => Devices.Clear());
                await _bleService.RescanAsync();
                NotebookUiDispatcher.BeginInvoke(() => IsScanning = _bleService.IsScanning);
            }
            finally
            {
                NotebookUiDispatcher.BeginInvoke(() => IsBusy = _bleService.IsBusy);
            }
        }

        /// <summary>
        /// 异常流程下：断开后按记录的 MAC 重连蓝牙。
        /// </summary>
        public async Task<bool> ReconnectOnAbnormalFlowAsync()
        {
            CancelAutoReconnect();

            var mac = _config.Get(c => c.LastConnectMac, (c, v) => c.LastConnectMac = v, string.Empty);
            // If no MAC is saved, the selected device's MAC is used instead. If neither exists,
            // the method returns false without disconnecting.
            if (string.IsNullOrEmpty(mac) && SelectedDevice != null)
                mac = SelectedDevice.MacAddress;

            if (string.IsNullOrEmpty(mac))
                return false;

            _autoReconnectCts?.Cancel();
            _autoReconnectCts?.Dispose();
            _autoReconnectCts = new CancellationTokenSource();

            try
            {
                NotebookUiDispatcher.Invoke(() => IsBusy = true);
                // 先断开本地蓝牙服务，再按 MAC 重连
                await _bleService.DisconnectAsync();
                // Uses a one-second retry interval instead of the three seconds used at launch.
                return await _bleService.TryAutoReconnectByMacAsync(
                    mac,
                    TimeSpan.FromMinutes(3),
                    TimeSpan.FromSeconds(1),
                    _autoReconnectCts.Token);
            }
            catch (OperationCanceledException)
            {
                // Cancellation, for example by a manual connect, a rescan or Dispose, is reported
                // as a failed reconnect.
                return false;
            }
            finally
            {
                NotebookUiDispatcher.BeginInvoke(() =>
                {
                    IsConnected = _bleService.IsConnected;
                    IsScanning = _bleService.IsScanning;
                    IsBusy = _bleService.IsBusy;
                    OnPropertyChanged(nameof(IsAutoReconnecting));
                });
            }
        }

        /// <summary>断开蓝牙，不会触发自动重连</summary>
        public async Task DisconnectOnAbnormalFlowAsync()
        {
            if (!IsSupported || !IsConnected)
                return;

            // Cancelling first stops an automatic reconnect from reopening the link that is about
            // to be closed.
            CancelAutoReconnect();
            try
            {
                NotebookUiDispatcher.Invoke(() => IsBusy = true);
                await _bleService.DisconnectAsync();
            }
            finally
            {
                NotebookUiDispatcher.BeginInvoke(() => IsBusy = _bleService.IsBusy);
            }
        }

        private async Task ApplyFanModeAsync(EnumFanMode mode)
        {
            try
            {
                NotebookUiDispatcher.Invoke(() => IsBusy = true);
                await _bleService.SetFanModeAsync(mode);
                // Once the device has taken the mode, FanDuty shows the duty that
                // WaterCoolingStatusParser maps to it. A later status report with a positive duty
                // replaces it.
                var mapped = WaterCoolingStatusParser.MapFanMode(mode);
                NotebookUiDispatcher.BeginInvoke(() => FanDuty = mapped.Duty);
            }
            finally
            {
                NotebookUiDispatcher.BeginInvoke(() => IsBusy = _bleService.IsBusy);
            }
        }

        #endregion

        #region Event Handlers

        private void BleService_DevicesChanged(
            object sender,
            IReadOnlyList<WaterCoolingDeviceItem> devices)
        {
            // Devices is bound to the UI, so the update goes through NotebookUiDispatcher.
            NotebookUiDispatcher.BeginInvoke(() => ApplyDevicesChanged(devices));
        }

        private void ApplyDevicesChanged(IReadOnlyList<WaterCoolingDeviceItem> devices)
        {
            // The list is rebuilt from the full snapshot each time. A null snapshot just empties
            // it.
            Devices.Clear();
            if (devices != null)
            {
                foreach (var device in devices)
                    Devices.Add(device);
            }

            // A device is picked automatically only when none is selected. The pick is the device
            // whose MAC matches the saved one, compared case-insensitively, so a lowercase saved
            // address still matches the same address in uppercase; if none matches, the first
            // device is used.
            if (SelectedDevice == null && Devices.Count > 0)
            {
                var lastMac = _config.Get(c => c.LastConnectMac, (c, v) => c.LastConnectMac = v, string.Empty);
                SelectedDevice = Devices.FirstOrDefault(d =>
                    string.Equals(d.MacAddress, lastMac, StringComparison.OrdinalIgnoreCase))
                    ?? Devices[0];
            }
        }

        private void BleService_ConnectionStateChanged(object sender, bool connected)
        {
            NotebookUiDispatcher.BeginInvoke(() => ApplyConnectionStateChanged(connected));
        }

        private void ApplyConnectionStateChanged(bool connected)
        {
            IsConnected = connected;
            IsScanning = _bleService.IsScanning;

            // On disconnect, the hyper flag records whether the system was in HyperSys at that
            // moment. If it was, the system mode is also set to Mode.
            if (!connected)
            {
                if (_notebookAPI is ISysModeControl mode)
                {                    
                    if (mode.GetSysMode() == EnumSysMode.HyperSys)
                    {
                        _config.Set((c, v) => c.IsHyperMode = v, true);
                        _config.Save();
                        if (NotebookManager.Instance.SysModeViewModel.IsSupported)
                        {
                            NotebookManager.Instance.SysModeViewModel.SysMode = EnumSysMode.Mode;
                        }
                    }
                    else
                    {
                        _config.Set((c, v) => c.IsHyperMode = v, false);
                        _config.Save();
                    }
                }
            }
            else
            {
                // On connect, the mode saved as TrueFanMode (CustomMode if none) is restored,
                // reported to the service for auto control, and sent to the device without
                // awaiting. The field is written directly so the FanMode setter does not send the
                // mode a second time.
                _fanMode = _config.Get(c => c.TrueFanMode, (c, v) => c.TrueFanMode = v, EnumFanMode.CustomMode).Value;
                _bleService.NotifyFanModeForAutoControl(_fanMode);
                ApplyFanModeAsync(_fanMode);
                OnPropertyChanged(nameof(FanMode));
                // HyperSys is applied when the saved flag is true (true by default) or when no MAC
                // has been saved yet. The flag is then saved as true.
                var isHyper = _config.Get(c => c.IsHyperMode, (c, v) => c.IsHyperMode = v, true);
                var needInitHyper = string.IsNullOrEmpty(_config.Get(c => c.LastConnectMac,
                    (c, v) => c.LastConnectMac = string.Empty, string.Empty));
                if ((isHyper || needInitHyper) && _notebookAPI is ISysModeControl)
                {
                    if (NotebookManager.Instance.SysModeViewModel.IsSupported)
                    {
                        NotebookManager.Instance.SysModeViewModel.SysMode = EnumSysMode.HyperSys;
                    }
                    _config.Set((c, v) => c.IsHyperMode = v, true);
                    _config.Save();
                }
            }
        }

        private void BleService_StatusUpdated(object sender, WaterCoolingStatusSnapshot snapshot)
        {
            NotebookUiDispatcher.BeginInvoke(() => ApplyStatusUpdated(snapshot));
        }

        private void ApplyStatusUpdated(WaterCoolingStatusSnapshot snapshot)
        {
            if (snapshot == null)
                return;

            // A negative RPM is ignored and the last value kept. A duty of zero or less is also
            // ignored, so FanDuty only changes on a positive reading.
            if (snapshot.FanRpm >= 0)
                FanRPM = snapshot.FanRpm;

            if (snapshot.FanDuty > 0)
                FanDuty = snapshot.FanDuty;

            PumpLPM = snapshot.PumpLpm;
            IsNormal = snapshot.IsPumpNormal;
            if (!IsNormal)
                OnPropertyChanged(nameof(IsNormal));
            // The curve view model gets the raw duty, even when it is zero, along with the
            // service's last pump PWM duty.
            CustomCurveViewModel.UpdateStatus(snapshot.InletTemp, snapshot.OutletTemp, snapshot.FanDuty, _bleService.LastPumpPwmDuty);

            if (snapshot.FanMode.HasValue)
            {
                // _fanMode is set directly, and the flag is held during the notification, so a
                // write back through the FanMode setter at that time is not sent to the device.
                _isSyncingMode = true;
                _fanMode = snapshot.FanMode.Value;
                OnPropertyChanged(nameof(FanMode));
                _isSyncingMode = false;
            }
        }

        private async Task RefreshBluetoothStateAsync()
        {
            try
            {
                // Any failure is ignored, which leaves IsBluetoothOn at its default of true.
                var state = await _bleService.IsBluetoothEnabledAsync();
                NotebookUiDispatcher.BeginInvoke(() => ApplyBluetoothState(state));
            }
            catch (Exception)
            {
            }
        }

        private void BleService_BluetoothStateChanged(object sender, EnumBTState state)
        {
            NotebookUiDispatcher.BeginInvoke(() =>
            {
                ApplyBluetoothState(state);
                // Connection and scan flags are read again from the service along with the radio
                // state, so they stay consistent after Bluetooth turns off or on.
                IsConnected = _bleService.IsConnected;
                IsScanning = _bleService.IsScanning;
                OnPropertyChanged(nameof(IsAutoReconnecting));
            });
        }

        private void ApplyBluetoothState(EnumBTState state)
        {
            // Any state other than On counts as off.
            IsBluetoothOn = state == EnumBTState.On;
        }

        /// <summary>
        /// Every exception inside the try is caught, because an async void handler has no caller to
        /// receive it.
        /// </summary>
        private async void OnPowerStateChanged(object sender, PowerChangedEventArgs e)
        {
            if (!IsSupported || e == null)
                return;

            // If the lock is not free within 30 seconds, this power event is dropped rather than
            // queued.
            if (!await _sleepResumeLock.WaitAsync(30_000))
                return;

            try
            {
                if (e.Event == EnumPowerEvent.Suspend)
                {
                    // Before sleep, the pairing record is cleared and the link is dropped. The
                    // flags are then set to false directly instead of being read from the service.
                    await _bleService.ClearPairingRecordAsync();
                    await _bleService.DisconnectAsync();
                    NotebookUiDispatcher.BeginInvoke(() =>
                    {
                        IsConnected = false;
                        IsScanning = false;
                    });
                }
                else if (e.Event == EnumPowerEvent.Resume)
                {
                    // The resume reconnect runs while the lock is held. A suspend that arrives
                    // during it waits up to 30 seconds and is then dropped.
                    _autoReconnectCts?.Cancel();
                    _autoReconnectCts?.Dispose();
                    _autoReconnectCts = new CancellationTokenSource();

                    var mac = _config.Get(c => c.LastConnectMac, (c, v) => c.LastConnectMac = v, string.Empty);
                    if (!string.IsNullOrEmpty(mac))
                    {
                        await _bleService.TryAutoReconnectByMacAsync(
                            mac,
                            TimeSpan.FromMinutes(3),
                            TimeSpan.FromSeconds(1),
                            _autoReconnectCts.Token);
                    }

                    NotebookUiDispatcher.BeginInvoke(() =>
                    {
                        IsConnected = _bleService.IsConnected;
                        IsScanning = _bleService.IsScanning;
                    });
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Released in finally so that a failed suspend or resume does not block later
                // power events.
                _sleepResumeLock.Release();
            }
        }

        #endregion

        /// <summary>
        /// Cancels reconnects and scanning, then unhooks every event this object subscribed to so
        /// neither source calls back into it. Only after that are the service and the lock
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            CancelAutoReconnect();
            _autoReconnectCts?.Dispose();
            _autoReconnectCts = null;

            if (_notebookAPI?.PowerControl != null)
                _notebookAPI.PowerControl.OnPowerStateChanged -= OnPowerStateChanged;

            _bleService.DevicesChanged -= BleService_DevicesChanged;
            _bleService.ConnectionStateChanged -= BleService_ConnectionStateChanged;
            _bleService.StatusUpdated -= BleService_StatusUpdated;
            _bleService.BluetoothStateChanged -= BleService_BluetoothStateChanged;
            _bleService.Dispose();
            _sleepResumeLock.Dispose();
        }

        /// <summary>
        /// Passes the CPU and GPU temperatures straight on to the custom curve view model.
        /// </summary>
        public void RefreshhardwareMonitorInfo(uint cpuTemp, uint gpuTemp)
        {
            CustomCurveViewModel?.RefreshhardwareMonitorInfo(cpuTemp, gpuTemp);
        }
    }
}
