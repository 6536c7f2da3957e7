/*
 * Code-behind for the water-cooling base view, which opens two child windows from buttons whose
 * DataContext is a WaterCooling_26ViewModel. The custom curve editor is modal and bound to that
 * view model's CustomCurveViewModel. The auto monitor is modeless and gets the view model's
 * telemetry recorder through Tag.
 */
using evreNia.Notebook.Common.ViewModel;
using torveNex.App.Views.HardwareControl1.Device.NoteBook;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.NoteBook
{
    /// <summary>
    /// 水冷底座视图交互逻辑
    /// </summary>
    public partial class NotebookWaterCoolingView : UserControl
    {
        public NotebookWaterCoolingView()
        {
            InitializeComponent();
        }

        private void Button_Click_CustomCurve(object sender, RoutedEventArgs e)
        {
            // The view model is read from the clicked element. Without a WaterCooling_26ViewModel
            // context, the click does nothing.
            var vm = (sender as FrameworkElement)?.DataContext as WaterCooling_26ViewModel;
            if (vm == null || !vm.IsConnected || vm.CustomCurveViewModel == null)
                return;
            // The fan mode is switched to Custom before the dialog opens.
            vm.FanMode = evreNia.Notebook.Contracts.WaterCooling.EnumFanMode.Custom;
            var win = new NotebookWaterCoolingTempCurveCtrlView
            {
                DataContext = vm.CustomCurveViewModel,
                Owner = Window.GetWindow(this)
            };
            // ShowDialog blocks until the editor closes, and Owner keeps the editor above this
            // window.
            win.ShowDialog();
        }

        private void Button_Click_AutoMonitor(object sender, RoutedEventArgs e)
        {
            var vm = (sender as FrameworkElement)?.DataContext as WaterCooling_26ViewModel;
            // The monitor opens only in debug mode, while connected and with a recorder present.
            if (vm == null || !vm.IsDebug || !vm.IsConnected || vm.TelemetryRecorder == null)
                return;
            var win = new NotebookWaterCoolingAutoMonitorView
            {
                Tag = vm.TelemetryRecorder,
                Owner = Window.GetWindow(this)
            };
            // Show, unlike ShowDialog, leaves the main view usable. Each click opens another
            // monitor window.
            win.Show();
        }
    }
}
