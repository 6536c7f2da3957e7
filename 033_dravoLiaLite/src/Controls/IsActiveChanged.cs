/*
 * Three plain EventArgs types, each carrying one settable value: a Color, an int speed and a bool
 * direction.
 */
using System;
using System.Windows.Media;

namespace dravoLia.Lite.Controls
{
    public class ColorEventArgs : EventArgs
    {
        public Color Color { get; set; }
    }

    public class SpeedEventArgs : EventArgs
    {
        public int Speed { get; set; }
    }

    public class DirEventArgs : EventArgs
    {
        public bool Dir { get; set; }
    }
}
