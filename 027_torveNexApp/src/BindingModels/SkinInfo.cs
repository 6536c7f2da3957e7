/*
 * Describes one selectable skin by title, image path and a lock flag. Each is a Stylet-notifying
 * property whose setter skips equal values and notifies only after it stores a new one.
 */
using Stylet;
using System;

namespace torveNex.App.BindingModels
{
    public class SkinInfo : PropertyChangedBase
    {
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                // Ordinal, so a path that differs only in letter case counts as a change and
                // notifies.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        private string _imagePath;
        public string ImagePath
        {
            get => _imagePath;
            set
            {
                if (string.Equals(_imagePath, value, StringComparison.Ordinal))
                    return;
                _imagePath = value;
                NotifyOfPropertyChange(nameof(ImagePath));
            }
        }

        /// <summary>
        /// Starts as true, so a new SkinInfo reports itself locked until a caller clears the flag.
        /// </summary>
        private bool _isLock = true;
        public bool IsLock
        {
            get => _isLock;
            set
            {
                if (_isLock == value)
                    return;
                _isLock = value;
                NotifyOfPropertyChange(nameof(IsLock));
            }
        }
    }
}
