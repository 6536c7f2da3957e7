/*
 * Title section that plays ShowStoryboard on itself when it becomes visible and HiddenStoryboard
 * when it is hidden, both looked up from resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.HardwareControl1.Device.RGBCorrection
{
  /// <summary>
  /// RGBTitleView.xaml 的互動邏輯
  /// </summary>
  public partial class RGBTitleView : UserControl
  {
    public RGBTitleView()
    {
      InitializeComponent();
    }
    /// <summary>
    /// Runs on every visibility change, including when an ancestor is shown or hidden, because
    /// IsVisible takes the whole visual chain into account.
    /// </summary>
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
  }
}
