/*
 * Code-behind for a user control whose only logic enables the AllGird element when the led element
 * gets a mouse press; its Loaded handler just records that a load has happened.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.HardwareControl1.Device.GlobalLighting
{
    /// <summary>
    /// GlobalLEDView.xaml 的交互逻辑
    /// </summary>
    public partial class GlobalLEDView : UserControl
    {
        private bool Init;

        public GlobalLEDView()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!Init)
            {
                Init = true;
            }
        }

        private void led_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AllGird.IsEnabled = true;
        }
    }
}
