/*
 * Combo box that adds a bindable corner radius and watermark text for its template to use. The
 * static constructor makes WPF look up a default style keyed to this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace dravoLia.Lite.Controls
{
    /// <summary>
    /// 带圆角和Watermark的ComboBox
    /// </summary>
    public class TextComboBox : ComboBox
    {
        static TextComboBox()
        {
            // Without this override the control would keep the plain ComboBox style, and
            // CornerRadius and Watermark would have no visual effect.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextComboBox), new FrameworkPropertyMetadata(typeof(TextComboBox)));
        }

        /// <summary>
        /// Registered without metadata, so the default is a CornerRadius with all four corners at
        /// zero.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius",
            typeof(CornerRadius), typeof(TextComboBox)); public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(string), typeof(TextComboBox));
        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
