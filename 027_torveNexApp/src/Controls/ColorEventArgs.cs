/*
 * Event argument types that carry a single value each: a colour, an integer speed or a boolean
 * direction.
 */
using System;

namespace torveNex.App.Controls
{
    public class ColorEventArgs : EventArgs
    {
        /// <summary>
        /// Color
        /// </summary>
        public System.Windows.Media.Color Color { get; set; }
    }

    public class SpeedEventArgs : EventArgs
    {
        /// <summary>
        /// Speed
        /// </summary>
        public int Speed { get; set; }
    }

    public class DirEventArgs : EventArgs
    {
        /// <summary>
        /// Dir
        /// </summary>
        public bool Dir { get; set; }
    }
}
