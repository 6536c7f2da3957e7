/*
 * A Stylet screen that serves as the base for device view models. It exposes its DisplayName as
 * Name, itself as Screen, a thumbnail, and a DeviceType that only subclasses may set. Each setter
 * raises a change notification only when the new value differs.
 */
using System;
using torveNex.App.BindingModels;
using Stylet;

namespace torveNex.App.ViewModels.Devices
{
    public class BaseDevice : Screen, IDevice
    {
        /// <summary>
        /// Name has no backing field and always reads DisplayName, so it follows any DisplayName
        /// change without keeping a copy.
        /// </summary>
        public string Name { get { return DisplayName; } }

        public string Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                if (String.Equals(_thumbnail, value, StringComparison.Ordinal)) return;
                _thumbnail = value;
                NotifyOfPropertyChange(() => Thumbnail);
            }
        }

        /// <summary>
        /// Returns this instance, so code that holds only an IDevice can reach the Screen without a
        /// cast.
        /// </summary>
        public Screen Screen
        {
            get { return this; }
        }

        public DeviceType DeviceType
        {
            get { return _deviceType; }
            protected set
            {
                if (Equals(_deviceType, value)) return;
                _deviceType = value;
                NotifyOfPropertyChange(() => DeviceType);
            }
        }

        private string _thumbnail;
        private DeviceType _deviceType;
    }
}
