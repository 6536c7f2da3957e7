using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    /// <summary>
    /// ChipItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChipItemControl : UserControl
    {
        /// <summary>
        /// The chips of a wallpaper lie in rows of three, in Index order.
        /// </summary>
        private const int Columns = 3;
        private const int Rows = 3;

        /// <summary>
        /// Draws the chip's jigsaw outline into Chip (the cover over a chip not yet collected)
        /// and Chip1 (its rim): a tab out on the right and bottom edges where a neighbour follows,
        /// a notch in on the left and top edges where one comes before.
        /// </summary>
        private void LoadPath()
        {
            if (Index < 0)
            {
                return;
            }
            double w = ActualWidth, h = ActualHeight, r = Math.Min(w, h) / 6;
            int row = Index / Columns, column = Index % Columns;
            string F(double v) => v.ToString(CultureInfo.InvariantCulture);
            string path = "M0,0";
            if (row > 0)
                path += $" L{F(w / 2 - r)},0 A{F(r)},{F(r)} 0 0 0 {F(w / 2 + r)},0";
            path += $" L{F(w)},0";
            if (column < Columns - 1)
                path += $" L{F(w)},{F(h / 2 - r)} A{F(r)},{F(r)} 0 0 1 {F(w)},{F(h / 2 + r)}";
            path += $" L{F(w)},{F(h)}";
            if (row < Rows - 1)
                path += $" L{F(w / 2 + r)},{F(h)} A{F(r)},{F(r)} 0 0 1 {F(w / 2 - r)},{F(h)}";
            path += $" L0,{F(h)}";
            if (column > 0)
                path += $" L0,{F(h / 2 + r)} A{F(r)},{F(r)} 0 0 0 0,{F(h / 2 - r)}";
            path += " Z";
            Chip.Data = Geometry.Parse(path);
            Chip1.Data = Chip.Data;
            VisibleChanged();
        }
    }
}
