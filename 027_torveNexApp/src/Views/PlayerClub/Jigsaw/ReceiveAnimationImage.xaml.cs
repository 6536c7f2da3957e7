/*
 * Shows a two-image reveal for a jigsaw wallpaper reward and reports when it has finished. Setting
 * WallpaperType picks both image sources, the second image's size and the first image's margin.
 * Setting IsReceive to true while IsPlayAnimation is true makes the control visible and begins the
 * storyboard resource matching the type. When that storyboard completes, the first image's width
 * is set to zero, the control hides and AnimationCompleted is raised; types without a storyboard
 * hide and raise the event at once. WallpaperType should be set before IsReceive, because the
 * receive callback reads the current type.
 */
using torveNex.App.BindingModels;
using Stylet;
using System;   
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace torveNex.App.Views.PlayerClub.Jigsaw
{
    /// <summary>
    /// ReceiveAnimationImage.xaml 的交互逻辑
    /// </summary>
    public partial class ReceiveAnimationImage : UserControl
    {
        public ReceiveAnimationImage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with this control as sender, either after the reveal storyboard completes or at
        /// once for GeekArmed1 and for types with no matching case.
        /// </summary>
        public event EventHandler AnimationCompleted;

        /// <summary>
        /// Defaults to None, which falls to the default branch and hides both images. The callback
        /// runs on every change of value.
        /// </summary>
        public static readonly DependencyProperty WallpaperTypeProperty = DependencyProperty.Register("WallpaperType", typeof(WallpaperType), typeof(ReceiveAnimationImage), new PropertyMetadata(WallpaperType.None, new PropertyChangedCallback(WallpaperTypeChangedCallback)));
        public WallpaperType WallpaperType
        {
            get { return (WallpaperType)GetValue(WallpaperTypeProperty); }
            set { SetValue(WallpaperTypeProperty, value); }
        }
        private static void WallpaperTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Execute.OnUIThread moves the layout changes onto the UI thread. Each visible case
            // sets the same group of properties: both visibilities, the second image's 896 by 434
            // size, the first image's margin and both sources. The cases differ only in the margin
            // and the image paths.
            Execute.OnUIThread(() =>
            {
                var control = (ReceiveAnimationImage)d;
                switch (control.WallpaperType)
                {
                    case WallpaperType.CVN:
                        control.imageControl1.Visibility = Visibility.Visible;
                        control.imageControl2.Visibility = Visibility.Visible;
                        control.imageControl2.Width = 896;
                        control.imageControl2.Height = 434;
                        // The margin offsets the first image from its left and top by a
                        // type-specific amount, here 12 and 68; right and bottom stay 0.
                        control.imageControl1.Margin = new Thickness(12, 68, 0, 0);
                        // A new BitmapImage is built from an application-relative path on every
                        // change of type.
                        control.imageControl1.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/CVN.png", UriKind.Relative));
                        control.imageControl2.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/CVN1.png", UriKind.Relative));
                        break;
                    case WallpaperType.GeekArmed1:
                        // GeekArmed1 only hides both images and leaves their previous sources,
                        // sizes and margin in place; the IsReceive callback also handles it
                        // without any animation.
                        control.imageControl1.Visibility = Visibility.Hidden;
                        control.imageControl2.Visibility = Visibility.Hidden;
                        break;
                    case WallpaperType.GeekArmed2:
                        control.imageControl1.Visibility = Visibility.Visible;
                        control.imageControl2.Visibility = Visibility.Visible;
                        control.imageControl2.Width = 896;
                        control.imageControl2.Height = 434;
                        control.imageControl1.Margin = new Thickness(420, 150, 0, 0);
                        control.imageControl1.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/GeekArmed2.png", UriKind.Relative));
                        control.imageControl2.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/GeekArmed21.png", UriKind.Relative));
                        break;
                    case WallpaperType.GeekArmed3:
                        control.imageControl1.Visibility = Visibility.Visible;
                        control.imageControl2.Visibility = Visibility.Visible;
                        control.imageControl2.Width = 896;
                        control.imageControl2.Height = 434;
                        control.imageControl1.Margin = new Thickness(70, 280, 0, 0);
                        control.imageControl1.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/GeekArmed3.png", UriKind.Relative));
                        control.imageControl2.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/GeekArmed31.png", UriKind.Relative));
                        break;
                    case WallpaperType.GeekArmed4:
                        control.imageControl1.Visibility = Visibility.Visible;
                        control.imageControl2.Visibility = Visibility.Visible;
                        control.imageControl2.Width = 896;
                        control.imageControl2.Height = 434;
                        control.imageControl1.Margin = new Thickness(550, 290, 0, 0);
                        control.imageControl1.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/GeekArmed4.png", UriKind.Relative));
                        control.imageControl2.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/GeekArmed41.png", UriKind.Relative));
                        break;
                    case WallpaperType.GeekArmed5:
                        control.imageControl1.Visibility = Visibility.Visible;
                        control.imageControl2.Visibility = Visibility.Visible;
                        control.imageControl2.Width = 896;
                        control.imageControl2.Height = 434;
                        control.imageControl1.Margin = new Thickness(0, 80, 0, 0);
                        control.imageControl1.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/GeekArmed5.png", UriKind.Relative));
                        control.imageControl2.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/GeekArmed51.png", UriKind.Relative));
                        break;
                    case WallpaperType.GeekArmed6:
                        control.imageControl1.Visibility = Visibility.Visible;
                        control.imageControl2.Visibility = Visibility.Visible;
                        control.imageControl2.Width = 896;
                        control.imageControl2.Height = 434;
                        control.imageControl1.Margin = new Thickness(55, 220, 0, 0);
                        control.imageControl1.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/GeekArmed6.png", UriKind.Relative));
                        control.imageControl2.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/GeekArmed61.png", UriKind.Relative));
                        break;
                    case WallpaperType.Colorfire:
                        control.imageControl1.Visibility = Visibility.Visible;
                        control.imageControl2.Visibility = Visibility.Visible;
                        control.imageControl2.Width = 896;
                        control.imageControl2.Height = 434;
                        control.imageControl1.Margin = new Thickness(0, 0, 0, 0);
                        control.imageControl1.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/Colorfire.png", UriKind.Relative));
                        control.imageControl2.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/Colorfire1.png", UriKind.Relative));
                        break;
                    // None and any value without its own case hide both images.
                    default:
                        control.imageControl1.Visibility = Visibility.Hidden;
                        control.imageControl2.Visibility = Visibility.Hidden;
                        break;
                }
            });
        }

        /// <summary>
        /// Defaults to true. While it is false, setting IsReceive has no effect at all, so the
        /// visibility does not change and AnimationCompleted does not fire.
        /// </summary>
        public static readonly DependencyProperty IsPlayAnimationProperty = DependencyProperty.Register("IsPlayAnimation", typeof(bool), typeof(ReceiveAnimationImage), new PropertyMetadata(true));
        public bool IsPlayAnimation
        {
            get { return (bool)GetValue(IsPlayAnimationProperty); }
            set { SetValue(IsPlayAnimationProperty, value); }
        }

        /// <summary>
        /// The callback runs only when the value actually changes. Setting true twice in a row
        /// therefore does not replay the reveal; the value must go back to false first.
        /// </summary>
        public static readonly DependencyProperty IsReceiveProperty = DependencyProperty.Register("IsReceive", typeof(bool), typeof(ReceiveAnimationImage), new PropertyMetadata(false, new PropertyChangedCallback(IsReceiveChangedCallback)));

        public bool IsReceive
        {
            get { return (bool)GetValue(IsReceiveProperty); }
            set { SetValue(IsReceiveProperty, value); }
        }

        private static void IsReceiveChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Execute.OnUIThread(() =>
            {
                var control = (ReceiveAnimationImage)d;
                // A change to false, or any change while IsPlayAnimation is false, falls through
                // with no effect.
                if (control.IsReceive && control.IsPlayAnimation)
                {
                    // The control is shown before the switch, so even the immediate-completion
                    // branches turn it Visible and then Hidden within one call.
                    control.Visibility =Visibility.Visible;
                    switch (control.WallpaperType)
                    {
                        case WallpaperType.CVN:
                            // ClearCompleted unhooks Completed from all three storyboards before
                            // the chosen one is hooked again. Without this, each earlier receive
                            // would add another handler, and one completion would hide the control
                            // and raise AnimationCompleted several times.
                            control.ClearCompleted();
                            // The Resources indexer reads only this control's own dictionary, so
                            // the storyboard must be declared on the control itself. A missing key
                            // gives null, and the next line then throws.
                            control.CVNWidthStoryBoard = control.Resources["CVNWidthStoryBoard"] as Storyboard;
                            control.CVNWidthStoryBoard.Completed += control.Completed;
                            control.CVNWidthStoryBoard.Begin();
                            break;
                        case WallpaperType.GeekArmed1:
                            // GeekArmed1 has no storyboard, so the control hides again and
                            // completion is reported straight away inside the same UI-thread
                            // callback.
                            control.Visibility = Visibility.Hidden;
                            control.AnimationCompleted?.Invoke(control, new EventArgs());
                            break;
                        case WallpaperType.GeekArmed2:
                        // All five of these types share one storyboard; they differ only in the
                        // images and margin set by the WallpaperType callback.
                        case WallpaperType.GeekArmed3:
                        case WallpaperType.GeekArmed4:
                        case WallpaperType.GeekArmed5:
                        case WallpaperType.GeekArmed6:
                            control.ClearCompleted();
                            control.GeekArmedWidthStoryBoard = control.Resources["GeekArmedWidthStoryBoard"] as Storyboard;
                            control.GeekArmedWidthStoryBoard.Completed += control.Completed;
                            control.GeekArmedWidthStoryBoard.Begin();
                            break;
                        case WallpaperType.Colorfire:
                            control.ClearCompleted();
                            control.ColorfireWidthStoryBoard = control.Resources["ColorfireWidthStoryBoard"] as Storyboard;
                            control.ColorfireWidthStoryBoard.Completed += control.Completed;
                            control.ColorfireWidthStoryBoard.Begin();
                            break;
                        default:
                            control.Visibility = Visibility.Hidden;
                            control.AnimationCompleted?.Invoke(control, new EventArgs());
                            break;
                    }
                }
            });
        }
       
        /// <summary>
        /// Each field holds the storyboard last fetched for its type so ClearCompleted can detach
        /// the handler. Each stays null until that type's reveal has been started once.
        /// </summary>
        private Storyboard GeekArmedWidthStoryBoard;
        private Storyboard CVNWidthStoryBoard;
        private Storyboard ColorfireWidthStoryBoard;

        /// <summary>
        /// Removing a handler that was never added does nothing, so this can run before any reveal.
        /// Calling it while a storyboard is running stops that run from hiding the control or
        /// raising AnimationCompleted.
        /// </summary>
        public void ClearCompleted()
        {
            if (CVNWidthStoryBoard != null)
            {
                CVNWidthStoryBoard.Completed -= Completed;
            }
            if (GeekArmedWidthStoryBoard != null)
            {
                GeekArmedWidthStoryBoard.Completed -= Completed;
            }
            if (ColorfireWidthStoryBoard != null)
            {
                ColorfireWidthStoryBoard.Completed -= Completed;
            }
        }
        /// <summary>
        /// Adapts the storyboard's Completed event signature to the parameterless overload below.
        /// </summary>
        private void Completed(object sender, EventArgs e)
        {
            Completed();
        }
        private void Completed()
        {
            // Storyboard completion is marshalled to the UI thread before the image and the
            // control's visibility are touched.
            Execute.OnUIThread(() =>
            {
                // Every listed type sets the first image's width to zero; None and unlisted values
                // leave that width unchanged.
                switch (WallpaperType)
                {
                    case WallpaperType.CVN:
                        imageControl1.Width = 0;
                        break;
                    case WallpaperType.GeekArmed1:
                    case WallpaperType.GeekArmed2:
                    case WallpaperType.GeekArmed3:
                    case WallpaperType.GeekArmed4:
                    case WallpaperType.GeekArmed5:
                    case WallpaperType.GeekArmed6:
                        imageControl1.Width = 0;
                        break;
                    case WallpaperType.Colorfire:
                        imageControl1.Width = 0;
                        break;
                }
                // The control is hidden before the event is raised, so handlers already see it
                // hidden.
                Visibility = Visibility.Hidden;
                AnimationCompleted?.Invoke(this, new EventArgs());
            });
        }
    }
}
