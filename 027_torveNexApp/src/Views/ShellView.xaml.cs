/*
 * Main window code-behind handling application lifetime, tray-icon actions and view toggles.
 * OnClosed sets a flag that turns the minimize and hide handlers into no-ops afterwards, and tray
 * menu headers are refilled from the language strings each time the tray popup or menu opens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Microsoft.Win32;
using torveNex.Contracts;
using Panuon.UI.Silver;
using Stylet;

namespace torveNex.App.Views
{
    public partial class ShellView : CWindow
    {
        private bool IsClose = false;

        /// <summary>
        /// Toolbar index saved before jumping to index 4; it stays 0 until the first save.
        /// </summary>
        private int OldIndex;
        #region APP关闭事件

        protected override void OnInitialized(EventArgs e)
        {
            // Registering this window as MainWindow is what lets the OnMainWindowClose shutdown
            // mode below end the program when it closes.
            Application.Current.MainWindow = this;
            //主窗口关闭时，整个程序关闭
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            base.OnInitialized(e);
        }
        protected override void OnClosed(EventArgs e)
        {
            IsClose = true;
            base.OnClosed(e);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (IsClose)
            {
                return;
            }
            this.WindowState = WindowState.Minimized;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (IsClose)
            {
                return;
            }
            this.Hide();
        }
        private void taskbarIcon_Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
               // Close runs first so OnClosed sets IsClose before the application shuts down; if
               // either call throws, the error is logged and the process exits with code 1.
               Close();
               Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                torveNex.App.Log.Logger.Error(ex);
                Environment.Exit(1);
            }
        }

        private void taskbarIcon_Show_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resetting the state first brings a minimized window back before it is shown and
                // activated.
                this.WindowState = System.Windows.WindowState.Normal;
                this.Show();
                this.Activate();
            }
            catch (Exception ex)
            {
                torveNex.App.Log.Logger.Error(ex);
                MessageBox.Show(ex.ToString());
            }
        }
        private void myNotifyIcon_PreviewTrayPopupOpen(object sender, RoutedEventArgs e)
        {
            taskbarIcon_Show.Header = torveNex.App.Language.Normal_BS0000;
            taskbarIcon_Close.Header = torveNex.App.Language.Normal_BS0001;
        }

        private void myNotifyIcon_TrayContextMenuOpen(object sender, RoutedEventArgs e)
        {
            taskbarIcon_Show.Header = torveNex.App.Language.Normal_BS0000;
            taskbarIcon_Close.Header = torveNex.App.Language.Normal_BS0001;
        }
        #endregion

        public ShellView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 失去焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing keyboard focus and focusing RootGrid lets a click on empty window space
            // take focus away from input controls.
            Keyboard.ClearFocus();
            RootGrid.Focus();
        }

        private void btn_Setting_Click(object sender, RoutedEventArgs e)
        {
            // Example: with the toolbar at 2 and listView1 not at 4, a click saves 2 and selects
            // 4; a later click with listView1 at 4 restores 2.
            if (this.listView1.SelectedIndex != 4)
            {
                this.OldIndex = this.lbx_ToolBar.SelectedIndex;
                this.lbx_ToolBar.SelectedIndex = 4;
              
            }
            else
            {
                this.lbx_ToolBar.SelectedIndex = this.OldIndex;
            }
           
        }

        private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The reset-device button is visible only when listView1 is at index 1 or 2, and
            // collapsed otherwise.
            if (listView1.SelectedIndex == 1 || listView1.SelectedIndex == 2)
            {
                btnResetDevice.Visibility = Visibility.Visible;
            }
            else
            {
                btnResetDevice.Visibility = Visibility.Collapsed;
            }
        }
    }

}
