/*
 * Bindable description of a device: a name, a Stylet Screen to show for it, and a DeviceType. Each
 * setter raises a change notification only when the new value differs from the stored one.
 */
using dravoLia.Lite.Common;
using Stylet;
using System;

namespace dravoLia.Lite.BindingModels
{
    public class BaseDevice : PropertyChangedBase
    {
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                // Uses the static string.Equals, so two nulls count as equal and raise no
                // notification.
                if (string.Equals(name, value)) return;
                name = value;
                NotifyOfPropertyChange("Name");
            }
        }
        private Screen screen;
        /// <summary>
        /// 用于绑定的界面
        /// </summary>
        public Screen Screen
        {
            get { return screen; }
            set
            {
                // The static object.Equals counts two nulls as equal and defers to a Screen's own
                // Equals override, so a different but equal instance raises no notification.
                if (Equals(screen, value)) return;
                screen = value;
                NotifyOfPropertyChange("Screen");
            }
        }

        private DeviceType devicetype;
        /// <summary>
        /// 指示是什么设备...
        /// </summary>
        public DeviceType DeviceType
        {
            get { return devicetype; }
            set
            {
                if (devicetype == value) return;
                devicetype = value;
                NotifyOfPropertyChange("DeviceType");
            }
        }
    }
}
