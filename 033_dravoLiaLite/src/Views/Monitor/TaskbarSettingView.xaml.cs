/*
 * Taskbar monitor settings panel that replays its ShowStoryboard each time it becomes visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.Monitor
{
  /// <summary>
  /// TaskbarSettingView.xaml 的交互逻辑
  /// </summary>
  public partial class TaskbarSettingView : UserControl
  {
    public TaskbarSettingView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// There is no hide animation; on becoming hidden the panel simply disappears.
    /// </summary>
    private void userControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (this.IsVisible == true)
      {
        this.Dispatcher.Invoke(() =>
        {
          (this.FindResource("ShowStoryboard") as Storyboard).Begin(this);
        });
      }
    }
  }
}
