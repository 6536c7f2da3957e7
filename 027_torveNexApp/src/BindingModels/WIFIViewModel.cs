/*
 * Binds one Wi-Fi network entry, with SSID, signal value, MAC, password and two flags. Each is a
 * Stylet property that raises PropertyChanged only when the new value differs from the stored one.
 */
using Stylet;

namespace torveNex.App.BindingModels
{
    public class WIFIViewModel : PropertyChangedBase
    { 
        private string _ssid;
        public string Ssid
        {
            get => _ssid;
            set
            {
                if (string.Equals(_ssid, value))
                    return;

                _ssid = value;
                NotifyOfPropertyChange(nameof(Ssid));
            }
        }

        private int _rssi;
        public int Rssi
        {
            get => _rssi;
            set
            {
                // Rssi is stored as given with no range check; equal readings raise no notice, so
                // repeated scans of a steady signal leave bindings quiet.
                if (_rssi == value) 
                    return;

                _rssi = value;
                NotifyOfPropertyChange(nameof(Rssi));
            }
        }

        
        /// <summary>
        /// IsLook is a plain flag with no link to the other properties.
        /// </summary>
        private bool _isLook;
        public bool IsLook
        {
            get => _isLook;
            set
            {
                if (_isLook == value)
                    return;

                _isLook = value;
                NotifyOfPropertyChange(nameof(IsLook));
            }
        }

        
        private string _mac;
        public string Mac
        {
            get => _mac;
            set
            {
                // Static string.Equals is ordinal and null-safe, so a MAC that differs only in
                // letter case counts as a change.
                if (string.Equals(_mac , value))
                    return;

                _mac = value;
                NotifyOfPropertyChange(nameof(Mac));
            }
        }

        
        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                // An empty string and null are not equal here, so switching between them notifies.
                if (string.Equals(_password, value))
                    return;

                _password = value;
                NotifyOfPropertyChange(nameof(Password));
            }
        }

        
        /// <summary>
        /// Kept apart from Password; changing one does not touch the other.
        /// </summary>
        private bool _isPasswordBoxVisible;
        /// <summary>
        /// 密码输入框显示隐藏
        /// </summary> 
        public bool IsPasswordBoxVisible
        {
            get => _isPasswordBoxVisible;
            set
            {
                if (_isPasswordBoxVisible == value)
                    return;

                _isPasswordBoxVisible = value;
                NotifyOfPropertyChange(nameof(IsPasswordBoxVisible));
            }
        }
    }
}
