/*
 * Describes one driver entry for binding: name, type, two version strings, system, link, local
 * path, an update flag, and a download progress value with its state. Every setter follows the
 * same pattern: it skips equal values, and otherwise stores the value and raises a notification
 * named after the property, so bound views refresh only on real changes. No property reads or sets
 * another, so callers may assign them in any order.
 */
using Stylet;

namespace torveNex.App.BindingModels
{
    public class DriverInfoModel : PropertyChangedBase
    {
        private string _driverName;
        private string _driverType;
        private string _driverVersions;
        private string _nowDriverVersions;
        private string _system;
        private double _progress;
        private ProgressType _progressType;
        private string _linkAddress;
        private bool _notUpdate;
        private string _localUri;

        public string DriverName
        {
            get => _driverName;
            set
            {
                // For two strings, string.Equals compares ordinally and treats two nulls as equal,
                // so clearing a name that is already null raises nothing.
                if (string.Equals(_driverName, value)) return;
                _driverName = value;
                NotifyOfPropertyChange(nameof(DriverName));
            }
        }

        public string DriverType
        {
            get => _driverType;
            set
            {
                if (string.Equals(_driverType, value)) return;
                _driverType = value;
                NotifyOfPropertyChange(nameof(DriverType));
            }
        }

        public string DriverVersions
        {
            get => _driverVersions;
            set
            {
                if (string.Equals(_driverVersions, value)) return;
                _driverVersions = value;
                NotifyOfPropertyChange(nameof(DriverVersions));
            }
        }

        /// <summary>
        /// NowDriverVersions is held apart from DriverVersions so a view can show both; nothing
        /// here compares or syncs them.
        /// </summary>
        public string NowDriverVersions
        {
            get => _nowDriverVersions;
            set
            {
                if (string.Equals(_nowDriverVersions, value)) return;
                _nowDriverVersions = value;
                NotifyOfPropertyChange(nameof(NowDriverVersions));
            }
        }

        public string System
        {
            get => _system;
            set
            {
                if (string.Equals(_system, value)) return;
                _system = value;
                NotifyOfPropertyChange(nameof(System));
            }
        }

        /// <summary>
        /// Progress is stored as given, with no range check, so a value such as 150 or -1 is kept
        /// and notified as is.
        /// </summary>
        public double Progress
        {
            get => _progress;
            set
            {
                // This is exact equality, so any tiny change notifies, and NaN notifies on every
                // assignment.
                if (_progress == value) return;
                _progress = value;
                NotifyOfPropertyChange(nameof(Progress));
            }
        }

        /// <summary>
        /// ProgressType is independent of Progress: setting one never touches the other, so
        /// updating a download's state and amount takes two assignments and raises two
        /// notifications.
        /// </summary>
        public ProgressType ProgressType
        {
            get => _progressType;
            set
            {
                if (_progressType == value) return;
                _progressType = value;
                NotifyOfPropertyChange(nameof(ProgressType));
            }
        }

        public string LinkAddress
        {
            get => _linkAddress;
            set
            {
                if (string.Equals(_linkAddress, value)) return;
                _linkAddress = value;
                NotifyOfPropertyChange(nameof(LinkAddress));
            }
        }

        public bool NotUpdate
        {
            get => _notUpdate;
            set
            {
                if (_notUpdate == value) return;
                _notUpdate = value;
                NotifyOfPropertyChange(nameof(NotUpdate));
            }
        }

        public string LocalUri
        {
            get => _localUri;
            set
            {
                if (string.Equals(_localUri, value)) return;
                _localUri = value;
                NotifyOfPropertyChange(nameof(LocalUri));
            }
        }
    }
}
