/*
 * Code-behind for a modeless monitoring window that shows data from an
 * AutoControlTelemetryRecorder passed in through Tag. On Loaded it builds a
 * WaterCoolingAutoMonitorViewModel around that recorder, makes it the DataContext, applies the
 * time window chosen in the combo box and starts it. On Closed it stops the view model and
 * disposes it. The radio buttons and the combo box send the region index and window length to the
 * view model, but only while it exists.
 */
using evreNia.Notebook.Common.Util;
using torveNex.App.ViewModels.HardwareControl1.Device.NoteBook;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.NoteBook
{
    /// <summary>
    /// 水冷风扇自动监控窗口
    /// </summary>
    public partial class NotebookWaterCoolingAutoMonitorView : Window
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x80;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Stays null until Loaded finds a recorder in Tag. Every handler checks it, so without a
        /// recorder the window does nothing.
        /// </summary>
        private WaterCoolingAutoMonitorViewModel _viewModel;

        public NotebookWaterCoolingAutoMonitorView()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            int exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_TOOLWINDOW);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Tag must be set before the window loads. The opener in NotebookWaterCoolingView sets
            // it at construction.
            if (Tag is AutoControlTelemetryRecorder recorder)
            {
                _viewModel = new WaterCoolingAutoMonitorViewModel(recorder);
                DataContext = _viewModel;
                // The window length is applied before Start, so the view model already uses the
                // combo box's choice when it starts.
                ApplyWindowSecondsFromCombo();
                _viewModel.Start();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stop comes before Dispose. Both calls are null-conditional because the view model
            // exists only if a recorder was supplied.
            _viewModel?.Stop();
            _viewModel?.Dispose();
        }

        private void RegionRadio_Checked(object sender, RoutedEventArgs e)
        {
            // These events can be raised before Loaded creates the view model, for example when
            // markup sets the initial check state. Until then they are ignored.
            if (_viewModel == null) return;
            // The region radios share this handler: if the fan radio is checked the index is 0,
            // and in any other state it is 1.
            _viewModel.SelectedRegionIndex = FanRegionRadio.IsChecked == true ? 0 : 1;
        }

        private void WindowCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModel == null || WindowCombo.SelectedIndex < 0) return;
            ApplyWindowSecondsFromCombo();
        }

        private void ApplyWindowSecondsFromCombo()
        {
            if (_viewModel == null) return;
            // Index 0 means 60 seconds. Every other index, including -1 when nothing is selected
            // at load time, means 120.
            _viewModel.WindowSeconds = WindowCombo.SelectedIndex == 0 ? 60 : 120;
        }

        private void Button_Click_Clear(object sender, RoutedEventArgs e)
        {
            _viewModel?.ClearHistory();
        }
    }
}
