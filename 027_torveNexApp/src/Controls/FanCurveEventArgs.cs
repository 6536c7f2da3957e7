/*
 * Event arguments carrying a sequence of WPF points as Nodes.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace torveNex.App.Controls
{
    public class FanCurveEventArgs : EventArgs
    {
        public IEnumerable<Point> Nodes { get; set; }
    }
}
