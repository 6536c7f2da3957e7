/*
 * Plays the device view's entrance animation. Thumbnail fades in while translateTransform slides
 * the logo into place, and SetOpacity lets other code set Thumbnail's opacity directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.HardwareControl1.Device.DeviceBase
{
    public partial class DeviceView
    {
        private DoubleAnimation DoubleAnimation1;
        private DoubleAnimation DoubleAnimation2;
        public DeviceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 主霓虹视图动画
        /// </summary>
        public void ImagDoubleAnimation()
        {
            // Both animations are created on the first call and then reused, so later calls replay
            // the same settings.
            if (DoubleAnimation1 == null)
            {
                DoubleAnimation1 = new DoubleAnimation();
                // Fades from transparent to fully opaque over one second.
                DoubleAnimation1.From = 0;
                DoubleAnimation1.To = 1;
                DoubleAnimation1.Duration = new Duration(TimeSpan.FromSeconds(1));
            }
            //logo视图动画
            Thumbnail.BeginAnimation(Image.OpacityProperty, DoubleAnimation1);
            if (DoubleAnimation2 == null)
            {
                DoubleAnimation2 = new DoubleAnimation();
                // Slides from 300 units right of its layout position to 0 in half a second, easing
                // in and out.
                DoubleAnimation2.From = 300;
                DoubleAnimation2.To = 0;
                DoubleAnimation2.Duration = new Duration(TimeSpan.FromSeconds(0.5));              
                DoubleAnimation2.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseInOut };
            }
            //logo移动动画
            translateTransform.BeginAnimation(TranslateTransform.XProperty, DoubleAnimation2);
        }

        public void SetOpacity(double Opacity)
        {
            // Any opacity animation is removed first, since WPF's default HoldEnd fill would
            // otherwise keep the animated value of 1 over this local value.
            Thumbnail.BeginAnimation(Image.OpacityProperty, null);
            Thumbnail.Opacity = Opacity;
        }

    }
}
