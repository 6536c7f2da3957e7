/*
 * Runs the ShowStoryboard entrance animation whenever this LCD page turns visible, replaying it on
 * every return.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.Hardware.LCD
{
    /// <summary>
    /// LCD2View.xaml 的交互逻辑
    /// </summary>
    public partial class LCD2View : UserControl
    {
        public LCD2View()
        {
            // Loads the XAML, including the resources that FindResource later looks up by key.
            InitializeComponent();
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (IsVisible)
            {
                Dispatcher.Invoke(() =>(FindResource("ShowStoryboard") as Storyboard).Begin(this));
            }
        }
    }
}
