/*
 * A bindable fan-profile entry that holds a display name, an id and a name-producing delegate.
 * Each setter raises a change notification only when the value actually differs. Refresh resets
 * the name to the current default-profile name when the id identifies the default profile.
 */
using System;
using Stylet;
using torveNex.ConfigManager.Configs.PowerSupply;

namespace torveNex.App.ViewModels.HardwareControl1.Device.PowerSupply
{
    public class PowerSupplyFanProfileOption : PropertyChangedBase
    {
        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                // The comparison is ordinal, so a change that differs only in letter case still
                // counts as a change and is stored.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;
                SetAndNotify(ref _name, value);
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public Guid Id
        {
            get => _id;
            set
            {
                if (_id == value)
                    return;
                _id = value;
                NotifyOfPropertyChange(nameof(Id));
            }
        }

        private Guid _id;

        public Func<string> NameFunc
        {
            get => _nameFunc;
            set
            {
                if (Equals(_nameFunc, value))
                    return;
                _nameFunc = value;
                NotifyOfPropertyChange(nameof(NameFunc));
            }
        }

        private Func<string> _nameFunc;

        public void Refresh()
        {
            // Only the default profile is renamed; a custom profile keeps whatever Name was last
            // assigned.
            if (PowerSupplyFanConfigHelper.IsDefaultProfile(Id))
            {
                Name = PowerSupplyFanCtrlViewModel.GetDefaultProfileName();
            }
        }
    }
}
