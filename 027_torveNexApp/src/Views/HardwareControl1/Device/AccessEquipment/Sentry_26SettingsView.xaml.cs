/*
 * Code-behind for a settings view that does nothing beyond loading its XAML layout in the
 * constructor.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using torveNex.App.Utils;
using torveNex.Utils;

namespace torveNex.App.Views.HardwareControl1.Device.AccessEquipment
{
    /// <summary>
    /// Sentry_26SettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class Sentry_26SettingsView : UserControl
    {
        public Sentry_26SettingsView()
        {
            InitializeComponent();
        }
    }
}
