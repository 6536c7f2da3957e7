/*
 * Declares a lookless control whose appearance comes from a style keyed to its own type. It
 * exposes a warning text and a tilt angle for that template to bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls.Notebook.WaterCooling
{
    public class WarningTextControl : Control
    {
        static WarningTextControl()
        {
            // Points the default style key at this type, so WPF looks up a style for
            // WarningTextControl instead of the plain Control style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WarningTextControl), new FrameworkPropertyMetadata(typeof(WarningTextControl)));
        }

        public string WarningText
        {
            get { return (string)GetValue(WarningTextProperty); }
            set { SetValue(WarningTextProperty, value); }
        }

        public double TiltAngle
        {
            get { return (double)GetValue(TiltAngleProperty); }
            set { SetValue(TiltAngleProperty, value); }
        }

        public static readonly DependencyProperty WarningTextProperty =
            DependencyProperty.Register("WarningText", typeof(string), typeof(WarningTextControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// AffectsRender makes a changed angle trigger a redraw. WarningText defaults to an empty
        /// string and has no such flag.
        /// </summary>
        public static readonly DependencyProperty TiltAngleProperty =
            DependencyProperty.Register("TiltAngle", typeof(double), typeof(WarningTextControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
    }
}
