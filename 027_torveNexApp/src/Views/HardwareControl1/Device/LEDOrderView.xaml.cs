/*
 * View with no code-behind behaviour beyond loading its XAML layout.
 */
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device
{
  /// <summary>
  /// LEDOrderView.xaml 的互動邏輯
  /// </summary>
  public partial class LEDOrderView : UserControl
  {
    public LEDOrderView()
    {
      InitializeComponent();
    }
  }
}
