/*
 * Replays the ShowStoryboard resource whenever this LCD page is shown, giving it the same entrance
 * animation on every visit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.Hardware.LCD
{
    /// <summary>
    /// LCD4View.xaml 的交互逻辑
    /// </summary>
    public partial class LCD4View : UserControl
    {
        public LCD4View()
        {
            InitializeComponent();
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            // The check skips the event raised when the page is hidden, so leaving never restarts
            // the animation.
            if (IsVisible)
            {
                Dispatcher.Invoke(() =>(FindResource("ShowStoryboard") as Storyboard).Begin(this));
            }
        }
    }
}
