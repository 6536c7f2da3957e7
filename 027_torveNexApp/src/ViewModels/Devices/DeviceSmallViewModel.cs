/*
 * Backs a compact device list: Devices is replaced as a whole, and double-clicking an item raises
 * SelectedDeviceChanged with that item.
 */
using System.Collections.Generic;
using Stylet;

namespace torveNex.App.ViewModels.Devices
{
    public class DeviceSmallViewModel : Screen
    {
        public event SelectedDeviceChanged SelectedDeviceChanged;

        private IEnumerable<BaseDevice> devices;

        public IEnumerable<BaseDevice> Devices
        {
            get { return devices; }
            set
            {
                if (Equals(Devices, value))
                {
                    return;
                }

                devices = value;
                OnPropertyChanged("Devices");
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
        }

        public void ItemDoubleClick(object obj)
        {
            // Nothing is raised when no handler is attached. If obj is not a BaseDevice, the as
            // cast hands null to the handlers.
            if (SelectedDeviceChanged != null)
            {
                SelectedDeviceChanged(obj as BaseDevice);
            }

        }
    }
}
