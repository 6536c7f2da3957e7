/*
 * Global lighting settings page. Hovering a panel fades the uiTip element in and out, and right
 * clicks on the list box are swallowed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.Hardware.LED
{
  /// <summary>
  /// GlobalLEDView.xaml 的交互逻辑
  /// </summary>
  public partial class GlobalLEDView : UserControl
  {
    public GlobalLEDView()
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


    /// <summary>
    /// Handling the tunnelling preview event stops right-button presses before the list box and its
    /// items see them, so a right click does not select an item.
    /// </summary>
    private void uiListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      e.Handled = true;
    }
  }
}
