/*
 * Code-behind for a fan curve editing window whose buttons and curve control pass their work to a
 * CustomFanViewModel held in DataContext. Each view-model handler first checks the DataContext
 * type, so with any other DataContext it does nothing. On Loaded the view model is initialized.
 * Edits on the curve control are turned into FanCurvePoint values and sent through ModifyConfig,
 * and Add takes a snapshot of the control's current curve as a new profile. Cancel and Close only
 * close the window.
 */
using evreNia.Notebook.Common.ViewModel;
using torveNex.App.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.NoteBook
{
    /// <summary>
    /// NoteBookFanCtrlView.xaml 的交互逻辑
    /// </summary>
    public partial class NoteBookFanCtrlView : Window
    {
        /// <summary>
        /// Win32 index of the extended window style, read and written in OnSourceInitialized.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        /// <summary>
        /// Extended style bit that marks a tool window, which Windows keeps off the taskbar and out
        /// of Alt+Tab.
        /// </summary>
        private const int WS_EX_TOOLWINDOW = 0x80;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public NoteBookFanCtrlView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The native handle exists only once the source is initialized, so the style is patched
        /// here and not in the constructor. The new flag is OR-ed in, which keeps the existing
        /// extended style bits.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            int exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_TOOLWINDOW);
        }

        private void Button_Click_Reset(object sender, RoutedEventArgs e)
        {
            if (DataContext is CustomFanViewModel vm)
            {
                vm.ResetCurve();
            }
        }

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click_Confirm(object sender, RoutedEventArgs e)
        {
            if (DataContext is CustomFanViewModel vm)
            {
                // Confirm applies and saves the curve but leaves the window open.
                vm.ApplyAndSaveConfig();
            }
        }

        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            if (DataContext is CustomFanViewModel vm)
            {
                // ToList builds a snapshot list of the control's current points for the new
                // profile.
                vm.AddProfile(curveControl.FanCurve.ToList());
            }
        }

        private void Button_Click_Remove(object sender, RoutedEventArgs e)
        {
            if (DataContext is CustomFanViewModel vm)
            {
                vm.RemoveProfile();
            }
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void lbx_FanRegion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is evreNia.Notebook.Common.ViewModel.CustomFanViewModel vm)
            {
                // The view model is initialized here each time the window loads.
                vm.Initialize(null);
            }
        }

        private void curveControl_NoteBookCurveChangedEvent(object sender, Controls.NoteBookFanCurveEventArgs eventArgs)
        {
            if (DataContext is CustomFanViewModel vm)
            {
                // 将 WPF Point 转为 FanCurvePoint
                var curve = eventArgs.Nodes.Select(p => new evreNia.Notebook.Contracts.FanCurvePoint(
                    (uint)System.Math.Round(p.X), (uint)System.Math.Round(p.Y)));
                // Select is deferred, so the rounding happens whenever curve is enumerated and not
                // on this line. Math.Round uses banker's rounding, so a node at (45.6, 2.5)
                // becomes (46, 2).
                vm.ModifyConfig(curve);
            }
        }
    }
}
