/*
 * Drives the fade effects of the system information panel. The whole view fades in whenever its
 * visibility changes, and the fan control button fades in when it becomes visible. A mask over the
 * grid fades in while a progress ring is active, then fades out and collapses when the ring stops.
 * The storyboards come from the view's resources, and their 0.2 second length matches the delay
 * used before the mask collapses.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views
{
    public partial class SystemInfoView : UserControl
    {
        public SystemInfoView()
        {
            InitializeComponent();
        }

        //Button
        private void Button_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged also fires when the button hides; only the shown case animates.
            if (uiFanControl.IsVisible)
            {
                uiFanControl.BeginAnimation(Button.OpacityProperty, ShowAnimation);
            }
        }

        /// <summary>
        /// Reused 0.4 second fade for the fan button, twice the length of the resource storyboards.
        /// </summary>
        private DoubleAnimation ShowAnimation = new DoubleAnimation()
        {
            From = 0,
            To = 1,
            Duration = TimeSpan.FromSeconds(0.4),
        };

        /// <summary>
        /// Starts the fade-in storyboard on every visibility change, whether the view was shown or
        /// hidden.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                (this.FindResource("ShowStoryboard") as Storyboard).Begin(this);
            });
        }

        private void ProgressRing_IsActiveChangedEvent(object sender, Controls.IsActiveChangedEventArgs eventArgs)
        {
            if (sender != null)
            {
                var progressRing = (Controls.ProgressRing)sender;
                if (progressRing.IsActive)
                {
                    // The mask is made visible before its fade-in starts, so the animation can be
                    // seen.
                    uiMask.Visibility = Visibility.Visible;
                    Dispatcher.Invoke(() =>
                    {
                        var storyboard = this.FindResource("ShowStoryboard") as Storyboard;
                        storyboard.Begin(uiMask);

                    });

                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        var storyboard = this.FindResource("HiddenStoryboard") as Storyboard;
                        storyboard.Begin(uiMask);
                    });

                    // Waits 200 ms off the UI thread, matching HiddenStoryboard's duration, so the
                    // fade-out finishes before the mask collapses; the collapse goes back to the
                    // UI thread through the dispatcher.
                    Task.Run(() =>
                    {
                        Thread.Sleep(200);
                        Dispatcher.Invoke(() =>
                        {
                            if (!progressRing.IsActive)
                                uiMask.Visibility = Visibility.Collapsed;
                        });
                    });
                }
            }
        }
    }
}
