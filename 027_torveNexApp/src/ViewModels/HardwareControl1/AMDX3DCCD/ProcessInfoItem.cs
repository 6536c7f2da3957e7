/*
 * Holds one process row for a view: its id, name, memory figure, affinity mask, selection and
 * whitelist flags, and a CCD status kept as a code plus two text forms. Each setter returns early
 * when the new value equals the stored one, so only real changes reach bound views through
 * Stylet's change notification. The status strings start as "N/A", with the code set to the
 * not-available constant, until a caller assigns them.
 */
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.AMDX3DCCD
{
    public class ProcessInfoItem : PropertyChangedBase
    {
        /// <summary>
        /// Unlike the other properties, Pid stores the field directly and raises the notification
        /// by an explicit name, so renaming the property means updating that string too.
        /// </summary>
        public int Pid
        {
            get { return pid; }
            set
            {
                if (pid == value)
                {
                    return;
                }
                pid = value;
                NotifyOfPropertyChange("Pid");
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                // Ordinal comparison is case-sensitive and culture-free, so "ccd0" replacing
                // "CCD0" counts as a change; two nulls compare equal and are skipped.
                if (string.Equals(_name, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                SetAndNotify(ref _name, value);
                NotifyOfPropertyChange();
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }
                // SetAndNotify stores the value and raises the change; the argument-less
                // NotifyOfPropertyChange after it takes the property name from the calling member.
                SetAndNotify(ref _isSelected, value);
                NotifyOfPropertyChange();

            }
        }

        public bool IsWhitelisted
        {
            get { return _isWhitelisted; }
            set
            {
                if (_isWhitelisted == value)
                {
                    return;
                }
                SetAndNotify(ref _isWhitelisted, value);
                NotifyOfPropertyChange();
            }
        }

        public long MemoryMB
        {
            get { return _memoryMB; }
            set
            {
                if (_memoryMB == value)
                {
                    return;
                }
                SetAndNotify(ref _memoryMB, value);
                NotifyOfPropertyChange();

            }
        }

        public string CcdStatus
        {
            get { return _ccdStatus; }
            set
            {
                if (string.Equals(_ccdStatus, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                SetAndNotify(ref _ccdStatus, value);
                NotifyOfPropertyChange();
            }
        }

        public string CcdStatusCode
        {
            get { return _ccdStatusCode; }
            set
            {
                if (string.Equals(_ccdStatusCode, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                SetAndNotify(ref _ccdStatusCode, value);
                NotifyOfPropertyChange();
            }
        }

        public string CcdStatusDisplayText
        {
            get { return _ccdStatusDisplayText; }
            set
            {
                if (string.Equals(_ccdStatusDisplayText, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                SetAndNotify(ref _ccdStatusDisplayText, value);
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Stored as a signed 64-bit value, so a mask with the top bit set reads as negative.
        /// </summary>
        public long AffinityMask
        {
            get { return _affinityMask; }
            set
            {
                if (_affinityMask == value)
                {
                    return;
                }
                SetAndNotify(ref _affinityMask, value);
                NotifyOfPropertyChange();

            }
        }

        #region "private"
        /// <summary>
        /// pid
        /// </summary>
        private int pid;
        private string _name;
        private bool _isSelected;
        private bool _isWhitelisted;
        private long _memoryMB;
        private string _ccdStatus = "N/A";
        /// <summary>
        /// A const may be used here before its declaration below; it makes a new item's code
        /// NotAvailable, matching the "N/A" texts.
        /// </summary>
        private string _ccdStatusCode = CcdStatusCodeNotAvailable;
        private string _ccdStatusDisplayText = "N/A";
        private long _affinityMask;
        /// <summary>
        /// These are the values expected in CcdStatusCode; the setter compares exactly, so callers
        /// must use these strings with the same casing.
        /// </summary>
        public const string CcdStatusCodeCcd0 = "CCD0";
        public const string CcdStatusCodeCcd1 = "CCD1";
        public const string CcdStatusCodeFullCores = "FullCores";
        public const string CcdStatusCodeNotAvailable = "NotAvailable";
        public const string CcdStatusCodeUnknown = "Unknown";

        #endregion

    }
}
