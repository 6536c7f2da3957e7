/*
 * Update message window whose code-behind only loads its markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace dravoLia.Lite.Views.MessageBox
{
  /// <summary>
  /// UpdateMessageBoxView.xaml 的交互逻辑
  /// </summary>
  public partial class UpdateMessageBoxView : Window
  {
    public UpdateMessageBoxView()
    {
      InitializeComponent();
    }
  }
}
