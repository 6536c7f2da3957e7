/*
 * Lets the user pick an RGB color with a square picker or by typing into R, G and B boxes, and
 * shows the result in the NowColor swatch. The private Color field is the shared state.
 * ColorConfig writes replace it and refresh the picker and boxes, or leave the refresh to
 * CiclePalette3_Loaded if the picker has not loaded yet. Picker changes copy into the field and
 * boxes and then notify ColorChangedEvent subscribers after a 100 ms quiet period, measured by a
 * Timer that CiclePalette_Loaded creates once. The swatch takes ColorConfig's own alpha, while the
 * picker receives only R, G and B.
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
    /// CiclePalette4.xaml 的交互逻辑
    /// </summary>
    public partial class CiclePalette4 : UserControl
    {
        public static readonly DependencyProperty ColorConfigProperty = DependencyProperty.Register(
      "ColorConfig", typeof(Color), typeof(CiclePalette4),
      new PropertyMetadata(Colors.Red, SelectedColorPropertyChangedCallback));

        /// <summary>
        /// The field starts as default(Color), with every channel including alpha at 0. The
        /// Colors.Red metadata default never passes through the change callback.
        /// </summary>
        private Color Color;

        private int Index = new int();

        /// <summary>
        /// Stays null until the first Loaded event; the Timer(callback) constructor leaves it idle
        /// until Change is called.
        /// </summary>
        private Timer Timer;

        private bool Init = false;

        public CiclePalette4()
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
            var elem = d as CiclePalette4;
            elem.Color = elem.ColorConfig;
            // If the picker is not loaded yet, only the field is stored, and CiclePalette3_Loaded
            // applies it later. The picker handler is removed around the writes, so notices raised
            // while the channels are set are not treated as user drags.
            if (elem.square_picker.IsLoaded)
            {
                elem.square_picker.ColorChanged -= elem.square_picker_ColorChanged;
                byte r = elem.Color.R;
                byte g = elem.Color.G;
                byte b = elem.Color.B;
                elem.square_picker.Color.RGB_R = r;
                elem.square_picker.Color.RGB_G = g;
                elem.square_picker.Color.RGB_B = b;
                elem.tbk_r.Text = r.ToString();
                elem.tbk_g.Text = g.ToString();
                elem.tbk_b.Text = b.ToString();
                elem.NowColor.Background = new SolidColorBrush(elem.Color);
                elem.square_picker.ColorChanged += elem.square_picker_ColorChanged;
            }
        }

        private void CiclePalette3_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is detached for the same reason as in the property callback.
            square_picker.ColorChanged -= square_picker_ColorChanged;
            byte r = Color.R;
            byte g = Color.G;
            byte b = Color.B;
            square_picker.Color.RGB_R = r;
            square_picker.Color.RGB_G = g;
            square_picker.Color.RGB_B = b;
            tbk_r.Text = r.ToString();
            tbk_g.Text = g.ToString();
            tbk_b.Text = b.ToString();
            NowColor.Background = new SolidColorBrush(Color);
            square_picker.ColorChanged += square_picker_ColorChanged;
        }

        public event ColorChangedDelegate ColorChangedEvent;

        private void Color_LostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The box-to-picker sync happens only while ColorChangedEvent has a subscriber.
            if (ColorChangedEvent != null)
            {
                this.Dispatcher.Invoke(new Action(delegate()
                {
                    // TextBox_TextChanged resets an empty box to 255 as soon as it empties, and
                    // these checks give the same result at focus loss. Other text has already been
                    // held within 0 to 255, so Convert.ToByte accepts it.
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
                    // Color.FromRgb gives alpha 255. Equal channels leave the field and swatch
                    // unchanged.
                    if (Color.R != r || Color.G != g || Color.B != b)
                    {
                        Color = Color.FromRgb(r, g, b);
                        NowColor.Background = new SolidColorBrush(Color);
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

        public static readonly DependencyProperty SkipProperty = DependencyProperty.Register("Skip", typeof(int), typeof(CiclePalette4), new PropertyMetadata(3));

        private void square_picker_ColorChanged(object sender, RoutedEventArgs e)
        {
            Index++;
            if (ColorChangedEvent != null)
            {
                this.Dispatcher.Invoke(new Action(delegate()
                {
                    byte r = Convert.ToByte(square_picker.Color.RGB_R);
                    byte g = Convert.ToByte(square_picker.Color.RGB_G);
                    byte b = Convert.ToByte(square_picker.Color.RGB_B);
                    // The boxes, swatch and notice are updated only when R, G or B really changed.
                    if (Color.R != r || Color.G != g || Color.B != b)
                    {
                        Color = Color.FromRgb(r, g, b);
                        tbk_r.Text = r.ToString();
                        tbk_g.Text = g.ToString();
                        tbk_b.Text = b.ToString();
                        NowColor.Background = new SolidColorBrush(Color);
                        if(Timer!=null)
                        {
                            // Debounce: every change resets the one-shot 100 ms countdown. A drag
                            // with changes at 0, 30 and 60 ms raises one event at about 160 ms.
                            Timer.Change(100, Timeout.Infinite);
                        }
                        else
                        {
                            // Until CiclePalette_Loaded has created the timer, each change is
                            // raised at once.
                            ColorChangedEvent(this, new ColorEventArgs() { Color = Color });
                        }
                    }
                }));
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            try
            {
                // Non-numeric text, including an empty box, becomes "255"; values above 255 are
                // capped the same way. Negative values become "0".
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
                // Init stops a repeated Loaded event from creating a second timer.
                Timer = new Timer(PageChangedTimerCallback);//初始化定时器
            }
        }

        public void PageChangedTimerCallback(object state)
        {
            // Timer callbacks run off the UI thread, so this marshals back before raising the
            // notice. The handler is invoked only if one is attached.
            this.Dispatcher.Invoke(new Action(delegate ()
            {
                // Copying the event to a local means the null check and the call use the same
                // delegate list. Color is read at firing time, so the notice carries the newest
                // value.
                var handler = ColorChangedEvent;
                if (handler != null)
                {
                    handler(this, new ColorEventArgs() { Color = Color });
                }
            }));
        }
    }
}
