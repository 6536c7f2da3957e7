/*
 * Carries the colour chosen in a routed WPF event; Color is set only in the constructor and cannot
 * change afterwards.
 */
using System.Windows;
using System.Windows.Media;

namespace torveNex.App.BindingModels
{
    public class ColorRoutedEventArgs : RoutedEventArgs
    {
        public ColorRoutedEventArgs(RoutedEvent routedEvent, Color color) : base(routedEvent)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }
}
