/*
 * Shows the notebook hotkeys' on-screen notice (caps lock, fan, system mode...): a small topmost
 * window with the notice's text that fades after two seconds, at the corner the notice names.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using evreNia.Notebook.Contracts;

namespace torveNex.App.Notebook.OSD
{
    public static class OSDProvider
    {
        private static Window _window;
        private static DispatcherTimer _timer;

        public static void NotifyOSD(object sender, OSDEventArgs args)
        {
            if (args == null || !args.IsShow || Application.Current == null)
                return;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => Show(args)));
        }

        private static void Show(OSDEventArgs args)
        {
            if (_window == null)
            {
                _window = new Window
                {
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x20, 0x20, 0x20)),
                    Topmost = true,
                    ShowInTaskbar = false,
                    ShowActivated = false,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Content = new TextBlock { Foreground = Brushes.White, FontSize = 18, Margin = new Thickness(24, 12, 24, 12) }
                };
                _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
                _timer.Tick += (s, e) => { _timer.Stop(); _window.Hide(); };
            }
            ((TextBlock)_window.Content).Text = string.IsNullOrEmpty(args.OSDStr) ? args.OSDType.ToString() : args.OSDStr;
            _window.Show();
            _window.UpdateLayout();
            var area = SystemParameters.WorkArea;
            string location = args.Location.ToString();
            _window.Left = location.Contains("Left") ? area.Left + 40 : location.Contains("Right") ? area.Right - _window.ActualWidth - 40 : area.Left + (area.Width - _window.ActualWidth) / 2;
            _window.Top = location.Contains("Top") ? area.Top + 40 : area.Bottom - _window.ActualHeight - 80;
            _timer.Stop();
            _timer.Start();
        }
    }
}
