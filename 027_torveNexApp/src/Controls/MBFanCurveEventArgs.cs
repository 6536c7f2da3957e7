/*
 * Event data carrying a sequence of Point nodes to handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace torveNex.App.Controls
{
    public class MBFanCurveEventArgs : EventArgs
    {
        public IEnumerable<Point> Nodes { set; get; }
    }
}
