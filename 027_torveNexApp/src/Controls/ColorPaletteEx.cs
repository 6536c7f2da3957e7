/*
 * Keeps one Color in sync with three editors from the control template: a hue wheel, saturation
 * and value sliders, and R, G and B number boxes. Edits on the wheel or sliders convert HSV to RGB
 * with ColorMine, fill the boxes and set Color. Key-ups in the boxes convert RGB to HSV and move
 * the wheel and sliders. An outside Color assignment updates all of them. Two flags stop these
 * paths from feeding back into each other, every Color change raises ColorChangedEvent, and the
 * ends of the slider gradients are repainted with the current pure hue.
 */
using ColorMine.ColorSpaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    [TemplatePart(Name = PART_Slider_S, Type = typeof(Slider))]
    [TemplatePart(Name = PART_Slider_V, Type = typeof(Slider))]
    [TemplatePart(Name = PART_NumericBox_R, Type = typeof(NumericBox))]
    [TemplatePart(Name = PART_NumericBox_G, Type = typeof(NumericBox))]
    [TemplatePart(Name = PART_NumericBox_B, Type = typeof(NumericBox))]
    [TemplatePart(Name = PART_CiclePalette, Type = typeof(CiclePalette))]
    public class ColorPaletteEx : Control
    {
        /// <summary>
        /// These names must match the named parts in the template; a missing or mistyped part stays
        /// null and its event wiring is skipped.
        /// </summary>
        private const string PART_Slider_S = "PART_Slider_S";
        private const string PART_Slider_V = "PART_Slider_V";
        private const string PART_NumericBox_R = "PART_NumericBox_R";
        private const string PART_NumericBox_G = "PART_NumericBox_G";
        private const string PART_NumericBox_B = "PART_NumericBox_B";
        private const string PART_CiclePalette = "PART_CiclePalette";

        private Slider slider_S;
        private Slider slider_V;
        private NumericBox nbx_R;
        private NumericBox nbx_G;
        private NumericBox nbx_B;
        private CiclePalette ciclePalette;

        /// <summary>
        /// Kept as fields so that colour updates repaint the end of each slider gradient in place
        /// instead of building new brushes.
        /// </summary>
        GradientStop gradientStopS;
        GradientStop gradientStopV;

        protected virtual void GetTemplateChildren()
        {
            this.slider_S = this.GetTemplateChild(PART_Slider_S) as Slider;
            this.slider_V = this.GetTemplateChild(PART_Slider_V) as Slider;
            this.nbx_R = this.GetTemplateChild(PART_NumericBox_R) as NumericBox;
            this.nbx_G = this.GetTemplateChild(PART_NumericBox_G) as NumericBox;
            this.nbx_B = this.GetTemplateChild(PART_NumericBox_B) as NumericBox;
            this.ciclePalette = this.GetTemplateChild(PART_CiclePalette) as CiclePalette;
            // The saturation slider runs from white to the pure hue and the value slider from
            // black to the pure hue; both end stops start red to match the default Color.
            LinearGradientBrush lb_S = new LinearGradientBrush();
            lb_S.GradientStops.Add(new GradientStop(Colors.White, 0));
            this.gradientStopS = new GradientStop(Colors.Red, 1);
            lb_S.GradientStops.Add(gradientStopS);
            if (this.slider_S != null)
            {
                this.slider_S.Background = lb_S;
            }
            LinearGradientBrush lb_V = new LinearGradientBrush();
            lb_V.GradientStops.Add(new GradientStop(Colors.Black, 0));
            this.gradientStopV = new GradientStop(Colors.Red, 1);
            lb_V.GradientStops.Add(gradientStopV);
            if (this.slider_V != null)
            {
                this.slider_V.Background = lb_V;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Handlers are detached from the old parts before the fields are replaced, so
            // re-templating never leaves handlers on discarded parts or subscribes twice.
            this.RemoveEventHandlers();
            this.GetTemplateChildren();
            this.AddEventHandlers();
        }

        protected virtual void AddEventHandlers()
        {
            if (this.slider_S != null)
            {
                this.slider_S.ValueChanged += this.Slider_ValueChanged;
            }
            if (this.slider_V != null)
            {
                this.slider_V.ValueChanged += this.Slider_ValueChanged;
            }

            if (this.nbx_R != null)
            {
                this.nbx_R.PreviewKeyUp += this.NumericBox_PreviewKeyUp;
            }
            if (this.nbx_G != null)
            {
                this.nbx_G.PreviewKeyUp += this.NumericBox_PreviewKeyUp;
            }
            if (this.nbx_B != null)
            {
                this.nbx_B.PreviewKeyUp += this.NumericBox_PreviewKeyUp;
            }

            if (this.ciclePalette != null)
            {
                this.ciclePalette.HueChanged += this.HueChanged;
            }
        }

        protected virtual void RemoveEventHandlers()
        {
            if (this.slider_S != null)
            {
                this.slider_S.ValueChanged -= this.Slider_ValueChanged;
            }
            if (this.slider_V != null)
            {
                this.slider_V.ValueChanged -= this.Slider_ValueChanged;
            }

            if (this.nbx_R != null)
            {
                this.nbx_R.PreviewKeyUp -= this.NumericBox_PreviewKeyUp;
            }
            if (this.nbx_G != null)
            {
                this.nbx_G.PreviewKeyUp -= this.NumericBox_PreviewKeyUp;
            }
            if (this.nbx_B != null)
            {
                this.nbx_B.PreviewKeyUp -= this.NumericBox_PreviewKeyUp;
            }

            if (this.ciclePalette != null)
            {
                this.ciclePalette.HueChanged -= this.HueChanged;
            }
        }

        /// <summary>
        /// ColorChangedEvent
        /// </summary>
        public event ColorChangedDelegate ColorChangedEvent;

        static ColorPaletteEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPaletteEx), new FrameworkPropertyMetadata(typeof(ColorPaletteEx)));
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ColorPaletteEx), new PropertyMetadata(Orientation.Horizontal, OrientationPropertyChangedCallback));
            // The default Color is red, which matches the initial gradient stops.
            ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorPaletteEx), new PropertyMetadata(Colors.Red, ColorPropertyChangedCallback));
        }

        /// <summary>
        /// Color属性
        /// </summary>
        public static readonly DependencyProperty ColorProperty;

        /// <summary>
        /// Orientation属性
        /// </summary>
        public static readonly DependencyProperty OrientationProperty;

        /// <summary>
        /// Color
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Orientation
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Runs on every Color change. When the change comes from outside, it sets the boxes, wheel
        /// and sliders from the new colour. When one of this control's own handlers made the
        /// change, IsSelfChanged skips that step so the editor in use is not rewritten.
        /// ColorChangedEvent is raised in both cases.
        /// </summary>
        private static void ColorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorPalette = d as ColorPaletteEx;
            if (colorPalette != null)
            {
                if (!colorPalette.IsSelfChanged && colorPalette.gradientStopS != null)
                {
                    Color color = (Color)e.NewValue;
                    colorPalette.nbx_R.CurValue = color.R;
                    colorPalette.nbx_G.CurValue = color.G;
                    colorPalette.nbx_B.CurValue = color.B;

                    // ColorMine gives H in degrees from 0 to 360 and S and V from 0 to 1, and
                    // these go straight into the sliders. For example, (128, 0, 0) gives H 0, S 1
                    // and V about 0.5.
                    Hsv hsv = new Rgb() { R = color.R, G = color.G, B = color.B }.To<Hsv>();
                    colorPalette.IsInputRgb = true;
                    colorPalette.ciclePalette.Hue = hsv.H;
                    colorPalette.slider_S.Value = hsv.S;
                    colorPalette.slider_V.Value = hsv.V;
                    colorPalette.IsInputRgb = false;

                    // The gradient ends always show the hue at full saturation and value, so (128,
                    // 0, 0) still paints them (255, 0, 0).
                    var rgb = new Hsv() { H = hsv.H, S = 1, V = 1 }.ToRgb();
                    colorPalette.gradientStopS.Color = colorPalette.gradientStopV.Color = new Color() { A = 0xff, R = (byte)rgb.R, G = (byte)rgb.G, B = (byte)rgb.B };
                }
                if (colorPalette.ColorChangedEvent != null)
                {
                    colorPalette.ColorChangedEvent(d, new ColorEventArgs { Color = colorPalette.Color });
                }
            }
        }

        private static void OrientationPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Set around this control's own writes to Color so that the change callback only raises
        /// the event.
        /// </summary>
        private bool IsSelfChanged { get; set; }

        /// <summary>
        /// Set while typed RGB values are applied, so that slider and hue events caused by that
        /// update do not convert HSV back to RGB and overwrite the typed numbers with rounded
        /// values.
        /// </summary>
        private bool IsInputRgb { get; set; }

        /// <summary>
        /// Shared by both sliders, this rebuilds the colour from the wheel hue and the two slider
        /// values. ColorMine returns channels as doubles from 0 to 255, and the byte casts
        /// truncate, so 127.9 becomes 127.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.IsInputRgb)
            {
                var rgb = new Hsv() { H = this.ciclePalette.Hue, S = this.slider_S.Value, V = this.slider_V.Value }.ToRgb();
                nbx_R.CurValue = (byte)rgb.R;
                nbx_G.CurValue = (byte)rgb.G;
                nbx_B.CurValue = (byte)rgb.B;
                IsSelfChanged = true;
                // Color is read back from the boxes just written, so it matches the numbers they
                // display.
                this.Color = new System.Windows.Media.Color() { A = 0xff, R = (byte)nbx_R.CurValue, G = (byte)nbx_G.CurValue, B = (byte)nbx_B.CurValue };
                IsSelfChanged = false;

            }
        }

        /// <summary>
        /// Fires on any key release in any box, including arrows or Tab, and applies the three box
        /// values as the colour.
        /// </summary>
        private void NumericBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            this.IsInputRgb = true;
            Hsv hsv = new Rgb() { R = (byte)nbx_R.CurValue, G = (byte)nbx_G.CurValue, B = (byte)nbx_B.CurValue }.To<Hsv>();
            // Color is set first with IsSelfChanged, so the boxes are not rewritten. Then the
            // wheel and sliders are moved while IsInputRgb blocks their change handlers.
            IsSelfChanged = true;
            this.Color = new System.Windows.Media.Color() { A = 0xff, R = (byte)nbx_R.CurValue, G = (byte)nbx_G.CurValue, B = (byte)nbx_B.CurValue };
            IsSelfChanged = false;
            this.ciclePalette.Hue = hsv.H;
            this.slider_S.Value = hsv.S;
            this.slider_V.Value = hsv.V;

            var rgb = new Hsv() { H = hsv.H, S = 1, V = 1 }.ToRgb();
            this.gradientStopS.Color = this.gradientStopV.Color = new Color() { A = 0xff, R = (byte)rgb.R, G = (byte)rgb.G, B = (byte)rgb.B };
            this.IsInputRgb = false;
        }

        /// <summary>
        /// Keeps the current saturation and value and updates the boxes, Color and gradient ends
        /// for the new hue. It is ignored while typed RGB values are being applied.
        /// </summary>
        private void HueChanged(double value)
        {
            if (!this.IsInputRgb)
            {
                var rgb = new Hsv() { H = value, S = this.slider_S.Value, V = this.slider_V.Value }.ToRgb();
                nbx_R.CurValue = (byte)rgb.R;
                nbx_G.CurValue = (byte)rgb.G;
                nbx_B.CurValue = (byte)rgb.B;
                IsSelfChanged = true;
                this.Color = new System.Windows.Media.Color() { A = 0xff, R = (byte)nbx_R.CurValue, G = (byte)nbx_G.CurValue, B = (byte)nbx_B.CurValue };
                IsSelfChanged = false;
                var rgbSlider = new Hsv() { H = value, S = 1, V = 1 }.ToRgb();
                this.gradientStopS.Color = this.gradientStopV.Color = new Color() { A = 0xff, R = (byte)rgbSlider.R, G = (byte)rgbSlider.G, B = (byte)rgbSlider.B };
            }
        }
    }
}
