/*
 * Panel that plays ShowStoryboard or HiddenStoryboard when visibility changes, both for the
 * control itself and, through a second handler, for any child element wired to it. Both handlers
 * read the two storyboards from the same resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.HardwareControl1.MBoard
{
  /// <summary>
  /// DriverReviverView.xaml 的互動邏輯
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
        this.Dispatcher.Invoke(new System.Action(() =>
        {
          //执行使用UI线程创建的任务
          (this.FindResource("ShowStoryboard") as Storyboard).Begin(this);//控制 UI 线程对资源的访问
        }));
      }
      else
      {
        this.Dispatcher.Invoke(new System.Action(() =>
        {
          //执行使用UI线程创建的任务
          (this.FindResource("HiddenStoryboard") as Storyboard).Begin(this);//控制 UI 线程对资源的访问
        }));
      }
    }

    /// <summary>
    /// Uses the same two storyboard resources as the control-level handler, but begins them on the
    /// sender element instead of on the whole control.
    /// </summary>
    private void Control_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // The cast throws if the handler is wired to something that is not a FrameworkElement.
      FrameworkElement element = (FrameworkElement)sender;
      if (element.IsVisible == true)
      {
        this.Dispatcher.Invoke(new System.Action(() =>
        {
          //执行使用UI线程创建的任务
          (this.FindResource("ShowStoryboard") as Storyboard).Begin(element);//控制 UI 线程对资源的访问
        }));
      }
      else
      {
        this.Dispatcher.Invoke(new System.Action(() =>
        {
          //执行使用UI线程创建的任务
          (this.FindResource("HiddenStoryboard") as Storyboard).Begin(element);//控制 UI 线程对资源的访问
        }));
      }
    }
  }
}
