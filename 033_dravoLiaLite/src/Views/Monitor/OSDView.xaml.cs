/*
 * In-game overlay window built on Controls.OSDWindow. It fades in when shown and out when hidden,
 * using the ShowStoryboard and HiddenStoryboard resources.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.Monitor
{
  /// <summary>
  /// OSDView.xaml 的交互逻辑
  /// </summary>
  public partial class OSDView : Controls.OSDWindow
  {
    public OSDView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Both storyboards target the window itself, so the whole overlay animates as one.
    /// </summary>
    private void XXWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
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
  }
}
