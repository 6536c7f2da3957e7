/*
 * Panel that animates itself in and out: becoming visible begins ShowStoryboard on the control,
 * and becoming hidden begins HiddenStoryboard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.HardwareControl1.MBoard
{
  /// <summary>
  /// BiosUpgradeView.xaml 的互動邏輯
  /// </summary>
  public partial class BiosUpgradeView : UserControl
  {
    public BiosUpgradeView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// FindResource throws if a storyboard key is not found, so both keys must be defined in this
    /// control's resources or higher up.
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
