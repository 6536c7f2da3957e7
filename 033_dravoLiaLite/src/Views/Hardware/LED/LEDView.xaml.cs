/*
 * Replays the ShowStoryboard resource on this LED page each time the page becomes visible, so the
 * entrance animation runs on every visit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.Hardware.LED
{
    /// <summary>
    /// LEDView.xaml 的交互逻辑
    /// </summary>
    public partial class LEDView : UserControl
    {
        public LEDView()
        {
            InitializeComponent();
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            // Hiding the page also raises this event, but only the shown state starts the
            // animation.
            if (IsVisible)
            {
                Dispatcher.Invoke(() =>(FindResource("ShowStoryboard") as Storyboard).Begin(this));
            }
        }
    }
}
