/*
 * Main window. The tray icon's Open item and a double click on the icon bring the window back
 * after it was hidden.
 */
using System.Windows;
using dravoLia.Lite.ViewModels;

namespace dravoLia.Lite.Views
{
    public partial class ShellView : Controls.CustomWindow
    {
        public ShellView()
        {
            InitializeComponent();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            Show();
            WindowState = WindowState.Normal;
            Activate();
            (DataContext as ShellViewModel)?.AppOpen();
        }
    }
}
