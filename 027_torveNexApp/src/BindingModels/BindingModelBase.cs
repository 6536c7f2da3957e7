/*
 * Defines the small bindable models used by the hardware and monitoring views: a slider with a
 * range and an offset, a checkbox state, a hardware entry holding named monitors, one monitored
 * series of values, and network, memory, CPU and GPU readings. All setters share one pattern:
 * return when the value is unchanged, otherwise store it and raise a property change notification,
 * so bindings update only on real changes. SliderBindingModel and CheckedBindingModel raise
 * PropertyChanged themselves. HardwareBindingModel raises nothing, and the rest use Stylet's
 * PropertyChangedBase. The only derived value is the slider's Offset, recomputed whenever Value
 * changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Stylet;

namespace torveNex.App.BindingModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged directly, raising every event through OnPropertyChanged on
    /// whatever thread calls the setter.
    /// </summary>
    public class SliderBindingModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Default, Minimum and Maximum describe the slider's reference point and range; nothing
        /// here orders them or keeps Value between Minimum and Maximum.
        /// </summary>
        private int defaultValue, minimum, maximum;
        public int Default
        {
            get => defaultValue;
            set
            {
                if (defaultValue == value)
                    return;
                defaultValue = value;
                OnPropertyChanged(nameof(Default));
            }
        }

        public int Minimum
        {
            get => minimum;
            set
            {
                if (minimum == value)
                    return;
                minimum = value;
                OnPropertyChanged(nameof(Minimum));
            }
        }

        public int Maximum
        {
            get => maximum;
            set
            {
                if (maximum == value)
                    return;
                maximum = value;
                OnPropertyChanged(nameof(Maximum));
            }
        }

        private int _Value;
        public event PropertyChangedEventHandler PropertyChanged;

        public int Value
        {
            get => _Value;
            set
            {
                if (_Value == value)
                    return;
                _Value = value;
                OnPropertyChanged(nameof(Value));
                // Offset is recomputed only here, as Value minus Default: with Default 50, setting
                // Value to 65 gives Offset 15, and setting it to 40 gives -10. Changing Default
                // afterwards leaves Offset as it was until Value next changes.
                Offset = _Value - Default;
                // This second Value notification comes after Offset is updated, so a handler
                // reacting to Value reads the matching Offset; listeners receive Value twice per
                // change, with Offset's notification between the two when Offset changed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        private int offset;
        /// <summary>
        /// Offset can also be set directly, which moves neither Value nor Default, so Offset equals
        /// Value minus Default only after a Value assignment.
        /// </summary>
        public int Offset
        {
            get => offset;
            set
            {
                if (offset == value)
                    return;
                offset = value;
                OnPropertyChanged(nameof(Offset));
            }
        }

        private bool isSupported;
        public bool IsSupported
        {
            get => isSupported;
            set
            {
                if (isSupported == value)
                    return;
                isSupported = value;
                OnPropertyChanged(nameof(IsSupported));
            }
        }

        /// <summary>
        /// The null-conditional invoke makes this a no-op when nothing is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Holds a single bindable checked state, using the same guard-then-notify setter as the slider
    /// model.
    /// </summary>
    public class CheckedBindingModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool isChecked;
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Plain data holder without change notification: bindings to Identifier, Name or HardwareType
    /// are not refreshed when these are reassigned, while each MonitorBindingModel inside notifies
    /// on its own.
    /// </summary>
    public class HardwareBindingModel
    {
        public string Identifier { get; set; }

        public string Name { get; set; }

        public string HardwareType { get; set; }

        /// <summary>
        /// Starts as an empty dictionary so monitors can be added without a null check; Add throws
        /// for a key already present, while the indexer overwrites the existing entry.
        /// </summary>
        public Dictionary<string, MonitorBindingModel> Monitors { get; set; } = new Dictionary<string, MonitorBindingModel>();
    }

    /// <summary>
    /// Represents one monitored reading: its title, unit, display range and a history of values
    /// kept in an observable collection.
    /// </summary>
    public class MonitorBindingModel : PropertyChangedBase
    {
        private string unit;
        public string Unit
        {
            get => unit;
            set
            {
                if (string.Equals(unit, value, System.StringComparison.Ordinal))
                    return;
                unit = value;
                NotifyOfPropertyChange(nameof(Unit));
            }
        }

        private string title;
        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value, System.StringComparison.Ordinal))
                    return;
                title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        /// <summary>
        /// Maximum and Minimum are independent; nothing requires Minimum to stay at or below
        /// Maximum, or clamps Values to them.
        /// </summary>
        private double maximum;
        public double Maximum
        {
            get => maximum;
            set
            {
                if (maximum == value)
                    return;
                maximum = value;
                NotifyOfPropertyChange(nameof(Maximum));
            }
        }

        private double minimum;
        public double Minimum
        {
            get => minimum;
            set
            {
                if (minimum == value)
                    return;
                minimum = value;
                NotifyOfPropertyChange(nameof(Minimum));
            }
        }

        /// <summary>
        /// Starts as an empty collection so views can bind before any reading arrives.
        /// </summary>
        private BindableCollection<double> values = new BindableCollection<double>();

        public BindableCollection<double> Values
        {
            get => values;
            set
            {
                // The stored collection is compared with the new one by reference, so only
                // assigning a different collection raises a Values notification; adding or
                // removing items in the current one is reported through the collection's own
                // change events.
                if (Equals(Values, value))
                    return;
                values = value;
                NotifyOfPropertyChange(nameof(Values));
            }
        }
    }

    /// <summary>
    /// Holds a network snapshot whose speeds are already formatted strings with the units kept
    /// apart, starting at "0.0" and "KB/s", so the updater sets the number text and its unit
    /// together.
    /// </summary>
    public class NetInfoBindingModel : PropertyChangedBase
    {
        private string networkName;
        public string NetworkName
        {
            get => networkName;
            set
            {
                if (string.Equals(networkName, value, System.StringComparison.Ordinal))
                    return;
                networkName = value;
                NotifyOfPropertyChange(nameof(NetworkName));
            }
        }

        private string netType;
        public string NetType
        {
            get => netType;
            set
            {
                if (string.Equals(netType, value, System.StringComparison.Ordinal))
                    return;
                netType = value;
                NotifyOfPropertyChange(nameof(NetType));
            }
        }

        private string uploadSpeed = "0.0";
        public string UploadSpeed
        {
            get => uploadSpeed;
            set
            {
                if (string.Equals(uploadSpeed, value, System.StringComparison.Ordinal))
                    return;
                uploadSpeed = value;
                NotifyOfPropertyChange(nameof(UploadSpeed));
            }
        }

        private string downloadSpeed = "0.0";
        public string DownloadSpeed
        {
            get => downloadSpeed;
            set
            {
                if (string.Equals(downloadSpeed, value, System.StringComparison.Ordinal))
                    return;
                downloadSpeed = value;
                NotifyOfPropertyChange(nameof(DownloadSpeed));
            }
        }

        private string uploadUnit = "KB/s";
        public string UploadUnit
        {
            get => uploadUnit;
            set
            {
                if (string.Equals(uploadUnit, value, System.StringComparison.Ordinal))
                    return;
                uploadUnit = value;
                NotifyOfPropertyChange(nameof(UploadUnit));
            }
        }

        private string downloadUnit = "KB/s";
        public string DownloadUnit
        {
            get => downloadUnit;
            set
            {
                if (string.Equals(downloadUnit, value, System.StringComparison.Ordinal))
                    return;
                downloadUnit = value;
                NotifyOfPropertyChange(nameof(DownloadUnit));
            }
        }
    }

    /// <summary>
    /// Keeps memory figures as three separate doubles; nothing ties UsedMemory and AvailableMemory
    /// to TotalMemory, so the updater sets all three and each raises its own notification.
    /// </summary>
    public class DRAMLoadInfoBindingModel : PropertyChangedBase
    {
        private double totalMemory;
        public double TotalMemory
        {
            get => totalMemory;
            set
            {
                if (totalMemory == value)
                    return;
                totalMemory = value;
                NotifyOfPropertyChange(nameof(TotalMemory));
            }
        }

        private double usedMemory;
        public double UsedMemory
        {
            get => usedMemory;
            set
            {
                if (usedMemory == value)
                    return;
                usedMemory = value;
                NotifyOfPropertyChange(nameof(UsedMemory));
            }
        }

        private double availableMemory;
        public double AvailableMemory
        {
            get => availableMemory;
            set
            {
                if (availableMemory == value)
                    return;
                availableMemory = value;
                NotifyOfPropertyChange(nameof(AvailableMemory));
            }
        }
    }

    /// <summary>
    /// Processor reading with the same layout as GPULoadInfoBindingModel; nothing keeps
    /// CoreClockValue at or below CoreClockMax.
    /// </summary>
    public class CPULoadInfoBindingModel : PropertyChangedBase
    {
        private string name;
        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value, System.StringComparison.Ordinal))
                    return;
                name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        private double load;
        public double Load
        {
            get => load;
            set
            {
                if (load == value)
                    return;
                load = value;
                NotifyOfPropertyChange(nameof(Load));
            }
        }

        private double coreTemp;
        public double CoreTemp
        {
            get => coreTemp;
            set
            {
                if (coreTemp == value)
                    return;
                coreTemp = value;
                NotifyOfPropertyChange(nameof(CoreTemp));
            }
        }

        private double coreClockValue;
        public double CoreClockValue
        {
            get => coreClockValue;
            set
            {
                if (coreClockValue == value)
                    return;
                coreClockValue = value;
                NotifyOfPropertyChange(nameof(CoreClockValue));
            }
        }

        private double coreClockMax;
        public double CoreClockMax
        {
            get => coreClockMax;
            set
            {
                if (coreClockMax == value)
                    return;
                coreClockMax = value;
                NotifyOfPropertyChange(nameof(CoreClockMax));
            }
        }
    }

    /// <summary>
    /// Graphics card counterpart of CPULoadInfoBindingModel, with identical fields and notification
    /// rules; the two types share no base beyond PropertyChangedBase.
    /// </summary>
    public class GPULoadInfoBindingModel : PropertyChangedBase
    {
        private string name;
        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value, System.StringComparison.Ordinal))
                    return;
                name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        private double load;
        public double Load
        {
            get => load;
            set
            {
                if (load == value)
                    return;
                load = value;
                NotifyOfPropertyChange(nameof(Load));
            }
        }

        private double coreTemp;
        public double CoreTemp
        {
            get => coreTemp;
            set
            {
                if (coreTemp == value)
                    return;
                coreTemp = value;
                NotifyOfPropertyChange(nameof(CoreTemp));
            }
        }

        private double coreClockValue;
        public double CoreClockValue
        {
            get => coreClockValue;
            set
            {
                if (coreClockValue == value)
                    return;
                coreClockValue = value;
                NotifyOfPropertyChange(nameof(CoreClockValue));
            }
        }

        private double coreClockMax;
        public double CoreClockMax
        {
            get => coreClockMax;
            set
            {
                if (coreClockMax == value)
                    return;
                coreClockMax = value;
                NotifyOfPropertyChange(nameof(CoreClockMax));
            }
        }
    }
}
