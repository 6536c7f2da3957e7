/*
 * Hosts the WeChat QR sign-in page in an embedded browser and plays show or hide storyboards
 * whenever the window's visibility changes. Navigation happens once, on the first Loaded event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.Login
{
  /// <summary>
  /// WeChatLoginView.xaml 的互動邏輯
  /// </summary>
  public partial class WeChatLoginView : CWindow
  {
    /// <summary>
    /// Guards the one-time navigation in Window_Loaded, so a later Loaded event does not reload the
    /// page.
    /// </summary>
    private bool Init = false;

    public WeChatLoginView()
    {
      InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      if (Init == false)
      {
        Init = true;

        var temp = @"https://login.example/wx/index";
        // The QR connect request carries the redirect address built above, which receives the
        // authorisation code after the user scans.
        var uri = @"https://open.weixin.qq.com/connect/qrconnect?appid=YOUR_WECHAT_APP_ID&redirect_uri=" + temp + "&response_type=code&scope=snsapi_login&state=STATE";

        WebBrowser.Navigate(uri);
      }
    }

    private void CWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (this != null)
      {
        if (this.IsVisible == true)
        {
          // Both storyboards come from the window's resources and are begun with the window as the
          // animation target.
          this.Dispatcher.Invoke(new Action(() =>
          {
            //执行使用UI线程创建的任务
            (this.FindResource("ShowStoryboard") as Storyboard).Begin(this);//控制 UI 线程对资源的访问
          }));
        }
        else
        {
          this.Dispatcher.Invoke(new Action(() =>
          {
            //执行使用UI线程创建的任务
            (this.FindResource("HiddenStoryboard") as Storyboard).Begin(this);//控制 UI 线程对资源的访问
          }));
        }
      }
    }
  }
}
