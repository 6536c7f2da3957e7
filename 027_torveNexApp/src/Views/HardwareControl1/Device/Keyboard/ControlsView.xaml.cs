/*
 * Code-behind for a keyboard controls view that does nothing beyond loading its XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace torveNex.App.Views.HardwareControl1.Device.Keyboard
{
    /// <summary>
    /// ControlsView.xaml 的交互逻辑
    /// </summary>
    public partial class ControlsView : UserControl
    {
        public ControlsView()
        {
            InitializeComponent();
        }
    }
}
