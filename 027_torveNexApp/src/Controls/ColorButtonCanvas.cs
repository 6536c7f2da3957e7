/*
 * Lets the user drag a rectangle over the canvas to check every visible ColorButton whose centre
 * falls inside it. A left press records the start corner, caches the screen-space centre of each
 * ColorButton in the visual subtree and unchecks them all. Each move with the button held clamps
 * the second corner to the canvas, re-tests every cached centre and triggers a redraw of the
 * outline. Release clears the corners and the cache but leaves the checked states as the final
 * selection. Corners are kept twice: in canvas coordinates for drawing and in screen coordinates
 * for hit testing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    /// <summary>
    /// ColorButtonCanvas
    /// </summary>
    public class ColorButtonCanvas : Canvas
    {
        /// <summary>
        /// X1
        /// </summary>
        private double X1 { get; set; }
        /// <summary>
        /// Y1
        /// </summary>
        private double Y1 { get; set; }
        /// <summary>
        /// X2
        /// </summary>
        private double X2 { get; set; }
        /// <summary>
        /// Y2
        /// </summary>
        private double Y2 { get; set; }

        /// <summary>
        /// ScreenX1
        /// </summary>
        private double ScreenX1 { get; set; }
        /// <summary>
        /// ScreenY1
        /// </summary>
        private double ScreenY1 { get; set; }
        /// <summary>
        /// ScreenX2
        /// </summary>
        private double ScreenX2 { get; set; }
        /// <summary>
        /// ScreenY2
        /// </summary>
        private double ScreenY2 { get; set; }

        /// <summary>
        /// AllColorButtonPoints
        /// </summary>
        public Dictionary<ColorButton, Point> AllColorButtonPoints { get; set; } = new Dictionary<ColorButton, Point>();

        /// <summary>
        /// default constructor
        /// </summary>
        public ColorButtonCanvas()
        {
            // A background with alpha 1 is almost invisible but not null, so WPF hit-tests empty
            // areas of the canvas and a drag can start between buttons.
            this.Background = new SolidColorBrush(Color.FromArgb(0x01, 0x00, 0x00, 0x00));
        }

        /// <summary>
        /// Capturing the mouse on the pressed element keeps move and release events routed through
        /// this canvas even after the pointer leaves it.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            ((UIElement)e.Source).CaptureMouse();
            Point point = e.GetPosition(this);
            Point screenPoint = this.PointToScreen(point);
            this.ScreenX1 = screenPoint.X;
            this.ScreenY1 = screenPoint.Y;
            this.X1 = point.X;
            this.Y1 = point.Y;
            // The cache is rebuilt on every press, so centres reflect the layout at press time; a
            // button that moves during a drag is still tested at its old position.
            AllColorButtonPoints.Clear();
            List<ColorButton> allColorButtons = GetAllChildObjects<ColorButton>(this);
            foreach (var colorButton in allColorButtons)
            {
                // Centres are taken in screen coordinates so that buttons nested under other
                // panels or transforms compare directly with the screen-space corners.
                var colorButtonPoint = colorButton.PointToScreen(new Point(colorButton.ActualWidth / 2, colorButton.ActualHeight / 2));
                AllColorButtonPoints.Add(colorButton, colorButtonPoint);
            }
            // Starting from all unchecked means a new drag replaces any earlier selection instead
            // of adding to it.
            UncheckAllButtons(this);
        }

        private void UncheckAllButtons(FrameworkElement frameworkElement)
        {
            // Only visible buttons are cleared; hidden or collapsed ones keep their checked state,
            // matching CheckButtonsInRect, which also skips them.
            foreach (var colorButton in this.AllColorButtonPoints.Keys)
            {
                if (colorButton.Visibility == Visibility.Visible)
                {
                    if (colorButton != null)
                    {
                        colorButton.IsChecked = false;
                    }
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            ((UIElement)e.Source).ReleaseMouseCapture();
            // Zeroing the corners and redrawing removes the outline; OnRender draws nothing once
            // the left button is up.
            this.X1 = 0;
            this.X2 = 0;
            this.Y1 = 0;
            this.Y2 = 0;
            this.InvalidateVisual();
            this.AllColorButtonPoints.Clear();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Moves without the left button change nothing here; only the Handled flag below is
            // set.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point point = e.GetPosition(this);
                this.X2 = point.X;
                this.Y2 = point.Y;
                // Clamping keeps the second corner inside the canvas, so dragging past an edge
                // selects up to that edge; on a canvas 300 wide, x = -20 becomes 0 and x = 340
                // becomes 300.
                if (X2 > this.ActualWidth)
                {
                    X2 = this.ActualWidth;
                }
                if (X2 < 0)
                {
                    X2 = 0;
                }
                if (Y2 > this.ActualHeight)
                {
                    Y2 = this.ActualHeight;
                }
                if (Y2 < 0)
                {
                    Y2 = 0;
                }

                // The screen corner is derived from the clamped point, so the hit-test rectangle
                // never reaches beyond the canvas either.
                Point screenPoint = this.PointToScreen(new Point(X2, Y2));
                this.ScreenX2 = screenPoint.X;
                this.ScreenY2 = screenPoint.Y;
                RectChanged();
                this.InvalidateVisual();
            }
            // The move is marked handled whether or not a drag is in progress.
            e.Handled = true;
        }

        public string Key { get; set; }

        private void RectChanged()
        {
            CheckButtonsInRect(this);
        }

        /// <summary>
        /// Runs only from OnMouseMove after both screen corners have been set, so corners left over
        /// from an earlier drag are never used.
        /// </summary>
        private void CheckButtonsInRect(FrameworkElement frameworkElement)
        {
            foreach(KeyValuePair<ColorButton, Point> kvp in AllColorButtonPoints)
            {
                var colorButton = kvp.Key;
                if (colorButton.Visibility == Visibility.Visible)
                {
                    var colorButtonScreenPoint = kvp.Value;
                    var buttonX = colorButtonScreenPoint.X;
                    var buttonY = colorButtonScreenPoint.Y;
                    double minX = 0;
                    double maxX = 0;
                    // Corners are sorted per axis because the drag can go in any direction; a
                    // start at screen x 400 and a current x 250 give minX 250 and maxX 400.
                    if (ScreenX1 > ScreenX2)
                    {
                        minX = ScreenX2;
                        maxX = ScreenX1;
                    }
                    else
                    {
                        minX = ScreenX1;
                        maxX = ScreenX2;
                    }
                    double minY = 0;
                    double maxY = 0;
                    if (ScreenY1 > ScreenY2)
                    {
                        minY = ScreenY2;
                        maxY = ScreenY1;
                    }
                    else
                    {
                        minY = ScreenY1;
                        maxY = ScreenY2;
                    }
                    // The comparisons are strict, so a centre lying exactly on the outline stays
                    // unchecked, and a rectangle with zero width or height checks nothing.
                    if (buttonX > minX && buttonX < maxX && buttonY > minY && buttonY < maxY)
                    {
                        colorButton.IsChecked = true;
                    }
                    else
                    {
                        colorButton.IsChecked = false;
                    }
                }
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // The outline is drawn only while the left button is physically held.
            if (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Pressed)
            {
                double minX = 0;
                double minY = 0;
                double rectW = 0;
                double rectH = 0;
                // Pressing at (10, 40) and dragging to (50, 20) gives a rectangle at (10, 20) that
                // is 40 wide and 20 high.
                if (X1 > X2)
                {
                    minX = X2;
                }
                else
                {
                    minX = X1;
                }

                if (Y1 > Y2)
                {
                    minY = Y2;
                }
                else
                {
                    minY = Y1;
                }
                rectW = System.Math.Abs(X2 - X1);
                rectH = System.Math.Abs(Y2 - Y1);
                dc.DrawRectangle(Brushes.Transparent, new Pen(Brushes.White, 1), new Rect(minX, minY, rectW, rectH));
            }
        }

        /// <summary>
        /// Depth-first walk below obj that returns matches in pre-order; obj itself is never
        /// included, and matches nested inside other matches are collected too.
        /// </summary>
        public List<T> GetAllChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();

            for (int i = 0; i <= System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {
                    childList.Add((T)child);
                }
                childList.AddRange(GetAllChildObjects<T>(child));
            }
            return childList;
        }
    }
}
