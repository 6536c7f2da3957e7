/*
 * Holds only the constructor that loads the markup for the device settings view.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.AccessEquipment
{
    /// <summary>
    /// DeviceSettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceSettingsView
    {
        public DeviceSettingsView()
        {
            InitializeComponent();
        }
    }
}
