/*
 * A ComboBox with its own default style key that exposes four values for that style: a corner
 * radius, a watermark string, an item header and a box width. All four dependency properties are
 * created in the static constructor. The runtime runs that constructor before any instance is made
 * or any static accessor is called, so these fields are never read while still null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace torveNex.App.Controls
{
    public class TextComboBox : ComboBox
    {
        public static readonly DependencyProperty CornerRadiusProperty;

        public static readonly DependencyProperty WatermarkProperty;

        public static readonly DependencyProperty ItemHeaderProperty;

        public static readonly DependencyProperty BoxWidthProperty;

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        public string Watermark
        {
            get
            {
                return (string)GetValue(WatermarkProperty);
            }
            set
            {
                SetValue(WatermarkProperty, value);
            }
        }

        public static string GetItemHeader(DependencyObject obj)
        {
            return (string)obj.GetValue(ItemHeaderProperty);
        }

        public static void SetItemHeader(DependencyObject obj, string value)
        {
            obj.SetValue(ItemHeaderProperty, value);
        }
        /// <summary>
        /// This instance property reads and writes the same attached property as GetItemHeader and
        /// SetItemHeader, applied to the combo box itself.
        /// </summary>
        public string ItemHeader
        {
            get
            {
                return (string)GetValue(ItemHeaderProperty);
            }
            set
            {
                SetValue(ItemHeaderProperty, value);
            }
        }

        public double BoxWidth
        {
            get { return (double)GetValue(BoxWidthProperty); }
            set { SetValue(BoxWidthProperty, value); }
        }

        static TextComboBox()
        {
            // CornerRadius and Watermark are registered without metadata, so they default to a
            // CornerRadius of zeros and to null.
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(TextComboBox));
            WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(TextComboBox));
            // It is registered as attached, so any element, such as an item container, can carry
            // its own header through SetItemHeader. An unset header reads as an empty string
            // rather than null.
            ItemHeaderProperty = DependencyProperty.RegisterAttached("ItemHeader", typeof(string), typeof(TextComboBox), new PropertyMetadata(string.Empty));
            // The default must be written as the double 104.0; an int literal would make
            // registration throw, because the property type is double.
            BoxWidthProperty = DependencyProperty.Register(nameof(BoxWidth), typeof(double), typeof(TextComboBox), new PropertyMetadata(104.0));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TextComboBox), new FrameworkPropertyMetadata(typeof(TextComboBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
