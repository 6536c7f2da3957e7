/*
 * Shows the messaging service's QR-code login page in an embedded browser the first time the
 * window loads, and fades the window in or out with its visibility.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace dravoLia.Lite.Views.Setting.Login
{
  /// <summary>
  /// WeChatLoginView.xaml 的交互逻辑
  /// </summary>
  public partial class WeChatLoginView : Window
  {
    public WeChatLoginView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Set on the first Loaded so that a repeated Loaded event does not reload the page.
    /// </summary>
    private bool Init = false;

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      if (Init == false)
      {
        Init = true;
        string redirect_uri = "https://api.example/wx/index";
        // The redirect address is placed as the redirect_uri value of the QR connect request.
        string uri = string.Format("https://open.weixin.qq.com/connect/qrconnect?appid=YOUR_WECHAT_APP_ID&redirect_uri={0}&response_type=code&scope=snsapi_login&state=STATE", redirect_uri);
        this.WebBrowser.Navigate(uri);
      }
    }

    /// <summary>
    /// Plays the show or hide storyboard resource on the whole window each time its visibility
    /// flips.
    /// </summary>
    private void CWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (this.IsVisible == true)
      {
        this.Dispatcher.Invoke(() =>
        {
          (this.FindResource("ShowStoryboard") as Storyboard).Begin(this);
        });
      }
      else
      {
        this.Dispatcher.Invoke(() =>
        {
          (this.FindResource("HiddenStoryboard") as Storyboard).Begin(this);
        });
      }
    }
  }
}
