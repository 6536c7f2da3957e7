/*
 * Works as a circular colour picker: pressing or dragging on the outer canvas sets the hue, and on
 * the inner canvas sets the saturation, while value stays 1. Hue changes run
 * PropertyChangedCallback, which turns the hue marker, recolours the inner gradient, rebuilds
 * Color from Hue, S and V, shows its RGB bytes and raises the events. Inner-canvas picks go
 * through _SVChanged, which updates S and repeats those Color steps. Mouse capture and the pressed
 * flags keep a drag going until release.
 */
using ColorMine.ColorSpaces;
using torveNex.App.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace torveNex.App.Controls
{
    /// <summary>
    /// CiclePalette1.xaml 的交互逻辑
    /// </summary>
    public partial class CiclePalette1 : UserControl
    {
        /// <summary>
        /// The default 0 raises no callback, so the first look comes from the markup and the Red
        /// defaults, which match hue 0 at S = V = 1.
        /// </summary>
        private static readonly DependencyProperty HueProperty = DependencyProperty.Register(nameof(Hue), typeof(double), typeof(CiclePalette1), new PropertyMetadata(0.0, new PropertyChangedCallback(PropertyChangedCallback)));
        /// <summary>
        /// Has no change callback: Color is written as the result of Hue, S and V and, binding
        /// two-way by default, carried out to a bound source.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(System.Windows.Media.Color), typeof(CiclePalette1), new FrameworkPropertyMetadata(System.Windows.Media.Colors.Red, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private double Hue
        {
            get
            {
                return (double)GetValue(HueProperty);
            }

            set
            {
                SetValue(HueProperty, value);
            }
        }

        public System.Windows.Media.Color Color
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(ColorProperty);
            }

            set
            {
                SetValue(ColorProperty, value);
            }
        }

        private event HueChangedDelegate HueChanged;

        public event ColorChangedDelegate ColorChangedEvent;

        static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CiclePalette1 origin = d as CiclePalette1;
            if (origin != null)
            {
                double v = (double)(e.NewValue);
                //图片旋转变色
                origin.RotateTransform.Angle = v;

                //背景渐变  HSV 需要RGB模式来显示
                var hsv = new Hsv
                {
                    H = v,
                    S = 1,
                    V = 1
                };
                // Both get the pure hue at full S and V, so the hue marker and the hue end of the
                // inner gradient ignore the chosen saturation.
                origin.gradientStopSV.Color = origin.CenterRectBrush.Color = hsv.ToRgb().ToSystemColor();

                //当前颜色
                var hsv2 = new Hsv
                {
                    H = origin.Hue,
                    S = origin.S,
                    V = origin.V
                };
                // Hue already returns the new value here, and the S from the last inner pick is
                // reused, so turning the hue keeps the saturation.
                origin.Color = hsv2.ToRgb().ToSystemColor();

                //当前颜色背景
                origin.rectangleSV.Background = new SolidColorBrush(origin.Color);

                //显示当前颜色数值
                origin.tbk_r.Text = origin.Color.R.ToString();
                origin.tbk_g.Text = origin.Color.G.ToString();
                origin.tbk_b.Text = origin.Color.B.ToString();

                //颜色改变时
                if (origin.HueChanged != null)
                {
                    origin.HueChanged(v);
                }
                //颜色改变事件
                if (origin.ColorChangedEvent != null)
                {
                    origin.ColorChangedEvent(d, new ColorEventArgs() { Color = origin.Color });
                }
            }
        }

        private RotateTransform RotateTransform { get; set; }

        private bool IsMousePressed { get; set; }

        public CiclePalette1()
        {
            InitializeComponent();


            // Pivot, in rectangle1's own coordinates, is the canvas centre: the marker sits
            // top-centre, and canvas.Width / 2 is used for Y too, assuming a square canvas. Widths
            // are read before layout, so the markup must set them.
            RotateTransform = new RotateTransform()
            {
                Angle = 0,
                CenterX = rectangle1.Width / 2,
                CenterY = canvas.Width / 2
            };
            Canvas.SetLeft(rectangle1, canvas.Width / 2 - rectangle1.Width / 2);
            Canvas.SetTop(rectangle1, 0);
            rectangle1.RenderTransform = RotateTransform;

            rectangle1.Fill = CenterRectBrush;

            // Pivot is canvasSV's centre: with canvasSV 100 and rectangleSV 10 wide, the left edge
            // is 90 and CenterX = -50 + 10 = -40 lands at 50.
            RotateTransformSV = new RotateTransform()
            {
                Angle = 0,
                CenterX = -canvasSV.Width / 2 + rectangleSV.Width,
                CenterY = rectangleSV.Height / 2
            };
            Canvas.SetLeft(rectangleSV, canvasSV.Width - rectangleSV.Width);
            Canvas.SetTop(rectangleSV, canvasSV.Height / 2 - rectangleSV.Height / 2);
            rectangleSV.RenderTransform = RotateTransformSV;
        }

        private void btn_Rotaton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)e.Source).CaptureMouse();
            IsMousePressed = true;
        }

        private void btn_Rotaton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)e.Source).ReleaseMouseCapture();
            IsMousePressed = false;
        }

        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsMousePressed)
            {
                _HueChanged(e);
            }

            e.Handled = true;
        }


        private void _HueChanged(MouseEventArgs e)
        {
            var xPreV = 0.0;

            var p = e.GetPosition(canvas);
            xPreV = p.X - canvas.ActualWidth / 2;
            var yPreV = p.Y - canvas.ActualHeight / 2;

            // Y is negated because screen Y grows downward, and subtracting 90 puts 0 at the top.
            // E.g. a point 50 right of centre gives 0, then -90, normalised to 270.
            var angle = Math.Atan2(-yPreV, xPreV) * 180 / Math.PI - 90;

            if (angle < 0)
            {
                angle = angle % 360 + 360;
            }
            else
            {
                angle = angle % 360;
            }

            // Makes the hue grow clockwise; that example gives Hue 90, and the top gives 360, so
            // Hue lies in (0, 360].
            Hue = 360 - angle;

        }

        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)e.Source).ReleaseMouseCapture();
            IsMousePressed = false;
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)e.Source).CaptureMouse();
            IsMousePressed = true;
            // Setting the hue on the press lets a single click pick a hue without dragging.
            _HueChanged(e);
            e.Handled = true;
        }


        private RotateTransform RotateTransformSV { get; set; }

        private bool IsMousePressedSV { get; set; }

        /// <summary>
        /// S is changed only by _SVChanged; V is never reassigned.
        /// </summary>
        private double S = 1;
        private double V = 1;
        /// <summary>
        /// The same brush instance fills rectangle1, so the hue callback recolours the marker by
        /// changing its Color alone.
        /// </summary>
        private SolidColorBrush CenterRectBrush { get; set; } = new SolidColorBrush(System.Windows.Media.Colors.Red);

        private void rectangleSV_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture goes to canvasSV so its MouseMove handler keeps getting the drag.
            canvasSV.CaptureMouse();
            IsMousePressedSV = true;

            // Left unhandled so handlers further up the element tree still see the press.
            e.Handled = false;
        }

        private void rectangleSV_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            canvasSV.ReleaseMouseCapture();
            IsMousePressedSV = false;

            e.Handled = false;
        }

        private void canvasSV_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsMousePressedSV)
            {
                var p = e.GetPosition(canvasSV);
                _SVChanged(p);
            }

            e.Handled = true;
        }



        private void canvasSV_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)e.Source).CaptureMouse();
            IsMousePressedSV = true;
            var p = e.GetPosition(canvasSV);
            _SVChanged(p);

            e.Handled = true;
        }

        private void canvasSV_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)e.Source).ReleaseMouseCapture();
            IsMousePressedSV = false;
        }

        private void rectangleSV_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right-middle gives angle 0, so the marker returns to rest and S = (1 + 1) / 2 = 1.
            _SVChanged(new Point(canvasSV.Width, canvasSV.Height / 2));
        }

        /// <summary>
        /// The saturation marker orbits the rim of the inner circle, whose fill runs from white
        /// (left) to the pure hue (right): the point's angle about the centre turns the marker,
        /// and the saturation is the fill's share of hue under it.
        /// </summary>
        private void _SVChanged(Point p)
        {
            // Radians in (-π, π], counter-clockwise from the right; negated below because positive
            // WPF rotation turns clockwise.
            var angle = Math.Atan2(-(p.Y - canvasSV.Height / 2), p.X - canvasSV.Width / 2);
            RotateTransformSV.Angle = -angle * 180 / Math.PI;
            // Right (0) gives 1, top and bottom give 0.5, left (π) gives 0.
            S = (1 + Math.Cos(angle)) / 2;

            var hsv = new Hsv { H = Hue, S = S, V = V };
            // Repeats the hue callback's Color, display and event steps, but never raises
            // HueChanged.
            Color = hsv.ToRgb().ToSystemColor();
            rectangleSV.Background = new SolidColorBrush(Color);
            tbk_r.Text = Color.R.ToString();
            tbk_g.Text = Color.G.ToString();
            tbk_b.Text = Color.B.ToString();
            ColorChangedEvent?.Invoke(this, new ColorEventArgs() { Color = Color });
        }
    }
}
