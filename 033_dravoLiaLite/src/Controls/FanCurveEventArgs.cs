/*
 * Passes a sequence of WPF Point nodes to event subscribers.
 */
using System.Collections.Generic;
using System.Windows;

namespace dravoLia.Lite.Controls
{
    public class FanCurveEventArgs : System.EventArgs
    {
        public IEnumerable<Point> Nodes { get; set; }
    }
}
