/*
 * Wraps content and swallows left mouse presses and releases at the tunnelling stage, so nothing
 * inside receives left clicks. Mask visibility and size are only stored here, as dependency
 * properties for bindings and the template.
 */
using Stylet;
using System.Windows;

namespace torveNex.App.Controls
{
    /// <summary>
    /// MaskControl
    /// </summary>
    public class MaskControl : System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// None of these properties changes behaviour in this class; clicks are blocked whether
        /// IsMaskVisible is true or false.
        /// </summary>
        public static readonly DependencyProperty IsMaskVisibleProperty =
            DependencyProperty.Register("IsMaskVisible", typeof(bool), typeof(MaskControl));

        public static readonly DependencyProperty MaskWidthProperty =
            DependencyProperty.Register("MaskWidth", typeof(double), typeof(MaskControl));

        public static readonly DependencyProperty MaskHeightProperty =
            DependencyProperty.Register("MaskHeight", typeof(double), typeof(MaskControl));

        public bool IsMaskVisible
        {
            get { return (bool)GetValue(IsMaskVisibleProperty); }
            set { SetValue(IsMaskVisibleProperty, value); }
        }

        public double MaskWidth
        {
            get { return (double)GetValue(MaskWidthProperty); }
            set { SetValue(MaskWidthProperty, value); }
        }

        public double MaskHeight
        {
            get { return (double)GetValue(MaskHeightProperty); }
            set { SetValue(MaskHeightProperty, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the preview event handled also marks the paired bubbling event handled, so
            // child controls never see the press.
            e.Handled = true;
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            base.OnPreviewMouseLeftButtonUp(e);
        }

    }
}
