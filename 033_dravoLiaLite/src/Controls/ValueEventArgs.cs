/*
 * Event arguments that carry a single Color value to handlers.
 */
using System;
using System.Windows.Media;

namespace dravoLia.Lite.Controls
{
    public class ValueEventArgs : EventArgs
    {
        public Color Color { set; get; }
    }
}
