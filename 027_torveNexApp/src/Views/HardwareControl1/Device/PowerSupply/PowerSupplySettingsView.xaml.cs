/*
 * Code-behind for a user control that only loads its XAML. Its behavior lives in markup and
 * bindings.
 */
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.PowerSupply
{
    /// <summary>
    /// PowerSupplySettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class PowerSupplySettingsView : UserControl
    {
        public PowerSupplySettingsView()
        {
            InitializeComponent();
        }
    }
}
