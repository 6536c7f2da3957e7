/*
 * Driver updater page that fades itself and its child controls in and out with visibility, and
 * covers the page with a mask while a progress ring is active. When the ring turns active, the
 * mask is made visible and faded in. When it turns inactive, the mask fades out and a background
 * task hides it 200 ms later. All animations use the ShowStoryboard and HiddenStoryboard
 * resources.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.HomePage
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


      if (this.IsVisible == true)
      {
        this.Dispatcher.Invoke(() =>
        {
          (this.FindResource("ShowStoryboard") as Storyboard).Begin(this);
        });
      }
      else
      {
        this.Dispatcher.Invoke(() =>
        {
          (this.FindResource("HiddenStoryboard") as Storyboard).Begin(this);
        });
      }
    }

    /// <summary>
    /// The branch depends on this page's IsVisible, not the sender's; the sender is only the
    /// animation target.
    /// </summary>
    private void Control_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      FrameworkElement element = sender as FrameworkElement;

      if (this.IsVisible == true)
      {
        this.Dispatcher.Invoke(() =>
        {
          (this.FindResource("ShowStoryboard") as Storyboard).Begin(element);
        });
      }
      else
      {
        this.Dispatcher.Invoke(() =>
        {
          (this.FindResource("HiddenStoryboard") as Storyboard).Begin(element);
        });
      }
    }

    /// <summary>
    /// Same behaviour as UserControl_IsVisibleChanged, on the whole page.
    /// </summary>
    private void UserControl_IsVisibleChanged_1(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (this.IsVisible == true)
      {
        this.Dispatcher.Invoke(() =>
        {
          (this.FindResource("ShowStoryboard") as Storyboard).Begin(this);
        });
      }
      else
      {
        this.Dispatcher.Invoke(() =>
        {
          (this.FindResource("HiddenStoryboard") as Storyboard).Begin(this);
        });
      }
    }

    private void ProgressRing_IsActiveChangedEvent(object sender, Controls.IsActiveChangedEventArgs eventArgs)
    {
      if (sender != null)
      {
        if ((sender as Controls.ProgressRing).IsActive)
        {
          // Visibility is set before the fade-in so that the animation plays on an element that is
          // drawn.
          this.uiMask.Visibility = Visibility.Visible;
          this.Dispatcher.Invoke(() =>
          {
            (this.FindResource("ShowStoryboard") as Storyboard).Begin(this.uiMask);
          });
        }
        else
        {
          this.Dispatcher.Invoke(() =>
          {
            (this.FindResource("HiddenStoryboard") as Storyboard).Begin(this.uiMask);

          });

          // The wait runs on a pool thread so the UI stays responsive, then marshals back because
          // uiMask belongs to the UI thread. The 200 ms gives the fade-out time to play before the
          // mask is hidden.
          _ = Task.Run(() =>
            {
              Thread.Sleep(200);
              this.Dispatcher.Invoke(new System.Action(() =>
              {
                if (!(sender as Controls.ProgressRing).IsActive)
                  this.uiMask.Visibility = Visibility.Hidden;
              }));
            });
        }
      }

    }
  }
}
