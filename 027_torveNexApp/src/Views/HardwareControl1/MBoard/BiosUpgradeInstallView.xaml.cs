/*
 * Window that only loads its XAML layout and has no code-behind logic.
 */
using System.Windows;

namespace torveNex.App.Views.HardwareControl1.MBoard
{
  /// <summary>
  /// BiosUpgradeInstallView.xaml 的互動邏輯
  /// </summary>
  public partial class BiosUpgradeInstallView : Window
  {
    public BiosUpgradeInstallView()
    {
      InitializeComponent();
    }
  }
}
