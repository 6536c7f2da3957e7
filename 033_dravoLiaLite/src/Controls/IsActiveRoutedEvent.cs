/*
 * Routed-event arguments whose Color is fixed at construction by a private setter, plus an
 * EventArgs type that carries no data.
 */
using System.Windows;
using System.Windows.Media;

namespace dravoLia.Lite.Controls
{
    public class ColorRoutedEventArgs : RoutedEventArgs
    {
        public ColorRoutedEventArgs(RoutedEvent routedEvent, Color color) : base(routedEvent)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }

    public class IsActiveChangedEventArgs : System.EventArgs
    {
    }
}
