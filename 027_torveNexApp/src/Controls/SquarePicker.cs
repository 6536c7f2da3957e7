using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace torveNex.App.Controls
{
    /// <summary>
    /// Square colour picker: a saturation (left to right) by value (top to bottom) square of the
    /// current hue, with a hue strip beside it. Dragging in either sets Color and raises
    /// ColorChanged; setting Color's channels from code moves the markers and raises it too, as
    /// its CiclePalette hosts expect (they unhook the handler while they write).
    /// </summary>
    public class SquarePicker : UserControl
    {
        public static readonly RoutedEvent ColorChangedEvent = EventManager.RegisterRoutedEvent(nameof(ColorChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SquarePicker));

        public event RoutedEventHandler ColorChanged
        {
            add { AddHandler(ColorChangedEvent, value); }
            remove { RemoveHandler(ColorChangedEvent, value); }
        }

        public PickerColor Color { get; } = new PickerColor();

        private const double Side = 200, StripWidth = 20;
        private readonly Grid square = new Grid { Width = Side, Height = Side };
        private readonly Grid strip = new Grid { Width = StripWidth, Height = Side, Margin = new Thickness(8, 0, 0, 0) };
        private readonly Canvas markers = new Canvas { IsHitTestVisible = false };
        private readonly Ellipse svMarker = new Ellipse { Width = 10, Height = 10, Stroke = Brushes.White, StrokeThickness = 2 };
        private readonly Rectangle hueMarker = new Rectangle { Width = StripWidth, Height = 3, Fill = Brushes.White };

        public SquarePicker()
        {
            // The square: the pure hue, whitened to the left, darkened to the bottom.
            square.Children.Add(new Rectangle { Fill = Brushes.Red });
            square.Children.Add(new Rectangle { Fill = new LinearGradientBrush(Colors.White, Color4(0, Colors.White), 0) });
            square.Children.Add(new Rectangle { Fill = new LinearGradientBrush(Color4(0, Colors.Black), Colors.Black, 90) });
            markers.Children.Add(svMarker);
            square.Children.Add(markers);
            var hues = new GradientStopCollection();
            for (int i = 0; i <= 6; i++)
            {
                hues.Add(new GradientStop(ToColor(new PickerColor(), i * 60), i / 6.0));
            }
            strip.Children.Add(new Rectangle { Fill = new LinearGradientBrush(hues, 90) });
            var stripMarkers = new Canvas { IsHitTestVisible = false };
            stripMarkers.Children.Add(hueMarker);
            strip.Children.Add(stripMarkers);

            square.MouseLeftButtonDown += (s, e) => { square.CaptureMouse(); PickSquare(e); };
            square.MouseMove += (s, e) => { if (square.IsMouseCaptured) PickSquare(e); };
            square.MouseLeftButtonUp += (s, e) => square.ReleaseMouseCapture();
            strip.MouseLeftButtonDown += (s, e) => { strip.CaptureMouse(); PickHue(e); };
            strip.MouseMove += (s, e) => { if (strip.IsMouseCaptured) PickHue(e); };
            strip.MouseLeftButtonUp += (s, e) => strip.ReleaseMouseCapture();

            var panel = new StackPanel { Orientation = Orientation.Horizontal, Background = Brushes.Black };
            panel.Children.Add(square);
            panel.Children.Add(strip);
            Content = panel;

            Color.Changed += (s, e) => { Redraw(); RaiseEvent(new RoutedEventArgs(ColorChangedEvent, this)); };
            Redraw();
        }

        private void PickSquare(MouseEventArgs e)
        {
            var p = e.GetPosition(square);
            Color.SetHsv(Color.Hue, p.X / Side, 1 - p.Y / Side);
        }

        private void PickHue(MouseEventArgs e)
        {
            Color.SetHsv(e.GetPosition(strip).Y / Side * 360, Color.Saturation, Color.Value);
        }

        private void Redraw()
        {
            ((Rectangle)square.Children[0]).Fill = new SolidColorBrush(ToColor(new PickerColor(), Color.Hue));
            Canvas.SetLeft(svMarker, Color.Saturation * Side - svMarker.Width / 2);
            Canvas.SetTop(svMarker, (1 - Color.Value) * Side - svMarker.Height / 2);
            Canvas.SetTop(hueMarker, Color.Hue / 360 * Side - hueMarker.Height / 2);
        }

        private static System.Windows.Media.Color ToColor(PickerColor c, double hue)
        {
            c.SetHsv(hue, 1, 1);
            return System.Windows.Media.Color.FromRgb((byte)c.RGB_R, (byte)c.RGB_G, (byte)c.RGB_B);
        }

        private static System.Windows.Media.Color Color4(byte a, System.Windows.Media.Color c) => System.Windows.Media.Color.FromArgb(a, c.R, c.G, c.B);
    }
}
