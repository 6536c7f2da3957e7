/*
 * Plays storyboards from resources when visibility changes. The control itself, or a child element
 * raising the event, gets "ShowStoryboard" on becoming visible and "HiddenStoryboard" on becoming
 * hidden. Both handlers look the storyboard up with FindResource and start it through
 * Dispatcher.Invoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1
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
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisible already holds the new value when this event fires, so it selects the
            // storyboard matching the new state.
            if (this.IsVisible) Dispatcher.Invoke(new Action(() =>
              {
                  (FindResource("ShowStoryboard") as System.Windows.Media.Animation.Storyboard).Begin(this);
              }));
        
            
            else Dispatcher.Invoke(new Action(() =>
            {
                (FindResource("HiddenStoryboard") as System.Windows.Media.Animation.Storyboard).Begin(this);
            }));
        }
        /// <summary>
        /// Animates the sender element, choosing show or hide from the sender's own IsVisible.
        /// </summary>
        private void Control_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var target = (FrameworkElement)sender;
            if (target.IsVisible) Dispatcher.Invoke(new Action(() =>
            {
                (FindResource("ShowStoryboard") as System.Windows.Media.Animation.Storyboard).Begin(target);
            }));
            else Dispatcher.Invoke(new Action(() =>
            {
                (FindResource("HiddenStoryboard") as System.Windows.Media.Animation.Storyboard).Begin(target);
            }));
        }
    }
}
