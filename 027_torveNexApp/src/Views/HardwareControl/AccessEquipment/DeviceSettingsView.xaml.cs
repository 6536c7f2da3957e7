/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent to build it
 * from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl.AccessEquipment
{
    /// <summary>
    /// DeviceSettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceSettingsView : UserControl
    {
        public DeviceSettingsView()
        {
            InitializeComponent();
        }
    }
}
