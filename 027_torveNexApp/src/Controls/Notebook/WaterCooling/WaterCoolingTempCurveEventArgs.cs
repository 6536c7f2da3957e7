/*
 * Event data carrying a sequence of Point values in Nodes, which stays null until set.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace torveNex.App.Controls.Notebook.WaterCooling
{
    public class WaterCoolingTempCurveEventArgs : EventArgs
    {
        public IEnumerable<Point> Nodes { get; set; }
    }
}
