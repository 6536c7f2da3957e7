/*
 * Holds one processor core's readings for data binding. Each setter stores the new value and
 * raises a change notification through the Stylet base class only when the value actually differs,
 * so repeated polling with unchanged numbers causes no view updates.
 */
using System;
using Stylet;

namespace dravoLia.Lite.BindingModels
{
    public class CPULoadInfoBindingModel : PropertyChangedBase
    {
        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                // The comparison is ordinal, so names that differ only in case, such as "Core 1"
                // and "core 1", count as a change and notify.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        private double _load;

        public double Load
        {
            get => _load;
            set
            {
                // This is exact double equality, so even a 0.0001 difference notifies. NaN never
                // equals itself, so assigning NaN notifies every time.
                if (_load == value) return;
                _load = value;
                NotifyOfPropertyChange(nameof(Load));
            }
        }

        private double _coreTemp;

        public double CoreTemp
        {
            get => _coreTemp;
            set
            {
                if (_coreTemp == value) return;
                _coreTemp = value;
                NotifyOfPropertyChange(nameof(CoreTemp));
            }
        }

        private double _coreClockValue;

        public double CoreClockValue
        {
            get => _coreClockValue;
            set
            {
                if (_coreClockValue == value) return;
                _coreClockValue = value;
                NotifyOfPropertyChange(nameof(CoreClockValue));
            }
        }

        private double _coreClockMax;

        public double CoreClockMax
        {
            get => _coreClockMax;
            set
            {
                if (_coreClockMax == value) return;
                _coreClockMax = value;
                NotifyOfPropertyChange(nameof(CoreClockMax));
            }
        }

        private double _volt;

        public double Volt
        {
            get => _volt;
            set
            {
                if (_volt == value) return;
                _volt = value;
                NotifyOfPropertyChange(nameof(Volt));
            }
        }
    }
}
