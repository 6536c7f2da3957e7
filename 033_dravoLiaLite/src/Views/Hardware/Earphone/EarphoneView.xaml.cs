/*
 * Replays the ShowStoryboard entrance animation on the main headset page each time it becomes
 * visible, unlike the headset lighting and settings pages.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.Hardware.Earphone
{
    /// <summary>
    /// EarphoneView.xaml 的交互逻辑
    /// </summary>
    public partial class EarphoneView : UserControl
    {
        public EarphoneView()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            // The event also fires on hide, so only the visible state starts the storyboard.
            if (IsVisible)
            {
                Dispatcher.Invoke(() =>(FindResource("ShowStoryboard") as Storyboard).Begin(this));
            }
        }
    }
}
