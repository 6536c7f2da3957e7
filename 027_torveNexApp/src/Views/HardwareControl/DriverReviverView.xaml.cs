/*
 * Plays the ShowStoryboard resource when this control, or a child element whose IsVisibleChanged
 * is wired to Control_IsVisibleChanged in XAML, becomes visible, and HiddenStoryboard when it
 * becomes hidden. Both handlers look the storyboards up from this control's resources.
 */
using Stylet;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.HardwareControl
{
    /// <summary>
    /// DriverReviverView.xaml 的交互逻辑
    /// </summary>
    public partial class DriverReviverView : UserControl
    {
        public DriverReviverView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// IsVisible already holds the new state here, so the storyboard chosen matches it.
        /// Dispatcher.Invoke runs the lookup and Begin on the control's own dispatcher thread.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                Dispatcher.Invoke(() =>
                {
                    var storyboard = (this.FindResource("ShowStoryboard") as Storyboard);
                    storyboard.Begin(this);
                });
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    var storyboard = (this.FindResource("HiddenStoryboard") as Storyboard);
                    storyboard.Begin(this);
                });
            }
        }

        private void Control_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The direct cast means this handler suits only FrameworkElement senders. The
            // storyboard is begun with the child, not this control, as its containing object.
            var child= (FrameworkElement)sender;
            if (child.IsVisible)
            {
                Dispatcher.Invoke(() =>
                {
                    var storyboard = (this.FindResource("ShowStoryboard") as Storyboard);
                    storyboard.Begin(child);
                });
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    var storyboard = (this.FindResource("HiddenStoryboard") as Storyboard);
                    storyboard.Begin(child);
                });
            }
        }
    }
}
