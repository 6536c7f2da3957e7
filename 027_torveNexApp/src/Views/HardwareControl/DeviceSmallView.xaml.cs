/*
 * Code-behind for a user control that only loads its XAML-defined content on construction.
 */
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl
{
    /// <summary>
    /// DeviceSmallView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceSmallView : UserControl
    {
        public DeviceSmallView()
        {
            InitializeComponent();
        }
    }
}
