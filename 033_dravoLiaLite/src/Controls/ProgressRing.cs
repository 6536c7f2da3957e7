/*
 * Busy indicator: IsActive switches it on and off and raises IsActiveChangedEvent on every change.
 */
using System.Windows;
using System.Windows.Controls;

namespace dravoLia.Lite.Controls
{
    public class ProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing),
            new PropertyMetadata(false, (d, e) => ((ProgressRing)d).IsActiveChangedEvent?.Invoke(d, new IsActiveChangedEventArgs())));

        public event IsActiveChangedDelegate IsActiveChangedEvent;

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }
}
