/*
 * Code-behind for the LCD view that does nothing beyond loading its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.LCD
{
    /// <summary>
    /// LCDView.xaml 的交互逻辑
    /// </summary>
    public partial class LCDView : UserControl
    {
        public LCDView()
        {
            InitializeComponent();
        }
    }
}
