/*
 * Plays an entrance animation and an exit animation for a desktop setup scene, and keeps one of
 * three GIF backgrounds loaded. When the control becomes visible while its Tag is true, it first
 * scales each visible device up from a shrunk, lowered position to slightly oversized. When the
 * display's ScaleX animation completes, every device settles to normal size and the ShowStoryboard
 * resource starts. SetHidden runs the reverse and ends with HiddenStoryboard. The entrance clears
 * Tag, so the owner must set it to true again to replay it. Index picks the GIF on first load, and
 * a one-minute timer reapplies it while the control is visible.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using torveNex.App.Utils;
using torveNex.Utils;

namespace torveNex.App.Views.HardwareControl1.DesktopCollocation
{
    /// <summary>
    /// DesktopCollocationView.xaml 的交互逻辑
    /// </summary>
    public partial class DesktopCollocationView : UserControl
    {
        public DesktopCollocationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read on every LoadGif call: 0 shows Meteor, 1 shows Light, 2 shows Rain, and any other
        /// value leaves the images untouched. A change made after loading appears at the next timer
        /// tick while the control is visible.
        /// </summary>
        public int Index;

        /// <summary>
        /// Copy of the Tag flag; true means the next visibility change should play the entrance
        /// animation.
        /// </summary>
        bool IsRun;

        /// <summary>
        /// Guards Load so that it runs only on the first Loaded event, even if the control is
        /// loaded again later.
        /// </summary>
        bool Init;

        /// <summary>
        /// Created once in Load with a one-minute interval; each tick reloads the selected GIF
        /// while the control is visible.
        /// </summary>
        DispatcherTimer RefreshTokenTimer;

        /// <summary>
        /// Shrunk scale shared by both animations: the entrance starts from it and SetHidden ends
        /// at it.
        /// </summary>
        double Scale = 0.1;

        /// <summary>
        /// Overshoot target of the entrance; the settle step then brings every scale from 1.1 back
        /// down to 1.
        /// </summary>
        double MaxScale = 1.1;

        /// <summary>
        /// Y offset in device-independent units from which the display rises during the entrance,
        /// and to which it drops in SetHidden.
        /// </summary>
        double From = 75;

        double ComputerFrom = 85;

        /// <summary>
        /// Used for both the notebook and the headphones, so both rise from 20 units below their
        /// rest position.
        /// </summary>
        double NotebookFrom = 20;

        /// <summary>
        /// With the 0.3 s grow phase, the first 0.225 s are spent accelerating, so items start
        /// slowly and arrive fast.
        /// </summary>
        double AccelerationRatio = 0.75;

        /// <summary>
        /// With the 0.2 s settle phase, the first 0.1 s are spent accelerating; the whole entrance
        /// takes 0.3 + 0.2 = 0.5 s.
        /// </summary>
        double AccelerationRatio1 = 0.5;

        double time = 0.3;

        double time1 = 0.2;

        /// <summary>
        /// Fires on both showing and hiding. Tag is read as a boxed bool: a null or false Tag means
        /// nothing is played.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Tag == null)
            {
                return;
            }

            IsRun = (bool)Tag;

            if (!IsRun)
            {
                return;
            }

            // The body is queued and then marshalled back to the UI thread, where the transforms
            // are animated. IsVisible is checked there, which filters out the hide event and any
            // hide that happens before the queued work runs.
            Task.Run(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    if (IsVisible)
                    {
                        // Grows the scale from 0.1 to 1.1 over 0.3 s. This is the only animation
                        // with the Completed handler, so the settle phase runs once per entrance
                        // rather than once per transform.
                        var animation = new DoubleAnimation();
                        animation.From = Scale;
                        animation.To = MaxScale;
                        animation.Duration = new Duration(TimeSpan.FromSeconds(time));
                        animation.AccelerationRatio = AccelerationRatio;
                        animation.Completed += ShowScaleAnimation_Completed;

                        // Same values as the first animation; one timeline instance drives ScaleY
                        // here and both axes of every other device.
                        var animation1 = new DoubleAnimation();
                        animation1.From = Scale;
                        animation1.To = MaxScale;
                        animation1.Duration = new Duration(TimeSpan.FromSeconds(time));
                        animation1.AccelerationRatio = AccelerationRatio;

                        var animation2 = new DoubleAnimation();
                        // Positive Y is downward, so the display rises from 75 units below its
                        // rest position to 0.
                        animation2.From = From;
                        animation2.To = 0;
                        animation2.Duration = new Duration(TimeSpan.FromSeconds(time));
                        animation2.AccelerationRatio = AccelerationRatio;

                        DisplayScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                        DisplayScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);
                        DisplayTranslateTransform.BeginAnimation(TranslateTransform.YProperty, animation2);

                        // The keyboard, computer, notebook and headphones are animated only when
                        // they are visible, while the mouse always is; hidden items keep their
                        // current transform.
                        if (KeyboardGrid.IsVisible)
                        {
                            KeyboardScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation1);
                            KeyboardScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);
                        }

                        MouseScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation1);
                        MouseScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);

                        if (ComputerGird.IsVisible)
                        {
                            var animation4 = new DoubleAnimation();
                            animation4.From = ComputerFrom;
                            animation4.To = 0;
                            animation4.Duration = new Duration(TimeSpan.FromSeconds(time));
                            animation4.AccelerationRatio = AccelerationRatio;

                            ComputerScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation1);
                            ComputerScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);
                            ComputerTranslateTransform.BeginAnimation(TranslateTransform.YProperty, animation4);
                        }

                        // Built even when neither the notebook nor the headphones is visible, and
                        // shared by both when they are.
                        var animation3 = new DoubleAnimation();
                        animation3.From = NotebookFrom;
                        animation3.To = 0;
                        animation3.Duration = new Duration(TimeSpan.FromSeconds(time));
                        animation3.AccelerationRatio = AccelerationRatio;

                        if (NotebookGird.IsVisible)
                        {
                            NotebookScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation1);
                            NotebookScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);
                            NotebookTranslateTransform.BeginAnimation(TranslateTransform.YProperty, animation3);
                        }

                        if (HeadphoneGird.IsVisible)
                        {
                            HeadphoneScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation1);
                            HeadphoneScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);
                            HeadphoneTranslateTransform.BeginAnimation(TranslateTransform.YProperty, animation3);
                        }

                        // Resets both the field and Tag, so later visibility changes play nothing
                        // until the owner sets Tag to true again.
                        Tag = IsRun = false;
                    }
                });
            });
        }

        /// <summary>
        /// Second phase: scales go from 1.1 to 1 in 0.2 s. The translate transforms are left alone
        /// and keep the 0 they reached, because animations hold their end value by default. The
        /// four named elements then get ShowStoryboard.
        /// </summary>
        private void ShowScaleAnimation_Completed(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                var animation = new DoubleAnimation();
                animation.From = MaxScale;
                animation.To = 1;
                animation.Duration = new Duration(TimeSpan.FromSeconds(time1));
                animation.AccelerationRatio = AccelerationRatio1;
                DisplayScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                DisplayScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);

                if (KeyboardGrid.IsVisible)
                {
                    KeyboardScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                    KeyboardScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
                }

                MouseScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                MouseScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);

                if (ComputerGird.IsVisible)
                {
                    ComputerScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                    ComputerScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
                }

                if (NotebookGird.IsVisible)
                {
                    NotebookScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                    NotebookScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
                }

                if (HeadphoneGird.IsVisible)
                {
                    HeadphoneScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                    HeadphoneScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
                }

                // The result is used without a check, so a Storyboard keyed ShowStoryboard must be
                // reachable through FindResource from this control.
                var story = FindResource("ShowStoryboard") as Storyboard;

                story.Begin(ColorfulKeyboard);
                story.Begin(ColorfulComputer);
                story.Begin(ColorfulHeadphones);
                story.Begin(NotebookComputer);
            });
        }

        /// <summary>
        /// Runs when SetHidden's display ScaleX shrink ends, and plays HiddenStoryboard on the same
        /// four elements that ShowStoryboard targets.
        /// </summary>
        private void HiddenScaleAnimation_Completed(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                var story = FindResource("HiddenStoryboard") as Storyboard;

                story.Begin(ColorfulKeyboard);
                story.Begin(ColorfulComputer);
                story.Begin(ColorfulHeadphones);
                story.Begin(NotebookComputer);
            });
        }

        /// <summary>
        /// Public exit animation, the reverse of the entrance without an overshoot: in 0.1 s with
        /// acceleration ratio 0.5, scales go from 1 to 0.1 and offsets go from 0 to 75, 85 and 20.
        /// From is set explicitly, so an unfinished entrance jumps to scale 1 before it shrinks.
        /// Tag is neither read nor changed.
        /// </summary>
        public void SetHidden()
        {
            var animation = new DoubleAnimation();
            animation.From = 1;
            animation.To = Scale;
            animation.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            animation.AccelerationRatio = 0.5;
            // Only the display's ScaleX completion starts HiddenStoryboard, so it runs once per
            // call.
            animation.Completed += HiddenScaleAnimation_Completed;

            var animation1 = new DoubleAnimation();
            animation1.From = 1;
            animation1.To = Scale;
            animation1.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            animation1.AccelerationRatio = 0.5;

            var animation2 = new DoubleAnimation();
            animation2.From = 0;
            animation2.To = From;
            animation2.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            animation2.AccelerationRatio = 0.5;

            DisplayScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
            DisplayScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);
            DisplayTranslateTransform.BeginAnimation(TranslateTransform.YProperty, animation2);

            if (KeyboardGrid.IsVisible)
            {
                KeyboardScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation1);
                KeyboardScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);
            }

            MouseScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation1);
            MouseScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);

            if (ComputerGird.IsVisible)
            {
                var animation4 = new DoubleAnimation();
                animation4.From = 0;
                animation4.To = ComputerFrom;
                animation4.Duration = new Duration(TimeSpan.FromSeconds(0.1));
                animation4.AccelerationRatio = 0.5;

                ComputerScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation1);
                ComputerScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);
                ComputerTranslateTransform.BeginAnimation(TranslateTransform.YProperty, animation4);
            }

            var animation3 = new DoubleAnimation();
            animation3.From = 0;
            animation3.To = NotebookFrom;
            animation3.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            animation3.AccelerationRatio = 0.5;

            if (NotebookGird.IsVisible)
            {
                NotebookScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation1);
                NotebookScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);
                NotebookTranslateTransform.BeginAnimation(TranslateTransform.YProperty, animation3);
            }

            if (HeadphoneGird.IsVisible)
            {
                HeadphoneScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation1);
                HeadphoneScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);
                HeadphoneTranslateTransform.BeginAnimation(TranslateTransform.YProperty, animation3);
            }
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the tree. VPet's visibility is checked
        /// against the file on every Loaded, while Load runs only once.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (System.IO.File.Exists(FilePath.VPetFilePath))
            {
                VPet.Visibility = Visibility.Visible;
            }
            else
            {
                VPet.Visibility = Visibility.Collapsed;
            }

            if (!Init)
            {
                Load();

                Init = true;
            }
        }

        /// <summary>
        /// Shared handler: the GIF path is built from the image's Name, so "Rain" gives
        /// ".../DesktopCollocation/Rain.gif", and each Name must match a GIF file. Hiding the image
        /// stops playback by turning auto-start off and clearing the source.
        /// </summary>
        private void Image_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var image = sender as Image;

            if (image.IsVisible)
            {
                XamlAnimatedGif.AnimationBehavior.SetAutoStart(image, true);
                XamlAnimatedGif.AnimationBehavior.SetSourceUri(image, new Uri("/Resource/Images/HardwareControl/DesktopCollocation/" + image.Name + ".gif", UriKind.Relative));
            }
            else
            {
                XamlAnimatedGif.AnimationBehavior.SetAutoStart(image, false);
                XamlAnimatedGif.AnimationBehavior.SetSourceUri(image, null);
            }
        }

        /// <summary>
        /// The timer is created only once but is started on each call.
        /// </summary>
        private void Load()
        {
            LoadGif();

            if (RefreshTokenTimer == null)
            {
                RefreshTokenTimer = new System.Windows.Threading.DispatcherTimer();
                RefreshTokenTimer.Tick += RefreshTokenTimerTimerCallback;
                // Zero hours, one minute, zero seconds.
                RefreshTokenTimer.Interval = new TimeSpan(0, 1, 0);
            }

            RefreshTokenTimer.Start();
        }

        /// <summary>
        /// For a valid Index, exactly one image is made visible and playing; the other two are
        /// collapsed and their sources cleared.
        /// </summary>
        private void LoadGif()
        {
            switch (Index)
            {
                case 0:
                    Meteor.Visibility = Visibility.Visible;
                    Light.Visibility = Visibility.Collapsed;
                    Rain.Visibility = Visibility.Collapsed;

                    XamlAnimatedGif.AnimationBehavior.SetAutoStart(Meteor, true);
                    XamlAnimatedGif.AnimationBehavior.SetSourceUri(Meteor, new Uri("/Resource/Images/HardwareControl/DesktopCollocation/Meteor.gif", UriKind.Relative));

                    XamlAnimatedGif.AnimationBehavior.SetAutoStart(Light, false);
                    XamlAnimatedGif.AnimationBehavior.SetSourceUri(Light, null);

                    XamlAnimatedGif.AnimationBehavior.SetAutoStart(Rain, false);
                    XamlAnimatedGif.AnimationBehavior.SetSourceUri(Rain, null);
                    break;
                case 1:
                    Meteor.Visibility = Visibility.Collapsed;
                    Light.Visibility = Visibility.Visible;
                    Rain.Visibility = Visibility.Collapsed;

                    XamlAnimatedGif.AnimationBehavior.SetAutoStart(Light, true);
                    XamlAnimatedGif.AnimationBehavior.SetSourceUri(Light, new Uri("/Resource/Images/HardwareControl/DesktopCollocation/Light.gif", UriKind.Relative));

                    XamlAnimatedGif.AnimationBehavior.SetAutoStart(Meteor, false);
                    XamlAnimatedGif.AnimationBehavior.SetSourceUri(Meteor, null);

                    XamlAnimatedGif.AnimationBehavior.SetAutoStart(Rain, false);
                    XamlAnimatedGif.AnimationBehavior.SetSourceUri(Rain, null);
                    break;
                case 2:
                    Meteor.Visibility = Visibility.Collapsed;
                    Light.Visibility = Visibility.Collapsed;
                    Rain.Visibility = Visibility.Visible;

                    XamlAnimatedGif.AnimationBehavior.SetAutoStart(Rain, true);
                    XamlAnimatedGif.AnimationBehavior.SetSourceUri(Rain, new Uri("/Resource/Images/HardwareControl/DesktopCollocation/Rain.gif", UriKind.Relative));

                    XamlAnimatedGif.AnimationBehavior.SetAutoStart(Meteor, false);
                    XamlAnimatedGif.AnimationBehavior.SetSourceUri(Meteor, null);

                    XamlAnimatedGif.AnimationBehavior.SetAutoStart(Light, false);
                    XamlAnimatedGif.AnimationBehavior.SetSourceUri(Light, null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Skipped while the control is hidden. While it is visible, the selected GIF is reapplied
        /// every minute, which restores it after Image_AnimationCompleted has cleared it.
        /// </summary>
        private void RefreshTokenTimerTimerCallback(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                LoadGif();
            }
        }

        /// <summary>
        /// When a GIF finishes, its auto-start is turned off and its source cleared. The image then
        /// stays blank until LoadGif or Image_IsVisibleChanged sets the source again.
        /// </summary>
        private void Image_AnimationCompleted(DependencyObject d, XamlAnimatedGif.AnimationCompletedEventArgs e)
        {
            var image = e.Source as Image;

            XamlAnimatedGif.AnimationBehavior.SetAutoStart(image, false);
            XamlAnimatedGif.AnimationBehavior.SetSourceUri(image, null);
        }
    }
}
