/*
 * Lets the user pick an RGB color either on square_picker or by typing 0–255 values into three
 * text boxes. It keeps the picker, the boxes and the NowColor swatch in step, and publishes the
 * result through the two-way ColorConfig property and ColorChangedEvent. The private Color field
 * holds the last color shown, and every path compares against it to skip repeated work. Outside
 * writes to ColorConfig flow inward to the picker and boxes. Picker changes flow outward, and once
 * the control has loaded they are debounced by a one-shot timer; typed values are applied when a
 * box loses focus.
 */
namespace torveNex.App.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System;
    using System.Threading;

    public partial class CiclePalette5 : UserControl
    {
        /// <summary>
        /// Binds two-way by default, so a bound source receives the color this control writes back;
        /// the callback runs only when the stored value actually changes.
        /// </summary>
        public static readonly DependencyProperty ColorConfigProperty = DependencyProperty.Register("ColorConfig", typeof(System.Windows.Media.Color), typeof(CiclePalette5), new FrameworkPropertyMetadata(default(System.Windows.Media.Color), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedColorPropertyChangedCallback));
        private Color Color;
        private int Index;
        public static readonly DependencyProperty NumProperty = DependencyProperty.Register(nameof(Num), typeof(int), typeof(CiclePalette5), new PropertyMetadata(0));
        private bool Init;
        public static readonly DependencyProperty SkipProperty = DependencyProperty.Register("Skip", typeof(int), typeof(CiclePalette5), new PropertyMetadata(3));
        /// <summary>
        /// Created in CiclePalette_Loaded with no due time, so it stays idle until
        /// square_picker_ColorChanged arms it; while it is null, picker changes are published at
        /// once.
        /// </summary>
        private Timer Timer;

        public CiclePalette5() { this.InitializeComponent(); }

        public System.Windows.Media.Color ColorConfig { get => (System.Windows.Media.Color)this.GetValue(ColorConfigProperty); set => this.SetValue(ColorConfigProperty, value); }

        private static void SelectedColorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CiclePalette5 _this = (CiclePalette5)d;
            _this.Color = _this.ColorConfig;
            // The handler is detached while the picker's channels are written and reattached at
            // the end, so any ColorChanged the picker raises for these writes is not handled here.
            _this.square_picker.ColorChanged -= _this.square_picker_ColorChanged;
            byte r = _this.Color.R;
            byte g = _this.Color.G;
            byte b = _this.Color.B;
            _this.square_picker.Color.RGB_R = r;
            _this.square_picker.Color.RGB_G = g;
            _this.square_picker.Color.RGB_B = b;
            // Alpha is forced to opaque only in the stored copy, after the channels were read, so
            // the swatch never shows transparency even when the bound color has alpha below 255.
            _this.Color.A = 255;
            _this.tbk_r.Text = r.ToString();
            _this.tbk_g.Text = g.ToString();
            _this.tbk_b.Text = b.ToString();
            _this.NowColor.Background = new SolidColorBrush(_this.Color);
            _this.square_picker.ColorChanged += _this.square_picker_ColorChanged;
        }

        public int Num { get => (int)this.GetValue(NumProperty); set => this.SetValue(NumProperty, value); }

        public event ColorChangedDelegate ColorChangedEvent;

        private void Color_LostFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Nothing is applied unless something subscribes to ColorChangedEvent.
            if (ColorChangedEvent != null)
            {
                Dispatcher.Invoke(() =>
                {
                    // An emptied box falls back to 255, the same value TextBox_TextChanged uses
                    // for unreadable text.
                    if (string.IsNullOrEmpty(tbk_r.Text))
                    {
                        tbk_r.Text = "255";
                    }

                    if (string.IsNullOrEmpty(tbk_g.Text))
                    {
                        tbk_g.Text = "255";
                    }

                    if (string.IsNullOrEmpty(tbk_b.Text))
                    {
                        tbk_b.Text = "255";
                    }

                    // Convert.ToByte would throw for text above 255 or non-digits; it relies on
                    // TextBox_TextChanged having clamped each box to 0–255 and tb_PreviewTextInput
                    // having blocked other characters.
                    byte r = Convert.ToByte(tbk_r.Text);
                    byte g = Convert.ToByte(tbk_g.Text);
                    byte b = Convert.ToByte(tbk_b.Text);
                    square_picker.Color.RGB_R = r;
                    square_picker.Color.RGB_G = g;
                    square_picker.Color.RGB_B = b;
                    if (Color.R == r && Color.G == g && Color.B == b) { return; }
                    Color = System.Windows.Media.Color.FromRgb(r, g, b);
                    NowColor.Background = new SolidColorBrush(Color);
                    // Writing ColorConfig runs SelectedColorPropertyChangedCallback, which
                    // re-syncs the picker and boxes from the new value; this path raises no
                    // ColorChangedEvent itself.
                    ColorConfig = Color;
                });
            }
        }

        private void tb_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        public int Skip { get => (int)this.GetValue(SkipProperty); set => this.SetValue(SkipProperty, value); }

        /// <summary>
        /// Compares the picker's channels with Color and updates the boxes and swatch. Publishing
        /// is deferred on a loaded control: every change restarts a 100 ms one-shot countdown, so a
        /// drag publishes only once it pauses.
        /// </summary>
        private void square_picker_ColorChanged(object sender, RoutedEventArgs e)
        {
            Index++;
            Dispatcher.Invoke(() =>
            {
                byte r = Convert.ToByte(square_picker.Color.RGB_R);
                byte g = Convert.ToByte(square_picker.Color.RGB_G);
                byte b = Convert.ToByte(square_picker.Color.RGB_B);
                if (Color.R == r && Color.G == g && Color.B == b) { return; }
                Color = System.Windows.Media.Color.FromRgb(r, g, b);
                tbk_r.Text = r.ToString();
                tbk_g.Text = g.ToString();
                tbk_b.Text = b.ToString();
                NowColor.Background = new SolidColorBrush(Color);
                if (Timer != null)
                {
                    // Due in 100 ms with period -1 (Timeout.Infinite): it fires once, and each new
                    // change pushes it back.
                    Timer.Change(100, -1);
                }
                else
                {
                    // Before loading there is no timer, so the color is written and announced
                    // immediately.
                    ColorConfig = Color;
                    ColorChangedEvent?.Invoke(this, new ColorEventArgs { Color = Color });
                }
            });
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            try
            {
                // Clamps each box to 0–255; for example, "300" becomes "255" and "-4" becomes "0".
                // Assigning Text raises TextChanged again, which then finds the value in range and
                // stops.
                var s = Convert.ToInt32(tb.Text);
                if (s > 255)
                {
                    tb.Text = "255";
                }
                else if (s < 0)
                {
                    tb.Text = "0";
                }
            }
            catch (Exception)
            {
                // Text that is not an integer, including the empty string or a number beyond
                // Int32, is replaced by 255.
                tb.Text = "255";
            }
        }

        private void CiclePalette_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, for example after re-entering the visual tree; Init
            // keeps it to a single timer.
            if (!Init)
            {
                Init = true;
                Timer = new Timer(PageChangedTimerCallback);
            }
        }

        public void PageChangedTimerCallback(object state)
        {
            // The timer calls back on a thread-pool thread, so the property write and the event go
            // through the dispatcher. They use whatever Color holds when the countdown expires.
            Dispatcher.Invoke(() =>
            {
                ColorConfig = Color;
                ColorChangedEvent?.Invoke(this, new ColorEventArgs { Color = Color });
            });
        }

        private void Color_Click(object sender, RoutedEventArgs e)
        {
            PART_Popup.IsOpen = true;
        }
    }
}
