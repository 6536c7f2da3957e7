/*
 * Bindable pixel sample pairing integer X and Y coordinates with a WPF Color; each setter raises
 * PropertyChanged only when the new value differs.
 */
using Stylet;
using System.Windows.Media;

namespace torveNex.App.BindingModels
{
    public class PointRGBInfo : PropertyChangedBase
    {
        private int _x;
        public int X
        {
            get { return _x; }
            set
            {
                if (_x == value) return;

                _x = value;
                NotifyOfPropertyChange(nameof(X));
            }
        }
        private int _y;
        public int Y
        {
            get { return _y; }
            set
            {
                if (_y == value) return;

                _y = value;
                NotifyOfPropertyChange(nameof(Y));
            }
        }
        private Color _color;

        public Color Color
        {
            get { return _color; }
            set
            {
                // The static Color.Equals compares the two structs by value, so assigning a color
                // with identical channels raises no notification.
                if (Color.Equals(_color, value))
                    return;

                _color = value;
                NotifyOfPropertyChange(nameof(Color));
            }
        }

    }
}
