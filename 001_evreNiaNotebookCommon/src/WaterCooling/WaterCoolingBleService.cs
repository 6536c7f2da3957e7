/*
 * Connects to a BLE water cooling unit, reads its status and drives its fan and pump duties. The
 * system Bluetooth state watch, scanning, manual connect and MAC-based auto reconnect all lead
 * into ConnectInternalAsync. That method matches the advertisement to a product, opens the GATT
 * link, builds a protocol and queries initial status. Device reports and status queries pass
 * through ApplyParsedStatus, which updates temperatures, feeds the SoftwareAutoController and
 * raises StatusUpdated. The controller's decisions come back through OnAutoControllerSetSpeed as
 * protocol writes. The current device, matcher and protocol are set together on connect and
 * cleared together on disconnect, and SetConnected starts or stops auto control on each
 * transition.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using evreNia.Notebook.Common.Util;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Bluetooth;
using evreNia.Notebook.Contracts.Bluetooth.WaterCooling;
using evreNia.Notebook.Contracts.WaterCooling;
using EnumFanMode = evreNia.Notebook.Contracts.WaterCooling.EnumFanMode;

namespace evreNia.Notebook.Common.WaterCooling
{
    /// <summary>
    /// Holds one current device, matcher and protocol at a time, plus a locked list of every device
    /// seen while scanning; two zero-wait semaphores keep reconnects and connects from overlapping.
    /// </summary>
    public sealed class WaterCoolingBleService : IDisposable
    {
        /// <summary>
        /// Pause before an auto reconnect looks at the device list, used when the caller passes no
        /// readyDelay.
        /// </summary>
        private static readonly TimeSpan DefaultReadyDelay = TimeSpan.FromSeconds(0.5);
        /// <summary>
        /// How long TryReconnectAsync keeps a scan running while it waits for the persisted MAC to
        /// advertise.
        /// </summary>
        private static readonly TimeSpan DefaultScanTimeout = TimeSpan.FromMinutes(3);
        /// <summary>
        /// Upper bound on how long DisconnectForSleepAsync waits for the sleep disconnect before it
        /// clears state anyway.
        /// </summary>
        private static readonly TimeSpan SleepDisconnectTimeout = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Most paths reach this with ?. but LoadAutoCurvesFromConfig and the system mode branch of
        /// Dispose use it directly, so those paths need a non-null persister.
        /// </summary>
        private readonly ConfigPersister<WaterCooling_26Config> _config;
        private readonly INotebookAPI _notebookAPI;
        private readonly WaterCoolingBleLoader _loader = new WaterCoolingBleLoader();
        /// <summary>
        /// Written by the scanner callback and read by UI callers, so every access goes through
        /// _deviceLock.
        /// </summary>
        private readonly List<WaterCoolingDeviceItem> _devices = new List<WaterCoolingDeviceItem>();
        private readonly object _deviceLock = new object();
        /// <summary>
        /// Allows one auto reconnect at a time; it is taken with a zero timeout, so a second caller
        /// gets false instead of queueing.
        /// </summary>
        private readonly SemaphoreSlim _reconnectLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Serializes ConnectInternalAsync with a zero-timeout try, so a connect that overlaps
        /// another returns false at once.
        /// </summary>
        private readonly SemaphoreSlim _connectLock = new SemaphoreSlim(1, 1);

        private IBleScanner _scanner;
        /// <summary>
        /// These three fields are assigned together on a successful connect and cleared together by
        /// CleanupConnection and both disconnect paths.
        /// </summary>
        private IBluetoothDevice _currentDevice;
        private IBleProductMatcher _currentMatcher;
        private IWaterCoolingProtocol _protocol;
        /// <summary>
        /// In-memory copy of the persisted MAC; GetPersistedMac prefers it over the config.
        /// </summary>
        private string _lastConnectedMac;
        private readonly bool _isDebug;
        /// <summary>
        /// Non-null only while TryAutoReconnectByMacAsync runs; Scanner_DeviceDiscovered starts a
        /// connect when an advertisement carries this MAC.
        /// </summary>
        private string _autoReconnectTargetMac;
        /// <summary>
        /// 0 or 1, changed only with Interlocked, so at most one discovery-triggered connect runs
        /// for the target at once.
        /// </summary>
        private int _autoConnectInProgress;

        private bool _disposed;
        private bool _isScanning;
        private bool _isConnected;
        private bool _isBusy;
        private bool _isAutoReconnecting;
        /// <summary>
        /// Last duties sent to the device; the fan duty also fills in snapshots whose reported duty
        /// is 0.
        /// </summary>
        private byte _currentFanDuty;
        private byte _currentPumpDuty;
        private Logger _debugLogger;

        private SoftwareAutoController _autoController;
        /// <summary>
        /// Raised while the controller is being disposed, so a failure callback fired during
        /// disposal does not force full speed.
        /// </summary>
        private bool _autoControlStopping;
        /// <summary>
        /// Decides whether controller fan decisions are sent and whether the fan curve is loaded;
        /// the pump curve is loaded either way.
        /// </summary>
        private bool _isFanAutoMode;
        /// <summary>
        /// Passed to the controller only in debug mode.
        /// </summary>
        public AutoControlTelemetryRecorder TelemetryRecorder { get; } = new AutoControlTelemetryRecorder(300);

        private IDisposable _bluetoothStateWatch;
        /// <summary>
        /// True for the whole of ConnectInternalAsync, so a Disconnected event raised while the
        /// link is still being set up is ignored.
        /// </summary>
        private bool _isConnecting;

        /// <summary>
        /// Last positive readings; a snapshot with 0 or a negative value leaves the stored
        /// temperature unchanged.
        /// </summary>
        public float InletTemp { get; private set; }
        public float OutletTemp { get; private set; }

        /// <summary>
        /// DevicesChanged receives a copy of the list, so handlers can keep it without holding the
        /// lock.
        /// </summary>
        public event EventHandler<IReadOnlyList<WaterCoolingDeviceItem>> DevicesChanged;
        public event EventHandler<bool> ConnectionStateChanged;
        public event EventHandler<WaterCoolingStatusSnapshot> StatusUpdated;
        public event EventHandler<EnumBTState> BluetoothStateChanged;

        /// <summary>
        /// Loads the last MAC and the debug flag, creates the debug logger only in debug mode, then
        /// starts the Bluetooth state watch.
        /// </summary>
        public WaterCoolingBleService(ConfigPersister<WaterCooling_26Config> config, INotebookAPI notebookAPI)
        {
            _config = config;
            _notebookAPI = notebookAPI;
            // A null config or a missing value leaves the cached MAC as an empty string, which
            // every later check treats as none.
            _lastConnectedMac = _config?.Get(c => c.LastConnectMac, (c, v) => c.LastConnectMac = v, string.Empty) ?? string.Empty;
            _isDebug = Const.CommonConfig.Value.Get(c => c.IsDebug, (c, v) => c.IsDebug = v, false);
            if (_isDebug)
            {
                _debugLogger = new Logger("", $"WaterCooling_Debug_{DateTime.Now:yyyyMMdd}");
            }
            // Not awaited: the constructor returns before the subscription exists, and failures
            // are only logged inside the method.
            StartBluetoothStateWatchAsync();
        }

        /// <summary>
        /// Disposes any earlier subscription before making a new one, so repeated calls keep a
        /// single handler attached.
        /// </summary>
        private async Task StartBluetoothStateWatchAsync()
        {
            try
            {
                _bluetoothStateWatch?.Dispose();
                _bluetoothStateWatch = await _loader.WatchBluetoothStateAsync(OnSystemBluetoothStateChanged);
            }
            catch (Exception ex)
            {
                LogError("订阅系统蓝牙状态失败", ex);
                return;
            }
        }

        /// <summary>
        /// Forwards every adapter state to listeners; any state other than Ready tears down
        /// scanning and the link, and Ready with a known MAC starts a reconnect.
        /// </summary>
        private void OnSystemBluetoothStateChanged(EnumBTState state)
        {
            LogInfo($"系统蓝牙状态变更: {state}");
            BluetoothStateChanged?.Invoke(this, state);
            if (state != EnumBTState.Ready)
            {
                StopScan();
                // Not awaited; with no current device DisconnectAsync only makes sure the reported
                // state is false.
                DisconnectAsync();
                return;
            }

            // The reconnect task is not awaited; TryAutoReconnectByMacAsync itself refuses to run
            // when one is already in progress.
            if (!string.IsNullOrWhiteSpace(GetPersistedMac()) && !IsConnected && !_disposed)
            {
                TryReconnectAsync();
            }
        }

        /// <summary>
        /// Returns the adapter state rather than a bool; callers compare it with EnumBTState.Ready.
        /// </summary>
        public async Task<EnumBTState> IsBluetoothEnabledAsync()
        {
            ThrowIfDisposed();
            return await _loader.GetBluetoothStateAsync();
        }

        public bool IsScanning
        {
            get => _isScanning;
            private set => _isScanning = value;
        }

        public bool IsConnected
        {
            get => _isConnected;
            private set => _isConnected = value;
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set => _isBusy = value;
        }
        /// <summary>
        /// Widens the last pump duty sent by the auto controller; it reads 0 until the controller
        /// has sent one.
        /// </summary>
        public uint LastPumpPwmDuty => _currentPumpDuty;
        public bool IsAutoReconnecting
        {
            get => _isAutoReconnecting;
            private set => _isAutoReconnecting = value;
        }

        public bool IsDebug => _isDebug;

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while discovery keeps
        /// adding entries.
        /// </summary>
        public IReadOnlyList<WaterCoolingDeviceItem> GetDevices()
        {
            lock (_deviceLock)
            {
                return _devices.ToList();
            }
        }

        /// <summary>
        /// Does nothing when already connected or already scanning; failures are logged and not
        /// rethrown.
        /// </summary>
        public async Task StartScanAsync()
        {
            ThrowIfDisposed();

            if (IsConnected)
            {
                return;
            }

            if (!await EnsureBluetoothEnabledAsync("开始扫描"))
            {
                return;
            }

            try
            {
                // The scanner is created once per service and reused; its discovery handler and
                // parsers are registered only on this first creation.
                if (_scanner == null)
                {
                    _scanner = _loader.CreateScanner();
                    _scanner.DeviceDiscovered += Scanner_DeviceDiscovered;

                    foreach (IAdvertismentParser parser in _loader.GetProductRegistry().GetAllParsers())
                    {
                        _scanner.RegisterParser(parser);
                    }
                }

                if (_scanner.IsScanning)
                {
                    return;
                }
                BleProductRegistry registry = _loader.GetProductRegistry();
                ushort? companyIdFilter = registry.GetScanCompanyIdFilter();
                await _scanner.StartScanAsync(companyIdFilter, registry.CreateScanFilter());
                // Set only after the start call returns without throwing, so a failed start leaves
                // IsScanning false.
                IsScanning = true;
                // The filter is printed as four hex digits, so a filter of 255 logs as 0x00FF.
                LogInfo(companyIdFilter.HasValue ? $"开始扫描，CompanyId=0x{companyIdFilter.Value:X4}" : "开始扫描，CompanyId=无过滤");
            }
            catch (Exception ex)
            {
                LogError("开始扫描失败", ex);
            }
        }

        /// <summary>
        /// Returns without effect when no scanner exists yet, and has no disposal check, so Dispose
        /// and the state handler can call it freely.
        /// </summary>
        public void StopScan()
        {
            if (_scanner == null)
            {
                return;
            }

            _scanner.StopScan();
            IsScanning = false;
            LogInfo("停止扫描");
        }

        /// <summary>
        /// Listeners first see an empty list; because StartScanAsync returns early while connected,
        /// a rescan during a connection only empties the list.
        /// </summary>
        public async Task RescanAsync()
        {
            ThrowIfDisposed();

            StopScan();
            lock (_deviceLock)
            {
                _devices.Clear();
            }

            RaiseDevicesChanged();
            await StartScanAsync();
        }

        /// <summary>
        /// No-op when disposed or not connected; any exception from the device is dropped silently.
        /// </summary>
        public async Task ClearPairingRecordAsync()
        {
            if (_disposed || _protocol == null)
            {
                return;
            }

            try
            {
                await _protocol?.ClearPairingRecordAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A null item or an item without a device returns false without touching any state.
        /// </summary>
        public async Task<bool> ConnectAsync(WaterCoolingDeviceItem item)
        {
            if (item?.Device == null)
            {
                LogError("请先选择要连接的设备");
                return false;
            }

            return await ConnectInternalAsync(item.Device, item.MacAddress);
        }

        /// <summary>
        /// Differs from DisconnectAsync in using the loader's sleep disconnect and in waiting at
        /// most SleepDisconnectTimeout for it.
        /// </summary>
        public async Task DisconnectForSleepAsync()
        {
            if (_disposed)
            {
                return;
            }

            if (_currentDevice == null)
            {
                SetConnected(false);
                return;
            }

            try
            {
                IsBusy = true;
                // Handlers are detached before the link drops, so the device's own Disconnected
                // event and late reports do not reach this service during teardown.
                UnsubscribeProtocol();
                UnsubscribeDevice();

                IBluetoothDevice sleepDevice = _currentDevice;
                Task disconnectTask = _loader.DisconnectDeviceForSleepAsync(sleepDevice);
                // If the delay finishes first, the disconnect task is not awaited and the finally
                // block clears state all the same.
                Task completedTask = await Task.WhenAny(disconnectTask, Task.Delay(SleepDisconnectTimeout));
                if (completedTask == disconnectTask)
                {
                    await disconnectTask;
                }
            }
            catch (Exception ex)
            {
                LogError("休眠断开连接失败", ex);
            }
            finally
            {
                // Runs whether or not the disconnect succeeded, so after this call the service
                // always reports disconnected.
                _currentDevice = null;
                _currentMatcher = null;
                _protocol = null;
                IsBusy = false;
                SetConnected(false);
                LogInfo("休眠已断开连接");
            }
        }

        public async Task DisconnectAsync()
        {
            if (_disposed)
            {
                return;
            }

            // With no device there is nothing to close; SetConnected(false) is a no-op when the
            // state is already false.
            if (_currentDevice == null)
            {
                SetConnected(false);
                return;
            }

            try
            {
                IsBusy = true;
                UnsubscribeProtocol();
                UnsubscribeDevice();
                // The handlers were removed first, so this disconnect does not call back into
                // Device_ConnectionStateChanged.
                await _currentDevice.DisconnectAsync();
            }
            catch (Exception ex)
            {
                LogError("断开连接失败", ex);
            }
            finally
            {
                // State is cleared even when DisconnectAsync threw, and SetConnected(false) then
                // stops auto control and raises ConnectionStateChanged once.
                _currentDevice = null;
                _currentMatcher = null;
                _protocol = null;
                IsBusy = false;
                SetConnected(false);
                LogInfo("已断开连接");
            }
        }

        /// <summary>
        /// Picks the action from IsConnected alone; the item is ignored when disconnecting.
        /// </summary>
        public async Task ToggleConnectAsync(WaterCoolingDeviceItem item)
        {
            if (IsConnected)
            {
                await DisconnectAsync();
                return;
            }

            await ConnectAsync(item);
        }

        /// <summary>
        /// Maps the mode to a command and duty, sends it, and persists the mode only when the
        /// device accepts it.
        /// </summary>
        public async Task SetFanModeAsync(EnumFanMode mode)
        {
            if (_protocol == null)
            {
                LogError("设备未连接，无法设置风扇模式");
                return;
            }

            var mapped = WaterCoolingStatusParser.MapFanMode(mode);
            // Both fields change before the send, so a failed or throwing send still leaves them
            // at the requested mode.
            _currentFanDuty = mapped.Duty;
            _isFanAutoMode = mode == EnumFanMode.AUTO;
            try
            {
                bool success = await _protocol.SetFanDutyAsync(mapped.Command, mapped.Duty);
                if (!success)
                {
                    LogError("风扇模式设置失败");
                    // Even after a failed send the curves are reloaded, so the controller's fan
                    // curve matches the flag that was just set.
                    RefreshAutoControlCurves();
                    return;
                }

                LogInfo($"风扇模式设置: {mode} duty={mapped.Duty} fanAuto={_isFanAutoMode}");
                // Stores both the device command and the user-facing mode so the two can be
                // restored separately.
                _config?.Update(c =>
                {
                    c.FanMode = mapped.Command;
                    c.TrueFanMode = mode;
                });
                // Switching into or out of AUTO adds or drops the fan curve in the running
                // controller.
                RefreshAutoControlCurves();
            }
            catch (Exception ex)
            {
                LogError("风扇模式设置异常", ex);
            }
        }

        /// <summary>
        /// With no persisted MAC this returns false at once, because TryAutoReconnectByMacAsync
        /// rejects a blank target.
        /// </summary>
        public Task<bool> TryReconnectAsync(CancellationToken cancellationToken = default)
        {
            string targetMac = GetPersistedMac();
            return TryAutoReconnectByMacAsync(targetMac, DefaultScanTimeout, DefaultReadyDelay, cancellationToken);
        }

        /// <summary>
        /// 根据持久化 MAC 自动连接。流程：
        /// 1. 先等待 readyDelay，让蓝牙适配器稳定；
        /// 2. 优先用现有扫描列表里的设备直接连接；
        /// 3. 若列表内没有，则使用现有 StartScan 扫描目标 MAC，发现后继续 ConnectInternalAsync；
        /// 4. 扫描期间由 DeviceDiscovered 委托监听目标设备，避免持续轮询。
        /// </summary>
        /// <param name="targetMac">要自动连接的 MAC 地址。</param>
        /// <param name="scanTimeout">等待目标设备被扫描到的最大时间，很长时按此超时结束。</param>
        /// <param name="readyDelay">进入自动连接前等待蓝牙稳定的时间，默认 500ms。</param>
        /// <param name="cancellationToken">休眠/唤醒取消时可传入的取消令牌。</param>
        public async Task<bool> TryAutoReconnectByMacAsync(string targetMac, TimeSpan scanTimeout, TimeSpan? readyDelay = null, CancellationToken cancellationToken = default)
        {
            // These guards run before the lock, so a rejected call leaves the lock and the shared
            // reconnect fields untouched.
            if (_disposed || IsConnected || string.IsNullOrWhiteSpace(targetMac))
            {
                return false;
            }

            // A token that is already cancelled makes WaitAsync throw before the try block, so
            // that exception reaches the caller.
            if (!await _reconnectLock.WaitAsync(0, cancellationToken))
            {
                return false;
            }

            try
            {
                IsAutoReconnecting = true;
                // Set before any waiting, so advertisements arriving during the scan below can
                // trigger a connect through Scanner_DeviceDiscovered.
                _autoReconnectTargetMac = targetMac;
                Stopwatch sw = Stopwatch.StartNew();
                LogInfo($"自动重连开始 target={targetMac}");
                TimeSpan delay = readyDelay ?? DefaultReadyDelay;
                if (delay > TimeSpan.Zero)
                {
                    // Cancellation during this delay throws OperationCanceledException, which the
                    // catch below turns into false.
                    await Task.Delay(delay, cancellationToken);
                }

                if (_disposed || IsConnected || cancellationToken.IsCancellationRequested)
                {
                    LogInfo($"自动重连取消 target={targetMac}");
                    return false;
                }

                WaterCoolingDeviceItem deviceItem = FindDevice(targetMac);
                LogInfo($"自动重连 - 列表存在设备 target={targetMac}");
                // Short-circuits: when the MAC is not in the list, no connect is attempted and the
                // method goes on to scan.
                bool connected = deviceItem != null && await ConnectInternalAsync(deviceItem.Device, deviceItem.MacAddress);
                if (connected)
                {
                    LogInfo($"自动重连 - 连接设备成功 target={targetMac}");
                    return true;
                }

                // The linked source ends the wait on either caller cancellation or the scan
                // timeout.
                using (CancellationTokenSource timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    timeoutCts.CancelAfter(scanTimeout);
                    await StartScanAsync();
                    // The loop only polls; the actual connect happens in the discovery handler,
                    // and this loop ends once IsConnected turns true.
                    while (!timeoutCts.Token.IsCancellationRequested && !_disposed && !IsConnected)
                    {
                        // When the timeout fires during this delay, the delay throws and the catch
                        // returns false, so the return after the loop is reached only on connect
                        // or dispose; with the 3 minute default that is at most about 360 polls.
                        await Task.Delay(500, timeoutCts.Token);
                    }
                }

                StopScan();
                return IsConnected;
            }
            catch (OperationCanceledException)
            {
                StopScan();
                return false;
            }
            finally
            {
                // Clearing the target first stops further advertisements from starting connects,
                // and the lock is released only here because the try begins after a successful
                // WaitAsync.
                LogInfo($"自动重连结束 connected={IsConnected}");
                _autoReconnectTargetMac = null;
                Interlocked.Exchange(ref _autoConnectInProgress, 0);
                IsAutoReconnecting = false;
                _reconnectLock.Release();
            }
        }

        /// <summary>
        /// Persists the MAC while the device is still known, so TryReconnectAsync can find it after
        /// wake.
        /// </summary>
        public async Task HandleSleepAsync()
        {
            // 睡眠链路： 停止扫描 + 静默断开连接/释放资源，不触发重连
            LogInfo("系统休眠，停止扫描并断开");
            StopScan();
            if (IsConnected && _currentDevice != null)
            {
                PersistLastConnectMac(_currentDevice.MacAddress);
            }

            await DisconnectForSleepAsync();
        }

        /// <summary>
        /// 手动/自动连接的统一入口；锁只包住“判断是否已连接 + 真正建立连接/设置请求”，避免重连检查和连接操作交错。
        /// </summary>
        private async Task<bool> ConnectInternalAsync(IBluetoothDevice device, string macAddress)
        {
            // Unlike the other guards in this method, disposal throws ObjectDisposedException
            // instead of returning false.
            ThrowIfDisposed();
            if (device == null)
            {
                return false;
            }

            // The adapter check runs before the lock is taken, so a disabled adapter never blocks
            // another connect.
            if (!await EnsureBluetoothEnabledAsync($"连接设备{macAddress}"))
            {
                return false;
            }

            // Example: a manual connect made while a discovery-triggered connect holds the lock
            // returns false at once instead of waiting for it.
            if (!await _connectLock.WaitAsync(0))
            {
                LogInfo($"连接设备{macAddress} 失败 - 锁资源被占用");
                return false;
            }

            IBluetoothDevice connectedDevice = null;

            try
            {
                // Already connected counts as success; the finally block still releases the lock.
                if (IsConnected)
                {
                    return true;
                }

                // Set before the device handler is attached, so a Disconnected event raised during
                // the GATT connect does not clear the half-built session.
                _isConnecting = true;
                IsBusy = true;
                StopScan();

                // The matcher is chosen from the advertisement and name; null means the device is
                // not a recognized product and nothing is connected.
                _currentMatcher = _loader.GetProductRegistry().Match(device.AdvertisementInfo, device.Name);
                if (_currentMatcher == null)
                {
                    LogError("_currentMatcher == null, 未识别的星风水冷设备");
                    return false;
                }

                _currentDevice = device;
                // Removing before adding keeps exactly one subscription even when the same device
                // object was connected before.
                _currentDevice.ConnectionStateChanged -= Device_ConnectionStateChanged;
                _currentDevice.ConnectionStateChanged += Device_ConnectionStateChanged;
                BleGattProfile gattProfile = _currentMatcher.GetGattProfile();
                // On failure CleanupConnection detaches the handler and clears the device and
                // matcher, so no partial session remains.
                if (!await _currentDevice.ConnectAsync(gattProfile))
                {
                    LogError($"设备{macAddress} 连接失败, 原因是 _currentDevice.ConnectAsync");
                    CleanupConnection();
                    return false;
                }

                // Recorded only once the link is up, so the catch disconnects only when a link
                // actually exists.
                connectedDevice = _currentDevice;
                _protocol = _loader.CreateProtocol(_currentDevice, _currentMatcher);
                // Exceptions from the status queries land in the catch, which closes the link and
                // clears the session.
                await InitializeProtocolAsync();
                // SetConnected(true) comes last because it starts auto control, which needs
                // _protocol set and IsConnected true.
                PersistLastConnectMac(macAddress);
                SetConnected(true);
                LogInfo("连接成功: " + macAddress);
                return true;
            }
            catch (Exception ex)
            {
                LogError("连接异常", ex);
                if (connectedDevice != null)
                {
                    try
                    {
                        await connectedDevice.DisconnectAsync();
                    }
                    catch (Exception disconnectEx)
                    {
                        LogError("断开连接失败", disconnectEx);
                    }
                }
                CleanupConnection();
                return false;
            }
            finally
            {
                // Runs on every exit, including the early returns, so the busy and connecting
                // flags and the lock never stay held.
                IsBusy = false;
                _isConnecting = false;
                _connectLock.Release();
            }
        }

        /// <summary>
        /// Blank MACs are ignored, so a failed read never overwrites the stored address.
        /// </summary>
        private void PersistLastConnectMac(string macAddress)
        {
            if (string.IsNullOrWhiteSpace(macAddress))
            {
                return;
            }

            _lastConnectedMac = macAddress;
            _config?.Update(c => c.LastConnectMac = macAddress);
        }

        /// <summary>
        /// The cache is filled by the constructor and by every successful connect, so the config is
        /// read only when both left it blank.
        /// </summary>
        private string GetPersistedMac()
        {
            if (!string.IsNullOrWhiteSpace(_lastConnectedMac))
            {
                return _lastConnectedMac;
            }

            return _config?.Get(c => c.LastConnectMac, (c, v) => c.LastConnectMac = v, string.Empty) ?? string.Empty;
        }

        /// <summary>
        /// Matching ignores case, so AA:BB and aa:bb find the same entry.
        /// </summary>
        private WaterCoolingDeviceItem FindDevice(string macAddress)
        {
            if (string.IsNullOrWhiteSpace(macAddress))
            {
                return null;
            }

            lock (_deviceLock)
            {
                return _devices.FirstOrDefault(d => string.Equals(d.MacAddress, macAddress, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Subscribes to reports before the first query, so reports sent during initialization are
        /// not missed.
        /// </summary>
        private async Task InitializeProtocolAsync()
        {
            if (_protocol == null)
            {
                return;
            }

            _protocol.OnDeviceReported += Protocol_OnDeviceReported;

            object deviceInfo = await _protocol.GetDeviceStatusAsync(EnumNotifyType.DevInfo);
            // Only a byte result changes the payload limit; null or any other type leaves
            // MaxPayloadMtu as it was.
            if (deviceInfo is byte mtu)
            {
                _protocol.MaxPayloadMtu = mtu;
            }
            await RefreshStatusFromDeviceAsync();
        }

        /// <summary>
        /// Tries one combined status query first and falls back to three separate queries only when
        /// it returns null.
        /// </summary>
        private async Task RefreshStatusFromDeviceAsync()
        {
            if (_protocol == null)
            {
                return;
            }

            object allStatus = await _protocol.GetDeviceStatusAsync(EnumNotifyType.AllStatus);
            // ApplyParsedStatus returns early whenever TryParse yields null, so passing a null
            // result here is harmless.
            ApplyParsedStatus(allStatus);
            if (allStatus == null)
            {
                // Each fallback result is applied on its own, so a successful parse of each raises
                // its own StatusUpdated.
                ApplyParsedStatus(await _protocol.GetDeviceStatusAsync(EnumNotifyType.WaterTemp));
                ApplyParsedStatus(await _protocol.GetDeviceStatusAsync(EnumNotifyType.FanSpeed));
                ApplyParsedStatus(await _protocol.GetDeviceStatusAsync(EnumNotifyType.PumpSpeed));
            }
        }

        /// <summary>
        /// Adds or refreshes the device entry, raises DevicesChanged on every advertisement and
        /// starts a connect when the MAC matches the reconnect target.
        /// </summary>
        private void Scanner_DeviceDiscovered(object sender, IBluetoothDevice device)
        {
            if (device == null)
            {
                return;
            }

            bool added = false;
            lock (_deviceLock)
            {
                // New devices are matched by exact MAC equality, while FindDevice ignores case.
                WaterCoolingDeviceItem existing = _devices.FirstOrDefault(d => d.MacAddress == device.MacAddress);
                if (existing == null)
                {
                    _devices.Add(new WaterCoolingDeviceItem(device));
                    added = true;
                }
                else
                {
                    existing.UpdateFrom(device);
                }
            }

            if (added)
            {
                LogInfo($"发现新设备: {device.Name} MAC={device.MacAddress} RSSI={device.AdvertisementInfo?.RSSI}");
            }
            RaiseDevicesChanged();
            // The CompareExchange is checked last, so the flag is claimed only when the other
            // conditions hold; when two adverts from the target arrive together, the first moves
            // the flag from 0 to 1 and the second sees 1 and skips.
            if (!string.IsNullOrWhiteSpace(_autoReconnectTargetMac)
                && string.Equals(device.MacAddress, _autoReconnectTargetMac, StringComparison.OrdinalIgnoreCase)
                && !IsConnected
                && Interlocked.CompareExchange(ref _autoConnectInProgress, 1, 0) == 0)
            {
                // Discarded task: the handler returns at once and the connect runs in the
                // background.
                _ = TryAutoConnectDiscoveredDeviceAsync(device);
            }
        }

        /// <summary>
        /// Resetting the flag in finally lets a later advertisement retry after a failed connect.
        /// </summary>
        private async Task TryAutoConnectDiscoveredDeviceAsync(IBluetoothDevice device)
        {
            try
            {
                if (_disposed || IsConnected || device == null)
                {
                    return;
                }

                await ConnectInternalAsync(device, device.MacAddress);
            }
            finally
            {
                Interlocked.Exchange(ref _autoConnectInProgress, 0);
            }
        }

        /// <summary>
        /// Connecting and Connected are ignored; a Disconnected event raised during a connect
        /// attempt is skipped.
        /// </summary>
        private void Device_ConnectionStateChanged(object sender, EnumBTConnectState state)
        {
            LogInfo($"蓝牙状态改变 - {state}， _isConnecting{_isConnecting}");
            if (state == EnumBTConnectState.Connecting || state == EnumBTConnectState.Connected)
            {
                return;
            }

            if (state == EnumBTConnectState.Disconnected && _isConnecting)
            {
                // 由于正在连接中，不进行CleanupConnection
                LogInfo("由于正在连接中，不进行CleanupConnection");
                return;
            }
            // Any other state change that is neither Connecting nor Connected clears the
            // session and reports disconnected.
            CleanupConnection();
            SetConnected(false);
        }

        /// <summary>
        /// A null event argument becomes a null parse input, which ApplyParsedStatus ignores.
        /// </summary>
        private void Protocol_OnDeviceReported(object sender, WaterCoolingNotifyEventArgs e)
        {
            ApplyParsedStatus(e?.ParsedData);
        }

        /// <summary>
        /// Merges local knowledge into each parsed snapshot before raising it, and keeps the stored
        /// temperatures and fan auto flag in step with device reports.
        /// </summary>
        private void ApplyParsedStatus(object parsedData)
        {
            WaterCoolingStatusSnapshot snapshot = WaterCoolingStatusParser.TryParse(parsedData);
            if (snapshot == null)
            {
                return;
            }

            // Example: after the service sent duty 40, a report with FanDuty 0 is shown as 40.
            if (_currentFanDuty > 0 && snapshot.FanDuty == 0)
            {
                snapshot.FanDuty = _currentFanDuty;
            }
            // When the device reports no mode, the mode is derived from the last duty sent, so the
            // UI still shows one.
            if (!snapshot.FanMode.HasValue && _currentFanDuty > 0)
            {
                snapshot.FanMode = WaterCoolingStatusParser.MapDutyToFanMode(_currentFanDuty);
            }

            if (snapshot.InletTemp > 0)
            {
                InletTemp = snapshot.InletTemp;
            }

            if (snapshot.OutletTemp > 0)
            {
                OutletTemp = snapshot.OutletTemp;
            }

            // Any positive reading refreshes both inlet and outlet values in the controller.
            if (snapshot.InletTemp > 0 || snapshot.OutletTemp > 0)
            {
                FeedInletOutletToAutoController();
            }

            // A mode reported by the device can switch auto mode on or off; the curves are
            // reloaded only when the flag actually changes.
            if (snapshot.FanMode.HasValue)
            {
                bool newAuto = snapshot.FanMode.Value == EnumFanMode.AUTO;
                if (newAuto != _isFanAutoMode)
                {
                    _isFanAutoMode = newAuto;
                    RefreshAutoControlCurves();
                }
            }

            RaiseStatus(snapshot);
        }

        /// <summary>
        /// Only detaches handlers and clears the session; it neither closes the link nor changes
        /// IsConnected, which callers handle.
        /// </summary>
        private void CleanupConnection()
        {
            UnsubscribeProtocol();
            UnsubscribeDevice();
            _protocol = null;
            _currentDevice = null;
            _currentMatcher = null;
        }

        private void UnsubscribeProtocol()
        {
            if (_protocol == null)
            {
                return;
            }

            _protocol.OnDeviceReported -= Protocol_OnDeviceReported;
        }

        private void UnsubscribeDevice()
        {
            if (_currentDevice == null)
            {
                return;
            }

            _currentDevice.ConnectionStateChanged -= Device_ConnectionStateChanged;
        }

        /// <summary>
        /// Repeated calls with the same value do nothing, so the event fires once per real
        /// transition.
        /// </summary>
        private void SetConnected(bool connected)
        {
            if (IsConnected == connected)
            {
                return;
            }

            if (!connected)
            {
                // Auto control stops before listeners hear of the disconnect, so no controller
                // write targets a protocol that is about to go away.
                StopAutoControl();
            }

            IsConnected = connected;
            LogInfo($"连接状态变更: {connected}");
            ConnectionStateChanged?.Invoke(this, connected);
            if (connected)
            {
                // Started after IsConnected is set, because StartAutoControl returns early while
                // it is false.
                StartAutoControl();
            }
        }

        /// <summary>
        /// Takes a locked copy first, so handlers never see the list change under them.
        /// </summary>
        private void RaiseDevicesChanged()
        {
            IReadOnlyList<WaterCoolingDeviceItem> snapshot = GetDevices();
            LogInfo($"设备列表变更，数量={snapshot.Count}");
            DevicesChanged?.Invoke(this, snapshot);
        }

        private void RaiseStatus(WaterCoolingStatusSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return;
            }

            LogInfo($"状态上报: FanRpm={snapshot.FanRpm} FanDuty={snapshot.FanDuty} PumpLpm={snapshot.PumpLpm} Inlet={snapshot.InletTemp} Outlet={snapshot.OutletTemp}");
            StatusUpdated?.Invoke(this, snapshot);
        }

        /// <summary>
        /// Returns true only for Ready; None and other states log different messages, and a failed
        /// query also gives false.
        /// </summary>
        private async Task<bool> EnsureBluetoothEnabledAsync(string action)
        {
            try
            {
                EnumBTState state = await _loader.GetBluetoothStateAsync();
                if (state == EnumBTState.Ready)
                {
                    LogInfo(action + " Ready，蓝牙适配器已开启");
                    return true;
                }



                string message = state == EnumBTState.None
                    ? action + " Failed：未检测到蓝牙适配器"
                    : action + " Failed：蓝牙未开启，请先打开蓝牙";
                LogError(message);
                return false;
            }
            catch (Exception ex)
            {
                LogError(action + " Failed：无法查询蓝牙状态", ex);
                return false;
            }
        }

        /// <summary>
        /// Does nothing unless debug mode was on at construction; every message is prefixed with
        /// the class name.
        /// </summary>
        public void LogInfo(string message)
        {
            if (!_isDebug)
            {
                return;
            }
            _debugLogger?.LogInfo($"[{nameof(WaterCoolingBleService)}] {message}");
        }

        public void LogError(string message, Exception ex = null)
        {
            if (!_isDebug)
            {
                return;
            }
            if (ex != null)
            {
                _debugLogger?.LogError($"[{nameof(WaterCoolingBleService)}] {message}", ex);
                return;
            }
            _debugLogger?.LogError($"[{nameof(WaterCoolingBleService)}] {message}");
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(WaterCoolingBleService));
            }
        }

        /// <summary>
        /// Tears down in order: state watch, auto control, reconnect target, scan, scanner handler,
        /// link, then semaphores and system mode.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            LogInfo($"释放 Service");
            _bluetoothStateWatch?.Dispose();
            _bluetoothStateWatch = null;
            StopAutoControl();
            _autoReconnectTargetMac = null;
            // 停止搜索
            StopScan();

            if (_scanner != null)
            {
                _scanner.DeviceDiscovered -= Scanner_DeviceDiscovered;
                _scanner = null;
            }

            // 针对休眠，要必须先断开连接（不知道为什么，如果不断开，那么下面EnterHyperMode进入休眠后，有时候会非正常唤醒，具体原因未知）
            try
            {
                // This blocks until the disconnect completes; exceptions are swallowed so the rest
                // of disposal still runs. It runs off the caller's context, so a UI-thread Dispose
                // does not wait on a continuation queued to itself.
                Task.Run(() => DisconnectAsync()).GetAwaiter().GetResult();
            }
            catch
            {
            }

            // Set only after the disconnect, because DisconnectAsync returns immediately once
            // _disposed is true.
            _disposed = true;

            _reconnectLock.Dispose();
            _connectLock.Dispose();

            // Only when the API supports system mode control: records whether EM_ENTER_HYPER was
            // active, switches to EM_EXIT_HOT_COM in that case, and saves the config.
            if (_notebookAPI is ISysModeControl sys)
            {
                if (sys.GetSysMode() == EnumSysMode.EM_ENTER_HYPER)
                {
                    _config.Set((c, v) => c.IsHyperMode = v, true);
                    sys.SetSysMode(EnumSysMode.EM_EXIT_HOT_COM);
                }
                else
                {
                    _config.Set((c, v) => c.IsHyperMode = v, false);
                }
                _config.Save();
            }
        }

        /// <summary>
        /// CPU / GPU 温度刷新后调用，喂给 SoftwareAutoController。
        /// 如果自动控制未启动，静默 no-op。
        /// </summary>
        internal void UpdateBuffer(uint? cpuTemp, uint? gpuTemp)
        {
            // The disposal check here keeps temperature updates arriving after Dispose from
            // reaching the controller.
            if (_autoController == null || _disposed)
            {
                return;
            }

            // CPU and GPU readings are fed only in fan auto mode; inlet and outlet are fed every
            // time.
            if (_isFanAutoMode)
            {
                if (cpuTemp.HasValue)
                {
                    _autoController.UpdateSensor(EnumSensorSource.Cpu, cpuTemp.Value);
                }

                if (gpuTemp.HasValue)
                {
                    _autoController.UpdateSensor(EnumSensorSource.Gpu, gpuTemp.Value);
                }
            }

            FeedInletOutletToAutoController();
        }
        /// <summary>
        /// Only positive temperatures are fed, rounded to whole degrees; an inlet of 31.6 is sent
        /// as 32.
        /// </summary>
        private void FeedInletOutletToAutoController()
        {
            if (_autoController == null)
            {
                return;
            }

            if (InletTemp > 0)
            {
                _autoController.UpdateSensor(EnumSensorSource.IlN, ToSensorUint(InletTemp));
            }

            if (OutletTemp > 0)
            {
                _autoController.UpdateSensor(EnumSensorSource.Outlet, ToSensorUint(OutletTemp));
            }
        }
        /// <summary>
        /// Sets the flag without reloading curves, so the controller keeps its current curve set
        /// until ApplyCustomCurves or another refresh runs.
        /// </summary>
        internal void NotifyFanModeForAutoControl(EnumFanMode mode)
        {
            _isFanAutoMode = mode == EnumFanMode.AUTO;
        }

        /// <summary>
        /// The id list gives the fan curve at index 0 and the pump curve at index 1; a missing id
        /// gives Guid.Empty, and a curve must match both id and region or the region's default is
        /// used.
        /// </summary>
        private List<WaterCoolingCustomCurveInfo> LoadAutoCurvesFromConfig(bool includeFan)
        {
            List<WaterCoolingCustomCurveInfo> curves = _config.GetCustomWaterCoolingCurves(out List<Guid> ids);
            Guid fanId = ids.ElementAtOrDefault(0);
            Guid pumpId = ids.ElementAtOrDefault(1);
            List<WaterCoolingCustomCurveInfo> defaults = _config.GetDefaultConfigs();

            WaterCoolingCustomCurveInfo pumpSource = curves.FirstOrDefault(c => c.Id == pumpId && c.Region == EnumControlRegion.Pump)
                ?? defaults.First(c => c.Region == EnumControlRegion.Pump);

            List<WaterCoolingCustomCurveInfo> result = new List<WaterCoolingCustomCurveInfo>
            {
                CloneCurve(pumpSource)
            };

            if (includeFan)
            {
                WaterCoolingCustomCurveInfo fanOption = curves.FirstOrDefault(c => c.Id == fanId && c.Region == EnumControlRegion.FanA)
                    ?? defaults.First(c => c.Region == EnumControlRegion.FanA);
                // The fan curve goes in front, so includeFan true gives [fan, pump] and false
                // gives [pump].
                result.Insert(0, CloneCurve(fanOption));
            }

            return result;
        }

        /// <summary>
        /// Each point is rebuilt from its first two entries, so the controller can change its copy
        /// without touching the config's curves.
        /// </summary>
        private static WaterCoolingCustomCurveInfo CloneCurve(WaterCoolingCustomCurveInfo source)
        {
            if (source == null)
            {
                return null;
            }

            return new WaterCoolingCustomCurveInfo
            {
                Id = source.Id,
                Name = source.Name,
                Region = source.Region,
                SensorSource = source.SensorSource,
                Temp_FanDutyAry = source.Temp_FanDutyAry?.Select(p => new[] { p[0], p[1] }).ToArray(),
            };
        }



        /// <summary>
        /// 配置切换后调用这个主方法从 config 重新加载并推送给 controller。
        /// 内部统一调 UpdateCurves，避免绕过SoftwareAutoControl的增量曲线参数更新方式。
        /// </summary>
        public void ApplyCustomCurves()
        {
            // Without a running controller there is nothing to update; StartAutoControl loads the
            // curves from config anyway.
            if (_autoController == null)
            {
                return;
            }

            _autoController.UpdateCurves(LoadAutoCurvesFromConfig(includeFan: _isFanAutoMode));
        }

        /// <summary>
        /// Needs a live connection and protocol, replaces any existing controller, and feeds it the
        /// temperatures already known.
        /// </summary>
        private void StartAutoControl()
        {
            if (_disposed || !IsConnected || _protocol == null)
            {
                return;
            }

            StopAutoControl();

            // Curves follow the fan auto flag, and the telemetry recorder is attached only in
            // debug mode.
            _autoController = new SoftwareAutoController(
                OnAutoControllerSetSpeed,
                OnAutoControlFailed,
                OnAutoControlStart,
                LoadAutoCurvesFromConfig(includeFan: _isFanAutoMode),
                EnumSensorSource.Cpu | EnumSensorSource.Gpu | EnumSensorSource.IlN | EnumSensorSource.Outlet,
                isDebug: _isDebug,
                telemetryRecorder: _isDebug ? TelemetryRecorder : null);
            _autoController.Start();
            // Without this the controller would have no inlet or outlet values until the next
            // device report.
            FeedInletOutletToAutoController();

            LogInfo($"自动控制启动 fanAuto={_isFanAutoMode}");
        }

        private void StopAutoControl()
        {
            if (_autoController == null)
            {
                return;
            }

            // The flag covers the whole dispose call, so OnAutoControlFailed ignores failures the
            // disposal itself triggers.
            _autoControlStopping = true;
            try
            {
                _autoController.Dispose();
            }
            finally
            {
                _autoController = null;
                _autoControlStopping = false;
            }

            LogInfo("自动控制停止");
        }

        /// <summary>
        /// Same reload as ApplyCustomCurves, used internally after the fan mode changes.
        /// </summary>
        private void RefreshAutoControlCurves()
        {
            if (_autoController == null)
            {
                return;
            }

            _autoController.UpdateCurves(LoadAutoCurvesFromConfig(includeFan: _isFanAutoMode));
        }

        /// <summary>SoftwareAutoController 决策后下发。双通道 (fan + pump) 都到这里，按 region 分流。</summary>
        private void OnAutoControllerSetSpeed(int[,] speeds)
        {
            // Decisions arriving after a disconnect or Dispose are dropped.
            if (_protocol == null || !IsConnected || _disposed)
            {
                return;
            }

            // Each row of speeds is one channel: column 0 is an EnumControlRegion value and column
            // 1 its duty; rowCount holds the row count so GetLength runs once.
            for (int rowCount = speeds.GetLength(0), n = 0; n < rowCount; n++)
            {
                EnumControlRegion region = (EnumControlRegion)speeds[n, 0];
                // Duties are clamped to 0..100 before the byte cast, so 130 becomes 100 and -5
                // becomes 0.
                byte duty = (byte)Math.Max(0, Math.Min(100, speeds[n, 1]));

                switch (region)
                {
                    case EnumControlRegion.FanA:
                        // 风扇只在 FanMode == AUTO 时下发
                        if (_isFanAutoMode)
                        {
                            _currentFanDuty = duty;
                            // Fire-and-forget: the result of the write is not checked, and the
                            // duty is recorded before it is sent.
                            _ = _protocol.SetFanDutyAsync(EnumFanCommand.AUTO, duty);
                        }
                        break;
                    // Regions other than FanA and Pump are ignored.
                    case EnumControlRegion.Pump:
                        _currentPumpDuty = duty;
                        _ = _protocol.SetPumpDutyAsync(EnumPumpCommand.Soft, duty);
                        break;
                }
            }
        }
        private void OnAutoControlStart()
        {
            // 防止一启动就开了水冷，如果水温低，会持续噪音
            if (_protocol == null || !IsConnected)
            {
                return;
            }

            // The fan is zeroed only in auto mode, so a manual fan setting is left alone; the pump
            // is always zeroed.
            if (_isFanAutoMode)
            {
                _ = _protocol.SetFanDutyAsync(EnumFanCommand.AUTO, 0);
            }

            _ = _protocol.SetPumpDutyAsync(EnumPumpCommand.Soft, 0);
        }
        /// <summary>自动控制失败时恢复：风扇走 FullSpeed，水冷泵全速 100%。</summary>
        private void OnAutoControlFailed()
        {
            // Skipped while the controller is stopping or the link is gone, so disposal and
            // disconnects never force full speed.
            if (_disposed || _autoControlStopping || !IsConnected || _protocol == null)
            {
                return;
            }

            // The fan duty comes from the same mapping SetFanModeAsync uses for FullSpeed, so both
            // paths send the same value.
            _ = _protocol.SetFanDutyAsync(EnumFanCommand.FullSpeed, WaterCoolingStatusParser.MapFanMode(EnumFanMode.FullSpeed).Duty);
            _ = _protocol.SetPumpDutyAsync(EnumPumpCommand.FullSpeed, 100);
        }

        /// <summary>
        /// Math.Round rounds halves to even, so 24.5 becomes 24 and 25.5 becomes 26; negative
        /// values become 0.
        /// </summary>
        private static uint ToSensorUint(float temp)
        {
            return (uint)Math.Max(0, Math.Round(temp));
        }
    }
}
