/*
 * Fan control page. Hovering the toggle button fades ui_OFFON in, leaving fades it out, and the
 * page plays its show animation whenever it becomes visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.HomePage
{
  /// <summary>
  /// MBFanCtrlView.xaml 的交互逻辑
  /// </summary>
  public partial class MBFanCtrlView : UserControl
  {
    public MBFanCtrlView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// MouseMove fires on every pointer move, so the show storyboard is begun again for each move
    /// while the pointer is over the button.
    /// </summary>
    private void ToggleButton_MouseMove(object sender, MouseEventArgs e)
    {
      Dispatcher.Invoke(() =>
      {
        (FindResource("ShowStoryboard") as Storyboard).Begin(ui_OFFON);
      });
    }

    private void ToggleButton_MouseLeave(object sender, MouseEventArgs e)
    {
      Dispatcher.Invoke(() =>
      {
        (FindResource("HiddenStoryboard") as Storyboard).Begin(ui_OFFON);
      });
    }

    private void Main_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (this.IsVisible == true)
      {
        Dispatcher.Invoke(() =>
        {
          (this.FindResource("ShowStoryboard") as Storyboard).Begin(this);
        });
      }
    }
  }
}
