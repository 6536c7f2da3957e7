/*
 * Bindable record for a device the user enters by hand, with its type, kit name, price and source.
 * Every setter returns early on an equal value and otherwise raises a compile-checked property
 * notification.
 */
using Stylet;
using System;

namespace torveNex.App.BindingModels
{
    /// <summary>
    /// 自定义设备
    /// </summary>
    public class CustomDeviceConfigModel : PropertyChangedBase
    {
        private string _deviceName;
        /// <summary>
        /// Holds the enum's default value until a type is assigned.
        /// </summary>
        private DeviceConfigType _deviceType;
        private string _productName;
        private decimal _salesPrice;
        private string _source;



        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName
        {
            get => _deviceName;
            set
            {
                // Ordinal comparison, so values that differ only in case, such as "Mic" and "mic",
                // count as changes.
                if (string.Equals(_deviceName, value, StringComparison.Ordinal))
                    return;

                _deviceName = value;
                NotifyOfPropertyChange(() => DeviceName);
            }
        }

        /// <summary>
        /// 设备类型
        /// </summary>
        public DeviceConfigType DeviceType
        {
            get => _deviceType;
            set
            {
                if (_deviceType == value)
                    return;

                _deviceType = value;
                NotifyOfPropertyChange(() => DeviceType);
            }
        }

        /// <summary>
        /// 套装名称
        /// </summary>
        public string ProductName
        {
            get => _productName;
            set
            {
                if (string.Equals(_productName, value, StringComparison.Ordinal))
                    return;

                _productName = value;
                NotifyOfPropertyChange(() => ProductName);
            }
        }
        /// <summary>
        /// 套装价格
        /// </summary>
        public decimal SalesPrice
        {
            get => _salesPrice;
            set
            {
                // decimal.Equals compares numeric value, not scale. Setting 1.00m after 1.0m
                // counts as equal, raises no notification, and keeps the stored 1.0m.
                if (decimal.Equals(_salesPrice, value))
                    return;

                _salesPrice = value;
                NotifyOfPropertyChange(() => SalesPrice);
            }
        }

        /// <summary>
        /// 套装来源
        /// </summary>
        public string Source
        {
            get => _source;
            set
            {
                // Same ordinal rule as the other string setters; a null and an empty source count
                // as different values.
                if (string.Equals(_source, value, StringComparison.Ordinal))
                    return;

                _source = value;
                NotifyOfPropertyChange(() => Source);
            }
        }
    }
}
