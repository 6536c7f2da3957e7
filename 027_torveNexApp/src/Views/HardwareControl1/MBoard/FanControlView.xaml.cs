/*
 * Fan-control panel that animates its tab area whenever the toolbar selection changes. It also
 * animates the ui_OFFON element while the pointer moves over a toggle button and when the pointer
 * leaves it. The toolbar handler is attached in Loaded, not in XAML, so selection changes before
 * the control loads are not animated.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.HardwareControl.MBoard
{
  /// <summary>
  /// FanControlView.xaml 的互動邏輯
  /// </summary>
  public partial class FanControlView : UserControl
  {
    public FanControlView()
    {
      InitializeComponent();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      this.lbx_ToolBar1.SelectionChanged -= Lbx_ToolBar1_SelectionChanged;
      this.lbx_ToolBar1.SelectionChanged += Lbx_ToolBar1_SelectionChanged;
    }

    private void Lbx_ToolBar1_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Animation runs only while the tab control is on screen, so switching tools while it is
      // hidden starts nothing.
      if (TabControl1.IsVisible == true)
      {
        this.Dispatcher.Invoke(new System.Action(() =>
        {
          //执行使用UI线程创建的任务
          (this.FindResource("ShowStoryboard") as Storyboard).Begin(TabControl1);//控制 UI 线程对资源的访问
        }));
      }
    }

    private void ToggleButton_MouseMove(object sender, MouseEventArgs e)
    {
      this.Dispatcher.Invoke(new System.Action(() =>
      {
            //执行使用UI线程创建的任务
            (this.FindResource("ShowStoryboard") as Storyboard).Begin(ui_OFFON);//控制 UI 线程对资源的访问
          }));
    }

    /// <summary>
    /// Leaving the button runs HiddenStoryboard on the same element that the move handler animates.
    /// </summary>
    private void ToggleButton_MouseLeave(object sender, MouseEventArgs e)
    {
      this.Dispatcher.Invoke(new System.Action(() =>
      {
            //执行使用UI线程创建的任务
            (this.FindResource("HiddenStoryboard") as Storyboard).Begin(ui_OFFON);//控制 UI 线程对资源的访问
          }));
    }

    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
    }
  }
}
