/*
 * Starts the ShowStoryboard entrance animation each time this LCD page becomes visible, so it
 * replays on every visit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.Hardware.LCD
{
    /// <summary>
    /// LCD3View.xaml 的交互逻辑
    /// </summary>
    public partial class LCD3View : UserControl
    {
        public LCD3View()
        {
            InitializeComponent();
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (IsVisible)
            {
                // Dispatcher.Invoke runs the start synchronously on this control's dispatcher
                // thread.
                Dispatcher.Invoke(() =>(FindResource("ShowStoryboard") as Storyboard).Begin(this));
            }
        }
    }
}
