/*
 * Registration window code-behind that animates on visibility changes and runs a 180-second
 * countdown on VerificationButton. The timer is created stopped in Loaded and started by
 * GetVerification. It ticks on a thread-pool thread with updates posted to the UI thread, and it
 * is disposed and nulled when the window closes.
 */
using torveNex.App.Controls;
using torveNex.App.ViewModels;
using torveNex.Utils;
using MvvmDialogs;
using Panuon.UI.Silver;
using Stylet;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Security.Policy;

namespace torveNex.App.Views.Login
{
    /// <summary>
    /// RegisterEmailView.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterEmailView : CWindow
    {
        Timer CountDown;
        int CountDownNum = 180;
        public RegisterEmailView()
        {
            InitializeComponent();
            // Nulling after Dispose turns later GetVerification calls and any pending tick's
            // Change call into no-ops through ?.
            this.Closed += (s, args) => { CountDown?.Dispose(); CountDown = null; };
        }

        private void CWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this != null)
            {

                if (this.IsVisible)
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        (this.FindResource("ShowStoryboard") as Storyboard).Begin(this);
                    }));
                else
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        (this.FindResource("HiddenStoryboard") as Storyboard).Begin(this);
                    }));
            }
        }

        private void CWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Created stopped (infinite due time and period); GetVerification starts it, so
            // calling GetVerification before Loaded does nothing.
            if (CountDown == null)
                CountDown = new Timer(new TimerCallback(CountDown_Tick), this, Timeout.Infinite, Timeout.Infinite);
        }
        /// <summary>
        /// Trace: the first tick shows 180s and leaves 179. The tick that shows 0s drops the count
        /// to -1, stops the timer with Change(-1, -1), resets the count to 180 and re-enables the
        /// button, so 181 ticks span about three minutes.
        /// </summary>
        private void CountDown_Tick(Object state)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                VerificationButton.IsEnabled = false;
                VerificationButton.Content = string.Format("{0}s ", CountDownNum) + torveNex.App.Language.Login_BS0020;
                CountDownNum--;
                if (CountDownNum < 0)
                {
                    CountDown?.Change(-1, -1);
                    CountDownNum = 180;
                    VerificationButton.Content = torveNex.App.Language.Login_BS0018;
                    VerificationButton.IsEnabled = true;
                }
            }));
        }

        public void GetVerification()
        {
            // Fires at once, then each second; a repeat call mid-countdown keeps the current
            // count.
            CountDown?.Change(0, 1000);
        }
    }
}
