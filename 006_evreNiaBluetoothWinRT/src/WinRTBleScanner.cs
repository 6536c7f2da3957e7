/*
 * Listens for BLE advertisements and turns each one's manufacturer data into a
 * BleAdvertisementData through the first registered parser that accepts it. It then raises
 * DeviceDiscovered with a per-address device object. Parsers sit in a lock-guarded list, so
 * registration can run while advertisements arrive on other threads. Devices are cached by
 * Bluetooth address, so repeated advertisements from one address update and re-announce the same
 * WinRTBluetoothDevice rather than creating new ones. An optional filter can drop advertisements
 * before they touch the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using evreNia.Notebook.Contracts.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;

namespace evreNia.Bluetooth.WinRT
{
    public partial class WinRTBleScanner : IBleScanner, IDisposable
    {
        private readonly List<IAdvertismentParser> _parsers = new List<IAdvertismentParser>();

        // 设备缓存机制:确保同一设备返回同一实例
        private readonly ConcurrentDictionary<ulong, WinRTBluetoothDevice> _deviceByAddress
            = new ConcurrentDictionary<ulong, WinRTBluetoothDevice>();

        private BluetoothLEAdvertisementWatcher _watcher;
        private Func<BleAdvertisementData, bool> _complexFilter;

        public bool IsScanning { get; private set; }

        public event EventHandler<IBluetoothDevice> DeviceDiscovered;

        public event EventHandler ScanStopped;

        public void RegisterParser(IAdvertismentParser parser)
        {
            lock (_parsers)
            {
                // Null and already-registered parsers are ignored, and registration order decides
                // which parser wins when several accept the same data.
                if (parser != null && !_parsers.Contains(parser))
                {
                    _parsers.Add(parser);
                }
            }
        }


        private void Watcher_Received(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args)
        {
            // Any exception from parsing, the filter, the device update or a DeviceDiscovered
            // handler silently ends handling of this one advertisement, so the watcher keeps
            // receiving.
            try
            {
                // 1. 解析数据
                BleAdvertisementData parsedData = new GenericBleAdvertisementData();
                // Only the first manufacturer-data section is examined; with none, parsedData
                // stays an empty GenericBleAdvertisementData.
                var message = args.Advertisement.ManufacturerData.FirstOrDefault();
                if (message != null)
                {
                    using (var reader = Windows.Storage.Streams.DataReader.FromBuffer(message.Data))
                    {
                        byte[] payload = new byte[reader.UnconsumedBufferLength];
                        reader.ReadBytes(payload);

                        IAdvertismentParser parser;
                        lock (_parsers)
                        {
                            // The lock is held only for the lookup, so Parse itself runs outside
                            // it.
                            parser = _parsers.FirstOrDefault(p => p.CanParse(message.CompanyId, payload));
                        }
                        if (parser == null)
                        {
                            parsedData = new GenericBleAdvertisementData { CompanyId = message.CompanyId, RawData = payload };
                        }
                        else
                        {
                            // If a parser returns null, the filter and the timestamp and RSSI
                            // update below are both skipped for this advertisement.
                            parsedData = parser.Parse(message.CompanyId, payload);
                        }
                    }
                }

                // 2. 过滤判断（仅当匹配成功或无订阅时才继续）
                if (_complexFilter != null && parsedData != null && !_complexFilter(parsedData))
                {
                    return;
                }

                // 3. 设备匹配和缓存
                ulong btAddress = args.BluetoothAddress;
                // The address and name read here feed both the cache factory and the update; on
                // concurrent first sightings of one address the factory can run more than once,
                // but only one stored device is returned to all callers.
                string localName = args.Advertisement.LocalName;

                // 使用 GetOrAdd 保证返回同一实例
                var device = _deviceByAddress.GetOrAdd(btAddress, _ =>
                {
                    // 首次发现:创建新设备
                    return new WinRTBluetoothDevice(btAddress, localName, parsedData);
                });

                // 4. 更新状态
                if (parsedData != null)
                {
                    parsedData.UpdateAt = DateTime.Now;
                    parsedData.RSSI = args.RawSignalStrengthInDBm;
                }
                // This update runs on every pass, including the one that created the device, so
                // the new timestamp, RSSI and name reach it each time, and DeviceDiscovered then
                // fires for every accepted advertisement, not only the first.
                device.ApplyAdvertisementUpdate(localName, parsedData);

                // 5. 触发事件
                this.DeviceDiscovered?.Invoke(this, device);
            }
            catch (Exception)
            {
                // 基础异常捕获，不影响底层监听
            }
        }

        private void Watcher_Stopped(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementWatcherStoppedEventArgs args)
        {
            // 如果是系统级中断（如蓝牙关闭），更新 UI 状态
            IsScanning = false;
            // Raised for any stop of the watcher, whether it was requested or caused by the
            // system.
            this.ScanStopped?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Disposing only stops the scan; the device cache and the parser list are left as they
            // are.
            StopScan();
        }
    }
}
