/*
 * Wraps a Windows Runtime BLE device behind IBluetoothDevice. Connecting resolves one GATT
 * service, two write characteristics and one notify characteristic, then subscribes to
 * notifications, which surface as DataReceived. SendDataAsync picks a write characteristic and
 * write option from what was resolved, and can split data into MTU-sized chunks. Connect fills the
 * device, service and characteristic fields; the two disconnect paths clear them under a shared
 * interlocked flag and raise ConnectionStateChanged with disconnected. A separate check probes a
 * classic Bluetooth address for RFCOMM services without touching the LE state.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using evreNia.Notebook.Contracts.Bluetooth;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Rfcomm;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;

namespace evreNia.Bluetooth.WinRT
{
    /// <summary>
    /// WinRT BluetoothLE GATT实现
    /// </summary>
    public class WinRTBluetoothDevice : IBluetoothDevice, IDisposable
    {
        /// <summary>
        /// Set by ConnectInternalAsync and cleared by either disconnect path. While the device,
        /// service or receive characteristic is non-null, a disconnect runs its teardown.
        /// </summary>
        private BluetoothLEDevice? _device;
        private GattDeviceService? _service;
        private GattCharacteristic? _txWithRspCharacteristic;
        private GattCharacteristic? _txNoRspCharacteristic;
        private GattCharacteristic? _rxCharacteristic;
        /// <summary>
        /// These are recorded only after every connect step succeeds, so they hold the UUIDs of the
        /// last complete connection. Nothing in this class reads them back.
        /// </summary>
        private Guid _serviceUuid;
        private Guid _txWithRspUuid;
        private Guid _txNoRspUuid;
        private Guid _rxUuid;
        private BleAdvertisementData? _advertisementInfo;
        /// <summary>
        /// Disconnect guard: 0 when idle and 1 while a teardown runs. Both disconnect paths share
        /// it, so only one teardown runs at a time.
        /// </summary>
        private int _disconnecting;

        public ulong Address { get; }
        public string Name { get; private set; }
        /// <summary>
        /// Gives plain uppercase hex with no separators or leading zeros, e.g. address 0x1A2B3C
        /// gives "1A2B3C".
        /// </summary>
        public string MacAddress => Address.ToString("X");
        public BleAdvertisementData? AdvertisementInfo => _advertisementInfo;

        public event EventHandler<byte[]>? DataReceived;
        public event EventHandler<EnumBTConnectState>? ConnectionStateChanged;

        /// <summary>
        /// MTU大小(字节)，默认20,用于数据分包,使用者可以根据实际情况修改
        /// </summary>
        public uint MTU { get; set; } = 20;

        public WinRTBluetoothDevice(ulong address, string name, BleAdvertisementData? advertisementInfo = null)
        {
            Address = address;
            Name = name;
            _advertisementInfo = advertisementInfo;
        }

        /// <summary>
        /// Merges a later advertisement. A null, empty or whitespace name keeps the current Name,
        /// and a null advertisement keeps the previous data, so partial updates never erase known
        /// values.
        /// </summary>
        internal void ApplyAdvertisementUpdate(string? localName, BleAdvertisementData? advertisementInfo)
        {
            if (!string.IsNullOrWhiteSpace(localName))
            {
                Name = localName;
            }

            if (advertisementInfo != null)
            {
                _advertisementInfo = advertisementInfo;
            }
        }

        /// <summary>
        /// A null profile fails without touching the device. Optional characteristic UUIDs that are
        /// null are passed on as Guid.Empty.
        /// </summary>
        public Task<bool> ConnectAsync(BleGattProfile profile)
        {
            if (profile == null) return Task.FromResult(false);
            return ConnectInternalAsync(
                profile.ServiceUuid,
                profile.WriteWithResponseUuid ?? Guid.Empty,
                profile.WriteWithoutResponseUuid ?? Guid.Empty,
                profile.NotifyUuid ?? Guid.Empty);
        }

        /// <summary>
        /// Wraps the four UUIDs into a BleGattProfile and delegates, so both overloads share one
        /// connect path.
        /// </summary>
        [Obsolete("请改用 ConnectAsync(BleGattProfile)")]
        public Task<bool> ConnectAsync(Guid serviceUuid, Guid txWithRspUuid, Guid txNoRspUuid, Guid rxUuid)
        {
            return ConnectAsync(new BleGattProfile
            {
                ServiceUuid = serviceUuid,
                WriteWithResponseUuid = txWithRspUuid,
                WriteWithoutResponseUuid = txNoRspUuid,
                NotifyUuid = rxUuid
            });
        }

        /// <summary>
        /// Each step returns false at its first failed status or empty result, and any exception
        /// also yields false. Fields assigned by earlier steps stay set in that case, so a later
        /// disconnect still finds and clears them.
        /// </summary>
        private async Task<bool> ConnectInternalAsync(Guid serviceUuid, Guid txWithRspUuid, Guid txNoRspUuid, Guid rxUuid)
        {
            try
            {
                _device = await BluetoothLEDevice.FromBluetoothAddressAsync(Address);
                if (_device == null) return false;

                // Subscribed right after the device is obtained, so a link drop during discovery
                // is already reported.
                _device.ConnectionStatusChanged += Device_ConnectionStatusChanged;

                // 获取服务
                var servicesResult = await _device.GetGattServicesForUuidAsync(serviceUuid, BluetoothCacheMode.Uncached);
                // Uncached asks the device itself rather than the system cache. When several
                // services match, only the first is used, and the same holds for each
                // characteristic below.
                if (servicesResult.Status != GattCommunicationStatus.Success || servicesResult.Services.Count == 0)
                {
                    return false;
                }
                _service = servicesResult.Services[0];

                // 获取两个发送特征
                var txWithRspChars = await _service.GetCharacteristicsForUuidAsync(txWithRspUuid, BluetoothCacheMode.Uncached);
                if (txWithRspChars.Status != GattCommunicationStatus.Success || txWithRspChars.Characteristics.Count == 0)
                {
                    return false;
                }
                _txWithRspCharacteristic = txWithRspChars.Characteristics[0];

                var txNoRspChars = await _service.GetCharacteristicsForUuidAsync(txNoRspUuid, BluetoothCacheMode.Uncached);
                if (txNoRspChars.Status != GattCommunicationStatus.Success || txNoRspChars.Characteristics.Count == 0)
                {
                    return false;
                }
                _txNoRspCharacteristic = txNoRspChars.Characteristics[0];

                // 获取接收特征
                var rxChars = await _service.GetCharacteristicsForUuidAsync(rxUuid, BluetoothCacheMode.Uncached);
                if (rxChars.Status != GattCommunicationStatus.Success || rxChars.Characteristics.Count == 0)
                {
                    return false;
                }

                _rxCharacteristic = rxChars.Characteristics[0];

                // 设置通知
                _rxCharacteristic.ValueChanged += RxCharacteristic_ValueChanged;

                // The handler is attached before notifications are enabled, so the first
                // notification after the descriptor write is not missed. If enabling fails, the
                // method returns false with the handler still attached.
                var status = await _rxCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(
                    GattClientCharacteristicConfigurationDescriptorValue.Notify);

                if (status != GattCommunicationStatus.Success)
                {
                    return false;
                }
                _serviceUuid = serviceUuid;
                _txWithRspUuid = txWithRspUuid;
                _txNoRspUuid = txNoRspUuid;
                _rxUuid = rxUuid;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 检查经典蓝牙设备的 RFCOMM 服务是否可用。
        /// </summary>
        public async Task<bool> ConnectAudioAsync(string classicMac)
        {
            // Example: "AA:BB:CC:DD:EE:FF" and "AA-BB-CC-DD-EE-FF" both become "AABBCCDDEEFF" and
            // parse as a hex address. Anything that is not hex after stripping returns false.
            if (string.IsNullOrEmpty(classicMac)) return false;
            try
            {
                // MAC 格式不规范直接跳过
                if (!ulong.TryParse(classicMac.Replace(":", "").Replace("-", "").Trim(),
                    System.Globalization.NumberStyles.HexNumber, null, out var addr))
                    return false;

                // The classic device is disposed when the method returns, so this check leaves no
                // connection open and does not touch the LE fields.
                using var device = await Windows.Devices.Bluetooth.BluetoothDevice.FromBluetoothAddressAsync(addr);
                if (device == null) return false;

                // An unpaired device is only logged; the RFCOMM query still runs and decides the
                // result.
                var isPaired = device.DeviceInformation.Pairing.IsPaired;
                if (!isPaired)
                {
                    Debug.WriteLine($"[ConnectAudio] 设备未配对 {classicMac}");
                }

                // 检查 rfcomm 服务可用性(这是最关键的语音通路)
                var services = await device.GetRfcommServicesAsync(BluetoothCacheMode.Uncached);
                // Returns true only when the query succeeds and yields at least one service.
                return services is not null && services.Error == BluetoothError.Success && services.Services.Count > 0;
            }
            catch (Exception exReg)
            {
                Debug.WriteLine($"[ConnectAudio] WinRT Rfcomm 服务检查异常: {exReg.GetType().Name}: {exReg.Message}");
                return false;
            }
        }

        /// <summary>
        /// Each notification is copied into a fresh array and passed on unparsed, so framing and
        /// reassembly are left to the subscriber.
        /// </summary>
        private void RxCharacteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            var reader = args.CharacteristicValue;
            var bytes = reader.ToArray();
            DataReceived?.Invoke(this, bytes);
        }

        /// <summary>
        /// Only a drop to Disconnected is reported; other status changes raise nothing here.
        /// </summary>
        private void Device_ConnectionStatusChanged(BluetoothLEDevice sender, object args)
        {
            if (sender.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                ConnectionStateChanged?.Invoke(this, EnumBTConnectState.disconnected);
            }
        }

        /// <summary>
        /// Blocks the caller until teardown finishes and swallows any exception. Dispose goes
        /// through here.
        /// </summary>
        public void Disconnect()
        {
            try { DisconnectCoreAsync().ConfigureAwait(false).GetAwaiter().GetResult(); } catch (Exception) { }
        }

        public Task DisconnectAsync() => DisconnectCoreAsync();

        public Task DisconnectForSleepAsync() => DisconnectForSleepCoreAsync();

        /// <summary>
        /// Full teardown: stops notifications, releases the service and device, then raises
        /// disconnected.
        /// </summary>
        private async Task DisconnectCoreAsync()
        {
            // There is nothing to tear down when all three handles are already null, so repeated
            // calls raise no extra disconnected events.
            if (_device == null && _service == null && _rxCharacteristic == null) return;
            // If another teardown holds the flag, this call returns at once without waiting for
            // it.
            if (Interlocked.CompareExchange(ref _disconnecting, 1, 0) != 0) return;
            try
            {
                // Each field is copied to a local and nulled before use, so later calls see the
                // null state even while this one is still awaiting. The handler is detached before
                // the descriptor is reset so no DataReceived fires during teardown. A failed reset
                // is ignored.
                var ch = _rxCharacteristic;
                _rxCharacteristic = null;
                if (ch != null)
                {
                    ch.ValueChanged -= RxCharacteristic_ValueChanged;
                    try
                    {
                        await ch.WriteClientCharacteristicConfigurationDescriptorAsync(
                            GattClientCharacteristicConfigurationDescriptorValue.None).AsTask().ConfigureAwait(false);
                    }
                    catch (Exception) { }
                }

                // 释放 GATT 特征 / 服务 / 设备引用
                _txWithRspCharacteristic = null;
                _txNoRspCharacteristic = null;
                var svc = _service; _service = null;
                try { svc?.Dispose(); } catch (Exception) { }
                // The status handler is detached before disposal, so the device's own status event
                // is no longer routed to this object once it is released.
                var dev = _device; _device = null;
                if (dev != null)
                {
                    dev.ConnectionStatusChanged -= Device_ConnectionStatusChanged;
                    try { dev.Dispose(); } catch (Exception) { }
                }

                // Raised even when parts of the teardown failed, since those failures are
                // swallowed above.
                ConnectionStateChanged?.Invoke(this, EnumBTConnectState.disconnected);
            }
            catch (Exception) { }
            finally { Interlocked.Exchange(ref _disconnecting, 0); }
        }

        /// <summary>WinRT BLE 不主动释放 radio;仅清理引用避免 GATT 悬挂(供设备管理器复用句柄)。
        /// 注意:不调用 device.Dispose()——WinRT 没有 CreateFromHandle 可还原,Dispose 会使句柄永久作废。</summary>
        private Task DisconnectForSleepCoreAsync()
        {
            // Uses the same guards and shared flag as the full teardown.
            if (_device == null && _service == null && _rxCharacteristic == null) return Task.CompletedTask;
            if (Interlocked.CompareExchange(ref _disconnecting, 1, 0) != 0) return Task.CompletedTask;
            try
            {
                // Unlike the full path, the notify descriptor is not reset; only the handler is
                // detached.
                var ch = _rxCharacteristic; _rxCharacteristic = null;
                if (ch != null) ch.ValueChanged -= RxCharacteristic_ValueChanged;
                _txWithRspCharacteristic = null;
                _txNoRspCharacteristic = null;
                var svc = _service; _service = null;
                try { svc?.Dispose(); } catch { }
                var dev = _device; _device = null;
                // The device reference is dropped without Dispose, and only this object's handler
                // is removed.
                if (dev != null) dev.ConnectionStatusChanged -= Device_ConnectionStatusChanged;
                ConnectionStateChanged?.Invoke(this, EnumBTConnectState.disconnected);
            }
            catch { }
            finally { Interlocked.Exchange(ref _disconnecting, 0); }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns false for null or empty data, or when neither write characteristic was resolved,
        /// e.g. before connecting or after a disconnect.
        /// </summary>
        public async Task<bool> SendDataAsync(byte[] data, bool withResponse = false, bool autoChunk = false)
        {
            if (data == null || data.Length == 0) return false;

            // Choose characteristic based on write type
            var charToUse = withResponse ? _txWithRspCharacteristic : _txNoRspCharacteristic;
            // Fallback if requested char is null but valid one exists
            charToUse ??= withResponse ? _txNoRspCharacteristic : _txWithRspCharacteristic;

            if (charToUse == null) return false;

            // The requested write option is used only if the characteristic advertises it;
            // otherwise the other option is used. For example, withResponse=true on a
            // characteristic lacking the Write property sends WriteWithoutResponse.
            var props = charToUse.CharacteristicProperties;
            GattWriteOption option;
            if (withResponse)
            {
                if ((props & GattCharacteristicProperties.Write) != 0)
                    option = GattWriteOption.WriteWithResponse;
                else
                    option = GattWriteOption.WriteWithoutResponse; // Fallback
            }
            else
            {
                if ((props & GattCharacteristicProperties.WriteWithoutResponse) != 0)
                    option = GattWriteOption.WriteWithoutResponse;
                else
                    option = GattWriteOption.WriteWithResponse; // Fallback
            }

            // Without chunking, the whole array goes out in one write, and an exception is turned
            // into false.
            if (!autoChunk)
            {
                try
                {
                    var status = await charToUse.WriteValueAsync(data.AsBuffer(), option);
                    return (status == GattCommunicationStatus.Success);
                }
                catch (Exception) { return false; }
            }

            // 自动拆包发送
            int mtu = (int)this.MTU;
            // Example with MTU 20 and 45 bytes: writes of 20, 20 and 5 bytes, with a 20 ms pause
            // after each of the first two and none after the last.
            int offset = 0;
            bool overallSuccess = true;

            while (offset < data.Length)
            {
                int remainingBytes = data.Length - offset;
                int chunkSize = Math.Min(mtu, remainingBytes);

                byte[] chunk = new byte[chunkSize];
                Array.Copy(data, offset, chunk, 0, chunkSize);

                var status = await charToUse.WriteValueAsync(chunk.AsBuffer(), option);
                // A failed chunk does not stop the loop. The remaining chunks are still sent and
                // the overall result is false.
                if (status != GattCommunicationStatus.Success)
                {
                    overallSuccess = false;
                }

                offset += chunkSize;

                if (offset < data.Length)
                {
                    await Task.Delay(20).ConfigureAwait(false);
                }
            }

            return overallSuccess;
        }

        /// <summary>
        /// Runs the full teardown synchronously through Disconnect.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }
    }
}
