/*
 * A Stylet screen that supplies the IDevice members. Name mirrors DisplayName, and Screen returns
 * the object itself. Thumbnail and DeviceType notify bound views only when the value really
 * changes, and only subclasses can set DeviceType.
 */
using System;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl
{
    public class BaseDevice : Screen, IDevice
    {
        public string Name => DisplayName;

        private string thumbnail;

        public string Thumbnail
        {
            get { return thumbnail; }
            set
            {
                // The ordinal comparison means a change in letter case alone still counts as a new
                // value and raises a notification.
                if (String.Equals(thumbnail, value, StringComparison.Ordinal)) return;
                thumbnail = value;
                NotifyOfPropertyChange(nameof(Thumbnail));
            }
        }

        public Screen Screen => this;

        private BindingModels.DeviceType deviceType;

        public BindingModels.DeviceType DeviceType
        {
            get { return deviceType; }
            protected set
            {
                if (deviceType == value) return;
                deviceType = value;
                NotifyOfPropertyChange(nameof(DeviceType));
            }
        }
    }
}
