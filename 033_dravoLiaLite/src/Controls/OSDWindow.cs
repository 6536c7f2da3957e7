/*
 * A WPF window that keeps itself above other windows and lets mouse input pass through it. When
 * the window loads, it adds the extended styles for tool window, no-activate, topmost and
 * transparent to the native handle. A pool thread then reapplies the z-order every 100 ms until
 * the window closes. The IsCaptureMouse property turns mouse pass-through off or on, and the
 * window can only be dragged while mouse pass-through is off.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace dravoLia.Lite.Controls
{

    public class OSDWindow : Window
    {
        #region >--   Variable.

        /// <summary>
        /// Set by OnClosed; the background loop tests it only after each pass and sleep, so the
        /// loop stops on the pass after closing.
        /// </summary>
        private bool exit;
        private const int WS_EX_TRANSPARENT = 0x00000020;
        private const int GWL_EXSTYLE = (-20);
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        private const int WS_EX_NOACTIVATE = 0x08000000;
        public const int WS_EX_TOPMOST = 0x00000008;
        public const int WS_EX_NOREDIRECTIONBITMAP = 0x00200000;

        #endregion<--  Variable.

        #region >--   Method.

        [DllImport("user32", EntryPoint = "SetWindowLong")]
        private static extern uint SetWindowLong(IntPtr hwnd, int nIndex, uint dwNewLong);

        [DllImport("user32", EntryPoint = "GetWindowLong")]
        private static extern uint GetWindowLong(IntPtr hwnd, int nIndex);

        [DllImport("user32", EntryPoint = "SetWindowPos")]
        private static extern int SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int cx, int cy, int wFlags);

        public OSDWindow()
        {
            this.Loaded += OSDWindow_Loaded;
        }

        private void OSDWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Focusable = false;
            ShowActivated = false;
            // The handle is read in Loaded rather than in the constructor, because the native
            // window exists only once the window has been shown.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            var v = GetWindowLong(hwnd, GWL_EXSTYLE);
            // The current style bits are OR-ed in, so the styles WPF already set are kept;
            // WS_EX_TRANSPARENT starts set, so mouse input passes through from the start, matching
            // the false default of IsCaptureMouse.
            SetWindowLong(hwnd, GWL_EXSTYLE, v | WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE | WS_EX_TOPMOST | WS_EX_TRANSPARENT);
            // A value set before the handle existed is applied now.
            CaptureMouse(IsCaptureMouse);
            SetWindowPos(hwnd, new IntPtr(-1), 0, 0, 0, 0, 0x0001 | 0x0002);
            // Repeats the same SetWindowPos call every 100 ms so the window regains its z-order
            // place when other windows are raised over it; the do-while makes at least one pass
            // even if exit is already true.
            Task.Run(() =>
            {
                do
                {
                    SetWindowPos(hwnd, new IntPtr(-1), 0, 0, 0, 0, 0x0001 | 0x0002);
                    Thread.Sleep(100);
                } while (!exit);
            });
        }

        /// <summary>
        /// Reached only while WS_EX_TRANSPARENT is cleared, because until then the window gets no
        /// mouse input; DragMove lets the user drag the window from any point.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            DragMove();
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            exit = true;
        }

        /// <summary>
        /// With b true, WS_EX_TRANSPARENT is cleared so the window takes clicks; with b false, it
        /// is set again; other bits stay, e.g. v = 0x08000028 with true gives 0x08000008.
        /// </summary>
        private void CaptureMouse(bool b)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            var v = GetWindowLong(hwnd, GWL_EXSTYLE);
            if(!b)
                SetWindowLong(hwnd, GWL_EXSTYLE, (v | WS_EX_TRANSPARENT));
            else
                SetWindowLong(hwnd, GWL_EXSTYLE, (uint)((v) & ~WS_EX_TRANSPARENT));
        }

        #endregion<--  Method.

        #region >--   Property.

        /// <summary>
        /// The callback fires only when the value changes, so the false default never calls
        /// CaptureMouse; two-way bindings write back to their source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsCaptureMouseProperty =
            DependencyProperty.Register("IsCaptureMouse", typeof(bool), typeof(OSDWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) =>
            {
                var window = d as OSDWindow;
                if(window!= null)
                {
                    window.CaptureMouse((bool)e.NewValue);
                }
            }));
        public bool IsCaptureMouse
        {
            get => (bool)GetValue(IsCaptureMouseProperty);
            set => SetValue(IsCaptureMouseProperty, value);
        }

        #endregion<--   Property.
    }
}
