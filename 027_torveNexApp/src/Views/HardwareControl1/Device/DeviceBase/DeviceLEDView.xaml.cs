/*
 * Code-behind for the device lighting view. Any mouse button press on the control enables LEDGrid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace torveNex.App.Views.HardwareControl1.Device.DeviceBase
{
    /// <summary>
    /// DeviceLEDView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceLEDView
    {
        public DeviceLEDView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 背景网格点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Nothing in this code turns LEDGrid off again. It stays enabled after the first
            // press.
            LEDGrid.IsEnabled = true;
        }
    }
}
