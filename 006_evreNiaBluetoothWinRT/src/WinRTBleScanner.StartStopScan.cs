using System;
using System.Threading.Tasks;
using evreNia.Notebook.Contracts.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;

namespace evreNia.Bluetooth.WinRT
{
    public partial class WinRTBleScanner
    {
        /// <summary>
        /// Starts an active scan; with a company id only advertisements carrying that manufacturer id are reported.
        /// </summary>
        public Task StartScanAsync(ushort? companyIdFilter = null, Func<BleAdvertisementData, bool>? complexFilter = null)
        {
            StopScan();
            _complexFilter = complexFilter;
            _watcher = new BluetoothLEAdvertisementWatcher { ScanningMode = BluetoothLEScanningMode.Active };
            if (companyIdFilter.HasValue)
            {
                _watcher.AdvertisementFilter.Advertisement.ManufacturerData.Add(new BluetoothLEManufacturerData { CompanyId = companyIdFilter.Value });
            }
            _watcher.Received += Watcher_Received;
            _watcher.Stopped += Watcher_Stopped;
            _watcher.Start();
            IsScanning = true;
            return Task.CompletedTask;
        }

        public void StopScan()
        {
            var watcher = _watcher;
            if (watcher == null) return;
            _watcher = null;
            watcher.Received -= Watcher_Received;
            watcher.Stop();
            watcher.Stopped -= Watcher_Stopped;
            IsScanning = false;
        }
    }
}
