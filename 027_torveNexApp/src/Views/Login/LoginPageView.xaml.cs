/*
 * User control that plays its ShowStoryboard on each visibility change after its first load, and
 * stops Ctrl+Tab from switching tabs in its tab control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.Login
{
    /// <summary>
    /// LoginPageView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginPageView : UserControl
    {
        public LoginPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Makes the subscription one-time, because Loaded can fire again when the control is
        /// re-added to the visual tree and would attach duplicate handlers.
        /// </summary>
        bool Init;
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this != null)
                this.Dispatcher.Invoke(new Action(() =>
                {
                    (this.FindResource("ShowStoryboard") as Storyboard).Begin(this);
                }));
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Init == false)
            {
                Init = true;
                this.IsVisibleChanged += UserControl_IsVisibleChanged;
            }
        }

        private void TabControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Control bit is tested, so Ctrl+Shift+Tab is swallowed too; handling the
            // tunnelling preview event stops the key before the TabControl reacts.
            if (e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) e.Handled = true;
        }
    }
}
