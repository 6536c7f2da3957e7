/*
 * Login window code-behind: it animates on visibility changes, colours input borders by focus and
 * emptiness, limits typed text to digits, '.' and '-', and runs a 60-second countdown on
 * VerificationButton. The timer is created stopped in Loaded and started by GetVerification. It
 * ticks on a thread-pool thread, its UI updates are posted to the dispatcher, and it is disposed
 * and nulled when the window closes.
 */
using torveNex.App.Controls;
using torveNex.App.ViewModels;
using torveNex.Utils;
using MvvmDialogs;
using Panuon.UI.Silver;
using Stylet;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.Login
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : CWindow
    {
        /// <summary>
        /// Null until Loaded and again after Closed, which is why the Change calls go through ?.
        /// </summary>
        Timer CountDown;
        int CountDownNum = 60;

        public LoginView()
        {
            InitializeComponent();
            this.Closed += (s, args) => { CountDown?.Dispose(); CountDown = null; };
        }


        /// <summary>
        /// Empty text turns the border of a red, and non-empty text restores white at alpha 30 of
        /// 255, about 12% opacity. GotFocus sets solid white, so focusing always clears the red.
        /// </summary>
        private void TextBoxA_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.TextBoxA.Text))
            {
                this.a.BorderBrush = new SolidColorBrush(Colors.Red);
                return;
            }

            this.a.BorderBrush = new SolidColorBrush(Color.FromArgb(30, 255, 255, 255));
        }

        private void TextBoxA_GotFocus(object sender, RoutedEventArgs e)
        {
            this.a.BorderBrush = new SolidColorBrush(Colors.White);
        }

        private void TextBoxB_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.TextBoxB.Text))
            {
                this.b.BorderBrush = new SolidColorBrush(Colors.Red);
                return;
            }

            this.b.BorderBrush = new SolidColorBrush(Color.FromArgb(30, 255, 255, 255));
        }

        private void TextBoxB_GotFocus(object sender, RoutedEventArgs e)
        {
            this.b.BorderBrush = new SolidColorBrush(Colors.White);
        }

        private void CWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (CountDown == null)
                CountDown = new Timer(new TimerCallback(CountDown_Tick), this, Timeout.Infinite, Timeout.Infinite);
        }

        private void CountDown_Tick(Object state)
        {
            // Ticks arrive on a thread-pool thread, so button and counter updates are posted to
            // the UI thread, and CountDownNum is only changed there. Trace: the first tick shows
            // 60s and leaves 59. The tick that shows 0s drops the count to -1, stops the timer,
            // resets it to 60 and re-enables the button, so 61 ticks span about 60 seconds.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                VerificationButton.IsEnabled = false;
                VerificationButton.Content = string.Format("{0}s ", CountDownNum) + torveNex.App.Language.Login_BS0020;
                CountDownNum--;
                if (CountDownNum < 0)
                {
                    CountDown?.Change(-1, -1);
                    CountDownNum = 60;
                    VerificationButton.Content = torveNex.App.Language.Login_BS0018;
                    VerificationButton.IsEnabled = true;
                }
            }));
        }

        public void GetVerification()
        {
            // A due time of 0 fires the first tick at once, then every 1000 ms; a second call
            // mid-countdown reschedules the ticks but keeps the current count.
            CountDown?.Change(0, 1000);
        }

        private void TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Blocks input that contains any character other than a digit, '.' or '-': typing 'a'
            // is rejected, while '5' or '-' passes.
            Regex re = new Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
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
    }
}
