/*
 * Event data that carries a sequence of points through a settable Nodes property.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Panuon.UI.Silver.Core;
using Point = System.Windows.Point;

namespace torveNex.App.Controls
{
    public class NoteBookFanCurveEventArgs : EventArgs
    {
        public IEnumerable<Point> Nodes { get; set; }
    }
}
