/*
 * Plays the page's ShowStoryboard entrance animation each time this LCD page is shown; hiding the
 * page does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace dravoLia.Lite.Views.Hardware.LCD
{
    /// <summary>
    /// LCD1View.xaml 的交互逻辑
    /// </summary>
    public partial class LCD1View : UserControl
    {
        public LCD1View()
        {
            InitializeComponent();
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (IsVisible)
            {
                // Begin(this) resolves the storyboard's target names in this control's scope, and
                // FindResource throws if the key is missing.
                Dispatcher.Invoke(() =>(FindResource("ShowStoryboard") as Storyboard).Begin(this));
            }
        }
    }
}
