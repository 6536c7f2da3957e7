/*
 * Settings panel for the in-game overlay. Hovering a panel fades the uiTip element in and out, a
 * text box filters typed input through a pattern, and the control plays its show animation each
 * time it becomes visible.
 */
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.Monitor
{
  /// <summary>
  /// OSDSettingView.xaml 的交互逻辑
  /// </summary>
  public partial class OSDSettingView : UserControl
  {
    public OSDSettingView()
    {
      InitializeComponent();
    }

      private void SimplePanel_MouseMove(object sender, MouseEventArgs e)
      {
          Dispatcher.Invoke(() =>
          {
              (FindResource("ShowStoryboard") as Storyboard).Begin(uiTip);
          });
      }

      private void SimplePanel_MouseLeave(object sender, MouseEventArgs e)
      {
          Dispatcher.Invoke(() =>
          {
              (FindResource("HiddenStoryboard") as Storyboard).Begin(uiTip);
          });
      }

    private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      // Setting Handled drops the typed text. The pattern matches any character other than a
      // digit, point or hyphen, so "-x" is dropped while "7", "-5" or "1.5" gets through.
      System.Text.RegularExpressions.Regex re = new Regex("[^0-9.-]+");

      e.Handled = re.IsMatch(e.Text);
    }

    /// <summary>
    /// Only the show animation is played here; becoming hidden starts nothing.
    /// </summary>
    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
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
