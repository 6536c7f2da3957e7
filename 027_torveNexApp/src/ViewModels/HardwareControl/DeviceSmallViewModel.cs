/*
 * Holds a list of devices and the one currently selected, and passes that selection on through
 * SelectedDeviceChanged when SelectionChanged is called. Both setters raise a notification only
 * when the new value is not equal to the stored one.
 */
using System;
using System.Collections.Generic;
using torveNex.App.BindingModels;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl
{
    public class DeviceSmallViewModel : Screen
    {
        public DeviceSmallViewModel()
        {

        }

        IEnumerable<BaseDevice> devices;
        public IEnumerable<BaseDevice> Devices
        {
            get { return devices; }
            set
            {
                if (object.Equals(devices, value)) return;
                devices = value;
                OnPropertyChanged(nameof(Devices));
            }
        }

        BaseDevice selectDevice;
        public BaseDevice SelectDevice
        {
            get { return selectDevice; }
            set
            {
                if (object.Equals(selectDevice, value)) return;
                selectDevice = value;
                OnPropertyChanged(nameof(SelectDevice));
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
        }

        public event SelectedDeviceChanged SelectedDeviceChanged;

        public void SelectionChanged()
        {
            // Sends the current SelectDevice, which may be null. Nothing happens when there is no
            // subscriber.
            if (SelectedDeviceChanged != null)
                SelectedDeviceChanged(SelectDevice);
        }

    }
}
