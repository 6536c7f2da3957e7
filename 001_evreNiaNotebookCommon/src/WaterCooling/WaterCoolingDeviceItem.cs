/*
 * Wraps one Bluetooth device for a bindable list. The MAC address is fixed at construction, and
 * UpdateFrom refreshes the name and signal strength, raising change notifications for them. The
 * wrapped device object is kept for connecting, and DisplayName combines the name with the MAC.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using evreNia.Notebook.Contracts.Bluetooth;

namespace evreNia.Notebook.Common.WaterCooling
{
    /// <summary>
    /// 蓝牙设备项 - 用于列表显示的蓝牙设备对象
    /// </summary>
    public sealed class WaterCoolingDeviceItem : INotifyPropertyChanged
    {
        private string _name;
        private int _rssi;

        /// <summary>蓝牙设备原始对象（用于连接）</summary>
        public IBluetoothDevice Device { get; }

        /// <summary>MAC 地址</summary>
        public string MacAddress { get; }

        /// <summary>显示名称（优先显示蓝牙设备名称，其次显示 MAC 地址）</summary>
        public string DisplayName
        {
            get
            {
                // Name 在构造函数中一定被写入一次，但仍做 null/whitespace 检查
                if (!string.IsNullOrWhiteSpace(Name))
                {
                    // Joins name and MAC with a hyphen; a blank name falls back to the MAC alone.
                    return Name + "-" + MacAddress;
                }

                return MacAddress;
            }
        }

        /// <summary>蓝牙设备名称</summary>
        public string Name
        {
            get => _name;
            private set
            {
                if (_name == value)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged();
                // DisplayName is computed from Name, so its change is raised here as well.
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>信号强度</summary>
        public int Rssi
        {
            get => _rssi;
            private set
            {
                if (_rssi == value)
                {
                    return;
                }

                _rssi = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public WaterCoolingDeviceItem(IBluetoothDevice device)
        {
            // A null device throws; the MAC is copied once here and UpdateFrom never refreshes it.
            Device = device ?? throw new ArgumentNullException(nameof(device));
            MacAddress = device.MacAddress;
            UpdateFrom(device);
        }

        /// <summary>
        /// 更新设备信息
        /// </summary>
        public void UpdateFrom(IBluetoothDevice device)
        {
            if (device == null)
            {
                return;
            }

            // The name is a fixed literal rather than read from the device, so DisplayName always
            // shows that name followed by the MAC.
            Name = "StarWind";
            // Rssi becomes 0 when the device has no advertisement info.
            Rssi = device.AdvertisementInfo?.RSSI ?? 0;
        }

        #region INotifyPropertyChanged

        /// <summary>属性变化事件</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
