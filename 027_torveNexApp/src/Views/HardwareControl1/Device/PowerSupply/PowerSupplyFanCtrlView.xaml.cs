/*
 * Code-behind for a power-supply fan curve window driven by a PowerSupplyFanCtrlViewModel in
 * DataContext. Here the curve control is filled explicitly from the view model: after Initialize
 * on Loaded and after ResetCurve, SyncCurveControlFromViewModel copies the view model's points
 * into the control. Edits flow back as the control's raw nodes passed to ModifyConfig. Add takes a
 * snapshot of the control's curve as a profile, and Confirm applies and saves without closing.
 * With any other DataContext, the view-model handlers do nothing.
 */
using evreNia.Notebook.Contracts;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.PowerSupply
{
    /// <summary>
    /// PowerSupplyFanCtrlView.xaml 的交互逻辑
    /// </summary>
    public partial class PowerSupplyFanCtrlView : Window
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x80;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public PowerSupplyFanCtrlView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is the same tool-window patch as in the other fan windows. It runs once the handle
        /// exists and keeps the existing extended style bits.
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
            if (DataContext is ViewModels.HardwareControl1.Device.PowerSupply.PowerSupplyFanCtrlViewModel vm)
            {
                vm.ResetCurve();
                // The control is refreshed by hand after a reset, because this view keeps it in
                // step with the view model only through SyncCurveControlFromViewModel.
                SyncCurveControlFromViewModel(vm);
            }
        }

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click_Confirm(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModels.HardwareControl1.Device.PowerSupply.PowerSupplyFanCtrlViewModel vm)
            {
                vm.ApplyAndSaveConfig();
            }
        }

        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModels.HardwareControl1.Device.PowerSupply.PowerSupplyFanCtrlViewModel vm)
            {
                // ToList builds a snapshot list of the control's current points for the new
                // profile.
                vm.AddProfile(curveControl.FanCurve.ToList());
            }
        }

        private void Button_Click_Remove(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModels.HardwareControl1.Device.PowerSupply.PowerSupplyFanCtrlViewModel vm)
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
            if (DataContext is ViewModels.HardwareControl1.Device.PowerSupply.PowerSupplyFanCtrlViewModel vm)
            {
                vm.Initialize();
                // Sync runs after Initialize, so the control shows the curve that Initialize left
                // in the view model.
                SyncCurveControlFromViewModel(vm);
            }
        }

        /// <summary>
        /// 将 ViewModel 的 21 点曲线同步到曲线控件。
        /// </summary>
        private void SyncCurveControlFromViewModel(ViewModels.HardwareControl1.Device.PowerSupply.PowerSupplyFanCtrlViewModel vm)
        {
            // A null curve, or one that does not have exactly 21 points, leaves the control's
            // current nodes untouched. For example, a 20-point or 22-point list is ignored without
            // any error.
            if (vm?.FanCurve == null || vm.FanCurve.Count != 21) return;
            // X and Y are widened to double for WPF Point, so a point (30, 40) becomes Point(30.0,
            // 40.0).
            var points = vm.FanCurve.Select(p => new Point((double)p.X, (double)p.Y)).ToList();
            curveControl.ResetNodes(points);
        }

        private void curveControl_NoteBookCurveChangedEvent(object sender, Controls.NoteBookFanCurveEventArgs eventArgs)
        {
            if (DataContext is ViewModels.HardwareControl1.Device.PowerSupply.PowerSupplyFanCtrlViewModel vm)
            {
                // Null event data or null nodes are skipped. Otherwise the nodes go to
                // ModifyConfig unconverted, so no rounding happens in this view.
                if (eventArgs?.Nodes != null)
                {
                    vm.ModifyConfig(eventArgs.Nodes);
                }
            }
        }
    }
}
