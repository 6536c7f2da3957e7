/*
 * Phone sign-in window. GetVerification starts a one-second countdown on the code button after an
 * SMS was sent, the same as the e-mail window's.
 */
using Properties = dravoLia.Lite;
using System;
using System.Threading;
using System.Windows;

namespace dravoLia.Lite.Views.Setting.Login
{
  public partial class LoginView : Window
  {
    private int CountDownNum = 60;
    private Timer CountDown;

    public LoginView()
    {
      InitializeComponent();
    }

    private void CWindow_Loaded(object sender, RoutedEventArgs e)
    {
      CountDown = new Timer(CountDown_Tick, this, Timeout.Infinite, Timeout.Infinite);
    }

    private void CountDown_Tick(object state)
    {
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
