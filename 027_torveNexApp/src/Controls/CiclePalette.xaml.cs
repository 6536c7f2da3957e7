/*
 * Lets the user pick a hue by dragging around a circle. Presses and drags on the canvas turn the
 * pointer's angle about the centre into Hue. The Hue dependency property's change callback then
 * turns the marker rectangle1 to that angle, fills the centre square with the fully saturated
 * colour and raises HueChanged. Setting Hue from code takes the same path, so bindings and drags
 * behave alike.
 */
using ColorMine.ColorSpaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    /// <summary>
    /// HueChanged委托
    /// </summary>
    /// <param name="value"></param>
    public delegate void HueChangedDelegate(double value);

    /// <summary>
    /// Interaction logic for CiclePalette.xaml
    /// </summary>
    public partial class CiclePalette : UserControl
    {
        /// <summary>
        /// 色调值
        /// </summary>
        public static readonly DependencyProperty HueProperty =
            DependencyProperty.Register(
            "Hue", typeof(double), typeof(CiclePalette),
            new PropertyMetadata(0.0, PropertyChangedCallback));

        /// <summary>
        /// 色调
        /// </summary>
        public double Hue
        {
            get { return (double)GetValue(HueProperty); }
            set { SetValue(HueProperty, value); }
        }

        /// <summary>
        /// 当值变化时出发事件
        /// </summary>
        public event HueChangedDelegate HueChanged;

        /// <summary>
        /// 色调变化
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void PropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            CiclePalette p = d as CiclePalette;
            if (p != null)
            {
                // The callback runs only when the value actually changes, so setting the same hue
                // again raises no HueChanged. The angle is negated because a positive
                // RotateTransform angle turns clockwise on screen, while the hue angles here run
                // counterclockwise.
                double hue = (double)e.NewValue;
                p.RotateTransform.Angle = -hue;

                // Hue 120 with full saturation and value gives 0,255,0, and the byte casts drop
                // any fraction.
                ColorMine.ColorSpaces.Hsv hsv = new Hsv() { H = hue, S = 1, V = 1 };
                ColorMine.ColorSpaces.IRgb rgb = hsv.ToRgb();
                System.Windows.Media.Color color = new System.Windows.Media.Color()
                {
                    R = (byte)rgb.R,
                    G = (byte)rgb.G,
                    B = (byte)rgb.B,
                    A = 255
                };

                p.CenterRectBrush.Color = color;

                if (p.HueChanged != null)
                {
                    p.HueChanged.Invoke(hue);
                }
            }
        }

        private System.Windows.Media.RotateTransform RotateTransform
        {
            get;
            set;
        }

        private bool IsMousePressed { get; set; }

        /// <summary>
        /// Starts red to match the default Hue of 0, which never reaches the callback because it is
        /// not a change.
        /// </summary>
        private System.Windows.Media.SolidColorBrush CenterRectBrush { get; set; } = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));

        public CiclePalette()
        {
            InitializeComponent();

            // The centre is given in rectangle1's own coordinates. With a 200 by 200 canvas and a
            // 20 by 10 marker placed at left 180, top 95, CenterX is -80 and CenterY is 5, which
            // is the canvas centre, so the marker orbits the rim. The declared sizes are used
            // because ActualWidth is still 0 before layout.
            RotateTransform = new System.Windows.Media.RotateTransform()
            {
                Angle = 0f,
                CenterX = (-canvas.Width / 2f) + (rectangle1.Width),
                CenterY = rectangle1.Height / 2f,
            };

            Canvas.SetLeft(rectangle1, canvas.Width - rectangle1.Width);
            Canvas.SetTop(rectangle1, (canvas.Height - rectangle1.Height) / 2f);
            rectangle1.RenderTransform = RotateTransform;
            rectangle2.Fill = CenterRectBrush;
        }

        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            double offset_x = 0.0;
            if (IsMousePressed)
            {
                var p = e.GetPosition(canvas);
                offset_x = (p.X - canvas.ActualWidth / 2);
                // Y is negated because screen Y grows downward, which gives 0 at the right and 90
                // straight up. A point straight below the centre gives Atan2 -90, which becomes
                // 270.
                var angle = Math.Atan2(-(p.Y - canvas.ActualHeight / 2), offset_x) * 180.0 / Math.PI;
                if (angle < 0)
                {
                    angle = angle % 360 + 360;
                }
                else
                {
                    angle = angle % 360;
                }

                Hue = angle;
            }

            e.Handled = true;
        }

        private void btn_Rotaton_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void btn_Rotaton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            IsMousePressed = true;
        }

        private void btn_Rotaton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();
            IsMousePressed = false;
        }

        private void canvas_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();
            IsMousePressed = false;
        }

        /// <summary>
        /// Capturing the mouse keeps MouseMove events coming while the user drags outside the
        /// canvas, until button-up releases the capture. Presses on rectangle1 bubble here too,
        /// because its own handler leaves them unhandled.
        /// </summary>
        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).CaptureMouse();
            IsMousePressed = true;

            double offset_x = 0.0;            
            var p = e.GetPosition(canvas);
            offset_x = (p.X - canvas.ActualWidth / 2);
            var angle = Math.Atan2(-(p.Y - canvas.ActualHeight / 2), offset_x) * 180.0 / Math.PI;
            if (angle < 0)
            {
                angle = angle % 360 + 360;
            }
            else
            {
                angle = angle % 360;
            }

            Hue = angle;
            e.Handled = true;
        }
    }
}
