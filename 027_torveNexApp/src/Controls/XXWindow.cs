/*
 * A borderless, transparent window without a taskbar entry, for the full-window animations laid
 * over the main window.
 */
using System.Windows;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    public class XXWindow : Window
    {
        public XXWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
