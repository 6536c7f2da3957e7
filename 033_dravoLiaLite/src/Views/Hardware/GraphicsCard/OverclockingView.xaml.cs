/*
 * Replays the ShowStoryboard entrance animation on the card overclocking page each time it becomes
 * visible; the code-behind holds no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace dravoLia.Lite.Views.Hardware.GraphicsCard
{
    /// <summary>
    /// OverclockingView.xaml 的交互逻辑
    /// </summary>
    public partial class OverclockingView : UserControl
    {
        public OverclockingView()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (IsVisible)
            {
                // Passing this as the containing object lets the storyboard find the named
                // elements inside this page.
                Dispatcher.Invoke(() =>(FindResource("ShowStoryboard") as Storyboard).Begin(this));
            }
        }
    }

}
