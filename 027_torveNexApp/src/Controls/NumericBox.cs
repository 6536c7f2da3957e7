using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace torveNex.App.Controls
{
    /// <summary>
    /// Text box for one number. Only digits (and a leading minus or a point) can be typed; the
    /// text is parsed into CurValue (two-way by default) as it changes, and NumericBoxChangedEvent
    /// tells the host each time the typed value changes CurValue.
    /// </summary>
    public class NumericBox : TextBox
    {
        public static readonly DependencyProperty CurValueProperty = DependencyProperty.Register(nameof(CurValue), typeof(double), typeof(NumericBox), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, CurValueChanged));

        public double CurValue
        {
            get { return (double)GetValue(CurValueProperty); }
            set { SetValue(CurValueProperty, value); }
        }

        public event NumericBoxChangedDelegate NumericBoxChangedEvent;

        private bool typing;

        public NumericBox()
        {
            Text = "0";
        }

        private static void CurValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumericBox)d;
            if (!box.typing)
            {
                box.Text = ((double)e.NewValue).ToString(CultureInfo.InvariantCulture);
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                if (!char.IsDigit(c) && c != '-' && c != '.')
                {
                    e.Handled = true;
                }
            }
            base.OnPreviewTextInput(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) && value != CurValue)
            {
                typing = true;
                CurValue = value;
                typing = false;
                NumericBoxChangedEvent?.Invoke(this);
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // What cannot be read as a number shows the value again.
            Text = CurValue.ToString(CultureInfo.InvariantCulture);
            base.OnLostFocus(e);
        }
    }
}
