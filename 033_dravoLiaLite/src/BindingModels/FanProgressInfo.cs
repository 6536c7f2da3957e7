/*
 * Bindable fan entry holding a string key, a display name and an integer value. Each setter stores
 * the new value and raises a Stylet change notification, but only when the value actually differs
 * from the stored one.
 */
using Stylet;
using System;

namespace dravoLia.Lite.BindingModels
{
    public class FanProgressInfo : PropertyChangedBase
    {
        private string _Key;

        public string Key
        {
            get {
                return _Key;
            }
            set {
                // The ordinal comparison counts case, so changing "fan" to "Fan" still notifies.
                // Setting null when the field is already null is skipped.
                if (String.Equals(_Key, value, StringComparison.Ordinal))
                    return;
                _Key = value;
                NotifyOfPropertyChange("Key");
            } 
        }

        private string _Name;

        public string Name
        {
            get {
                return _Name;
            }
            set {
                if (String.Equals(_Name, value, StringComparison.Ordinal))
                    return;
                _Name = value;
                NotifyOfPropertyChange("Name");
            } 
        }

        private int _Value;

        public int Value
        {
            get {
                return _Value;
            }
            set {
                if (_Value == value)
                    return;
                _Value = value;
                NotifyOfPropertyChange("Value");
            } 
        }
    }
}
