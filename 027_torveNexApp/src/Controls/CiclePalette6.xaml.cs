/*
 * Edits a color that is bound two-way by default. Changes from the square picker or from the R, G
 * and B boxes are written back to ColorConfig and also raised through ColorChangedEvent. Each
 * ColorConfig change runs the callback, which resyncs the picker, boxes and swatch with the picker
 * handler detached. Picker drags are debounced by a one-shot Timer created on the first Loaded
 * event. Color_Click opens PART_Popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Text.RegularExpressions;

namespace torveNex.App.Controls
{
    /// <summary>
    /// CiclePalette6.xaml 的交互逻辑
    /// </summary>
    public partial class CiclePalette6 : UserControl
    {
        /// <summary>
        /// The default new Color() has every channel, alpha included, at 0. BindsTwoWayByDefault
        /// makes a plain binding carry ColorConfig writes back to its source.
        /// </summary>
        public static readonly DependencyProperty ColorConfigProperty = DependencyProperty.Register(
      "ColorConfig", typeof(Color), typeof(CiclePalette6),
      new FrameworkPropertyMetadata(new Color(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault , SelectedColorPropertyChangedCallback));

        private Color Color;

        private int Index = new int();

        private Timer Timer;

        private bool Init = false;

        public CiclePalette6()
        {
            InitializeComponent();

        }

        public Color ColorConfig
        {
            get { return (Color)GetValue(ColorConfigProperty); }
            set { SetValue(ColorConfigProperty, value); }
        }

        private static void SelectedColorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CiclePalette6 cp = d as CiclePalette6;
            cp.Color = cp.ColorConfig;
            // Writes go into the picker and boxes whenever the value changes, with no IsLoaded
            // test. The handler is detached so that those writes do not re-enter
            // square_picker_ColorChanged.
            cp.square_picker.ColorChanged -= cp.square_picker_ColorChanged;
            byte r = cp.Color.R;
            byte g = cp.Color.G;
            byte b = cp.Color.B;
            cp.square_picker.Color.RGB_R = r;
            cp.square_picker.Color.RGB_G = g;
            cp.square_picker.Color.RGB_B = b;
            // Alpha is forced to 255 after the picker gets R, G and B, so the swatch is opaque
            // even for a transparent bound value such as the all-channels-0 default.
            cp.Color.A = 255;
            cp.tbk_r.Text = r.ToString();
            cp.tbk_g.Text = g.ToString();
            cp.tbk_b.Text = b.ToString();
            cp.NowColor.Background = new SolidColorBrush(cp.Color);
            cp.square_picker.ColorChanged += cp.square_picker_ColorChanged;
        }

        public int Num
        {
            get { return (int)GetValue(NumProperty); }
            set { SetValue(NumProperty, value); }
        }
        public event ColorChangedDelegate ColorChangedEvent;

        private void Color_LostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The whole box path, including the ColorConfig write-back, runs only while
            // ColorChangedEvent has a subscriber.
            if (ColorChangedEvent != null)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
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
                    byte r = Convert.ToByte(tbk_r.Text);
                    byte g = Convert.ToByte(tbk_g.Text);
                    byte b = Convert.ToByte(tbk_b.Text);
                    square_picker.Color.RGB_R = r;
                    square_picker.Color.RGB_G = g;
                    square_picker.Color.RGB_B = b;
                    if (Color.R != r || Color.G != g || Color.B != b)
                    {
                        Color = Color.FromRgb(r, g, b);
                        NowColor.Background = new SolidColorBrush(Color);
                        // If the value differs, assigning ColorConfig re-enters
                        // SelectedColorPropertyChangedCallback, which rewrites the boxes and
                        // picker with the same channels and updates a two-way binding source.
                        ColorConfig = Color;
                    }
                }));
            }
        }


        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]+"); //只能输入数字
            e.Handled = re.IsMatch(e.Text);
        }

        public int Skip
        {
            get { return (int)GetValue(SkipProperty); }
            set { SetValue(SkipProperty, value); }
        }

        public static readonly DependencyProperty NumProperty = DependencyProperty.Register("Num", typeof(int), typeof(CiclePalette6), new PropertyMetadata(0));
        public static readonly DependencyProperty SkipProperty = DependencyProperty.Register("Skip", typeof(int), typeof(CiclePalette6), new PropertyMetadata(3));

        private void square_picker_ColorChanged(object sender, RoutedEventArgs e)
        {
            Index++;
            // This runs even with no subscriber, because ColorConfig is itself an output of picker
            // edits.
            this.Dispatcher.Invoke(new Action(delegate ()
            {
                byte r = Convert.ToByte(square_picker.Color.RGB_R);
                byte g = Convert.ToByte(square_picker.Color.RGB_G);
                byte b = Convert.ToByte(square_picker.Color.RGB_B);
                if (Color.R != r || Color.G != g || Color.B != b)
                {
                    Color = Color.FromRgb(r, g, b);
                    tbk_r.Text = r.ToString();
                    tbk_g.Text = g.ToString();
                    tbk_b.Text = b.ToString();
                    NowColor.Background = new SolidColorBrush(Color);
                    if (Timer != null)
                    {
                        // Each change within 100 ms restarts the countdown, and
                        // PageChangedTimerCallback then writes ColorConfig and raises the event
                        // once. For example, changes at 0 and 70 ms give one update at about 170
                        // ms.
                        Timer.Change(100, Timeout.Infinite);
                    }
                    else
                    {
                        // Before CiclePalette_Loaded has created the timer, ColorConfig and the
                        // event are updated immediately.
                        ColorConfig = Color;
                        if (ColorChangedEvent != null)
                        {
                            ColorChangedEvent.Invoke(this, new ColorEventArgs() { Color = Color });
                        }
                    }
                }
            }));
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            try
            {
                // Unparseable text lands in the catch and becomes 255; this includes an empty box
                // and numbers too large for Int32. Values above 255 become 255 and negatives
                // become 0.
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
                tb.Text = "255";
            }
        }

        private void CiclePalette_Loaded(object sender, RoutedEventArgs e)
        {
            if (!Init)
            {
                Init = true;
                // Created idle, with no due time. The Init guard keeps a repeated Loaded event
                // from creating a second timer.
                Timer = new Timer(PageChangedTimerCallback);//初始化定时器
            }
        }

        public void PageChangedTimerCallback(object state)
        {
            // The timer fires on a thread-pool thread, and ColorConfig belongs to the UI thread,
            // so the work is marshalled there. Color is read when the timer fires, so the latest
            // drag value is sent.
            this.Dispatcher.Invoke(new Action(delegate ()
            {
                ColorConfig = Color;
                if (ColorChangedEvent != null)
                {
                    ColorChangedEvent.Invoke(this, new ColorEventArgs() { Color = Color });
                }
            }));
        }

        private void Color_Click(object sender, RoutedEventArgs e)
        {
            PART_Popup.IsOpen = true;
        }
    }
}
