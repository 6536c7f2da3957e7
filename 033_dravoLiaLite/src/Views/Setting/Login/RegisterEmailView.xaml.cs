/*
 * Runs the resend countdown on the email verification button and fades the window in or out with
 * its visibility. CWindow_Loaded creates an idle timer, GetVerification starts it, and each tick
 * relabels the button on the UI thread until the count passes zero, when the timer is parked again
 * and the button re-enabled.
 */
using Properties = dravoLia.Lite;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace dravoLia.Lite.Views.Setting.Login
{
  /// <summary>
  /// RegisterEmailView.xaml 的交互逻辑
  /// </summary>
  public partial class RegisterEmailView : Window
  {
    /// <summary>
    /// The first countdown starts at 180; when one ends the count is reset to 60, so later
    /// countdowns start there.
    /// </summary>
    private int CountDownNum = 180;
    private Timer CountDown;

    public RegisterEmailView()
    {
      InitializeComponent();
    }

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

    private void CWindow_Loaded(object sender, RoutedEventArgs e)
    {
      // Infinite due time and period keep the timer idle until GetVerification. GetVerification
      // uses this field, so it has to run after Loaded.
      CountDown = new Timer(CountDown_Tick, this, Timeout.Infinite, Timeout.Infinite);
    }

    private void CountDown_Tick(object state)
    {
      // Timer callbacks run on a pool thread, so button changes are posted to the dispatcher.
      // Example: a tick with the count at 0 shows "0s", drops it to -1, stops the timer and
      // re-enables the button.
      Dispatcher.BeginInvoke(new Action(() =>
      {
        VerificationButton.IsEnabled = false;
        VerificationButton.Content = string.Format("{0}s ", CountDownNum) + Properties.Language.Login_BS0020;
        CountDownNum--;
        if (CountDownNum < 0)
        {
          CountDown.Change(Timeout.Infinite, Timeout.Infinite);
          CountDownNum = 60;
          VerificationButton.Content = Properties.Language.Login_BS0018;
          VerificationButton.IsEnabled = true;
        }
      }));
    }

    public void GetVerification()
    {
      // The first tick fires at once, then one every second.
      CountDown.Change(0, 1000);
    }

    protected override void OnClosed(EventArgs e)
    {
      if (CountDown != null)
      {
        CountDown.Dispose();
      }
      base.OnClosed(e);
    }
  }
}
