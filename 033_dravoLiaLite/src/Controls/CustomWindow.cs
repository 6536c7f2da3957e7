/*
 * Window base class whose template supplies close, maximize, minimize and restore buttons by part
 * name. OnApplyTemplate looks the parts up, rewires their Click handlers and, once per window,
 * asks the Desktop Window Manager for rounded corners. Maximize and restore share one toggle that
 * swaps which of the two buttons is visible. Close hides the window rather than closing it.
 * Derived windows can keep only the close button or set the state themselves.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace dravoLia.Lite.Controls
{
    [TemplatePart(Name = PART_Close, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_Max, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_Min, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_Win, Type = typeof(FrameworkElement))]
    public class CustomWindow : Window
    {
        /// <summary>
        /// The template must use these names for its buttons. A part that is missing or is not a
        /// ButtonBase stays null and is skipped.
        /// </summary>
        private const string PART_Close = "PART_Close";
        private const string PART_Max = "PART_Max";
        private const string PART_Min = "PART_Min";
        private const string PART_Win = "PART_Win";
        private ButtonBase _btnClose;

        private ButtonBase _btnMax;

        private ButtonBase _btnMin;
        private ButtonBase _btnWin;
        /// <summary>
        /// Ensures the corner preference is sent only once, even if the template is applied again.
        /// </summary>
        private bool initRound = false;

        /// <summary>
        /// These values go straight to DwmSetWindowAttribute, and only the corner-preference
        /// attribute is declared.
        /// </summary>
        public enum DWMWINDOWATTRIBUTE : int
        {
            DWMWA_WINDOW_CORNER_PREFERENCE = 33,
        }

        public enum DWM_WINDOW_CORNER_PREFERENCE : int
        {
            DWMWCP_DEFAULT = 0,
            DWMWCP_DONOTROUND = 1,
            DWMWCP_ROUND = 2,
            DWMWCP_ROUNDSMALL = 3
        }

        [DllImport("dwmapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern long DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute, ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute, uint cbAttribute);

        /// <summary>
        /// FindResource searches the window's resources and then the application's for the
        /// "CustomWindow" style. If no such style exists, constructing the window throws.
        /// </summary>
        public CustomWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Style = FindResource("CustomWindow") as Style;
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are detached from the previous template's parts before the new parts are
            // looked up. This way a reapplied template leaves no stale handlers and no double
            // subscriptions.
            if (_btnClose != null)
                _btnClose.Click -= _btnClose_Click;
            if (_btnMax != null)
                _btnMax.Click -= _btnMax_Click;
            if (_btnMin != null)
                _btnMin.Click -= _btnMin_Click;

            if (_btnWin != null)
                _btnWin.Click -= _btnMax_Click;


            this._btnClose = GetTemplateChild(PART_Close) as ButtonBase;
            this._btnMax = GetTemplateChild(PART_Max) as ButtonBase;
            this._btnMin = GetTemplateChild(PART_Min) as ButtonBase;
            this._btnWin = GetTemplateChild(PART_Win) as ButtonBase;


            if (_btnClose != null)
                _btnClose.Click += _btnClose_Click;

            if (_btnMax != null)
                _btnMax.Click += _btnMax_Click;

            if (_btnMin != null)
                _btnMin.Click += _btnMin_Click;

            // PART_Win shares the maximize handler, because both buttons only toggle between
            // maximized and normal.
            if (_btnWin != null)
                _btnWin.Click += _btnMax_Click;


            var win = Window.GetWindow(this);
            if (!(win is null) && !initRound)
            {
                // EnsureHandle creates the native window if it does not exist yet, so the
                // attribute can be set before the window is shown.
                var hWnd = new WindowInteropHelper(win).EnsureHandle();
                var attribute = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
                var preference = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
                // The returned result is not checked, and initRound is set either way, so the call
                // is never retried.
                DwmSetWindowAttribute(hWnd, attribute, ref preference, sizeof(uint));
                initRound = true;
            }
        }

        #region Prop

        /// <summary>
        /// Static, so one margin is shared by every window. It defaults to 50 units at the top.
        /// </summary>
        public static Thickness CustWindowHaderMargin { get; set; } = new Thickness(0, 50, 0, 0);


        #endregion

        #region Method

        private void _btnMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Hides the other three parts, which keep their layout slots because they are Hidden
        /// rather than Collapsed. Close gets a fixed 30 by 30 size with no margin. Call this after
        /// the template is applied, otherwise the fields are still null and nothing changes.
        /// </summary>
        protected void SetOnlyCloseBtn()
        {
            if (_btnMax != null)
            {
                _btnMax.Visibility = Visibility.Hidden;
            }
            if (_btnMin != null)
            {
                _btnMin.Visibility = Visibility.Hidden;
            }
            if (_btnWin != null)
            {
                _btnWin.Visibility = Visibility.Hidden;
            }
            if (_btnClose != null)
            {
                _btnClose.Height = 30;
                _btnClose.Width = 30;
                _btnClose.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Any state other than Normal, including Minimized, maximizes the window. The max and
        /// restore buttons are swapped so only the relevant one shows. Both parts must exist.
        /// </summary>
        protected void SetWindowState(WindowState state)
        {
            if (state == WindowState.Normal)
            {
                WindowState = WindowState.Normal;
                _btnMax.Visibility = Visibility.Visible;
                _btnWin.Visibility = Visibility.Hidden;
            }
            else
            {
                WindowState = WindowState.Maximized;
                _btnMax.Visibility = Visibility.Hidden;
                _btnWin.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Toggles from the current state: maximized goes to normal, and anything else, normal or
        /// minimized, goes to maximized.
        /// </summary>
        private void SetWindowState()
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                _btnMax.Visibility = Visibility.Visible;
                _btnWin.Visibility = Visibility.Hidden;
            }
            else
            {
                WindowState = WindowState.Maximized;
                _btnMax.Visibility = Visibility.Hidden;
                _btnWin.Visibility = Visibility.Visible;
            }
        }

        private void _btnMax_Click(object sender, RoutedEventArgs e)
        {
            SetWindowState();
        }

        /// <summary>
        /// Hides instead of closing, so the window keeps its state and can be shown again, and this
        /// button never raises Closing.
        /// </summary>
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        #endregion
    }
}
