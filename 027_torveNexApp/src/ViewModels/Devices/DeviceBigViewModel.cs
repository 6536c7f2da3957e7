/*
 * Holds the device collection shown in a view. When an item is double-clicked, it raises
 * SelectedDeviceChanged with that item.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Stylet;

namespace torveNex.App.ViewModels.Devices
{
    public class DeviceBigViewModel : Screen
    {
        public event SelectedDeviceChanged SelectedDeviceChanged;

        public IEnumerable<BaseDevice> Devices
        {
            get { return _devices; }
            set
            {
                if (Equals(Devices, value)) return;
                _devices = value;
                NotifyOfPropertyChange(() => Devices);
            }
        }

        /// <summary>
        /// An argument that is not a BaseDevice reaches subscribers as null because of the "as"
        /// cast. Nothing is raised when there are no subscribers.
        /// </summary>
        public void ItemDoubleClick(object obj)
        {
            if (SelectedDeviceChanged != null)
            {
                SelectedDeviceChanged(obj as BaseDevice);
            }
        }

        private IEnumerable<BaseDevice> _devices;
    }
}
