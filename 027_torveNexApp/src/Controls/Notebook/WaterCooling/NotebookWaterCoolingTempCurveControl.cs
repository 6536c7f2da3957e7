/*
 * Draws and edits a fan curve as draggable nodes on a grid of 20 by 10 blocks. Nodes are kept
 * twice: m_lRealNodes holds values on a 0–100 scale for both axes, and m_lCoorNodes holds their
 * pixel positions. The pixel positions are rebuilt from the real values whenever the grid size or
 * the nodes change. Setting FanCurve loads the nodes and subscribes to the collection, and
 * MeasureOverride sizes the grid. The mouse handlers hit-test pixel nodes, move real nodes within
 * ordering limits and raise WaterCoolingCurveChangedEvent. OnRender then paints the grid, curve,
 * nodes, hover text and the CurrentPoint marker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using evreNia.Notebook.Contracts;

namespace torveNex.App.Controls.Notebook.WaterCooling
{
    /// <summary>
    /// Custom control for editing water cooling fan curve with graphical nodes
    /// </summary>
    public class NotebookWaterCoolingTempCurveControl : Control
    {
        #region Dependency Properties

        /// <summary>
        /// Dependency property for fan curve data
        /// </summary>
        public static readonly DependencyProperty FanCurveProperty =
            DependencyProperty.Register("FanCurve", typeof(ObservableCollection<FanCurvePoint>),
                typeof(NotebookWaterCoolingTempCurveControl),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    TempMapFanLevelPropertyChangedCallback));

        /// <summary>
        /// Current temperature/fan level point for real-time indicator
        /// </summary>
        public static readonly DependencyProperty CurrentPointProperty =
            DependencyProperty.Register("CurrentPoint", typeof(FanCurvePoint),
                typeof(NotebookWaterCoolingTempCurveControl),
                new FrameworkPropertyMetadata(
                    new FanCurvePoint(0, 0),
                    FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the fan curve data
        /// </summary>
        public ObservableCollection<FanCurvePoint> FanCurve
        {
            get { return (ObservableCollection<FanCurvePoint>)GetValue(FanCurveProperty); }
            set { SetValue(FanCurveProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current temperature/fan level point
        /// </summary>
        public FanCurvePoint CurrentPoint
        {
            get { return (FanCurvePoint)GetValue(CurrentPointProperty); }
            set { SetValue(CurrentPointProperty, value); }
        }

        #endregion

        #region Static Resources (Performance Optimization)

        /// <summary>
        /// The typeface and all pens and brushes below are static, and the pens and brushes are
        /// frozen, so every instance of the control shares one set. Frozen WPF objects cannot be
        /// modified afterwards and can be used from any thread.
        /// </summary>
        private static readonly Typeface _typeface = new Typeface(
            new FontFamily("Arial"),
            FontStyles.Normal,
            FontWeights.Normal,
            FontStretches.Normal);

        private static readonly System.Windows.Media.Color curveColor = System.Windows.Media.Color.FromRgb(218, 43, 46);

        private static readonly System.Windows.Media.SolidColorBrush _fontBrush = CreateFrozenBrush(System.Windows.Media.Colors.White);
        private static readonly System.Windows.Media.Pen _gridPen = CreateFrozenPen(System.Windows.Media.Color.FromRgb(161, 161, 161), 1.0);
        private static readonly System.Windows.Media.SolidColorBrush _rectFillBrush = CreateFrozenBrush(System.Windows.Media.Color.FromArgb(77, 218, 28, 46));
        private static readonly System.Windows.Media.Pen _rectStrokePen = CreateFrozenPen(System.Windows.Media.Color.FromRgb(218, 28, 46), 1.0);
        private static readonly System.Windows.Media.Pen _curvePen = CreateFrozenPen(curveColor, 2.0);
        private static readonly System.Windows.Media.SolidColorBrush _nodeNormalBrush = CreateFrozenBrush(curveColor);
        private static readonly System.Windows.Media.Pen _nodeNormalPen = CreateFrozenPen(System.Windows.Media.Color.FromArgb(150, 255, 255, 255), 1.5);
        private static readonly System.Windows.Media.SolidColorBrush _nodeActiveBrush = CreateFrozenBrush(System.Windows.Media.Color.FromArgb(200, 255, 37, 79));
        private static readonly System.Windows.Media.Pen _nodeMouseOverPen = CreateFrozenPen(System.Windows.Media.Color.FromArgb(200, 255, 255, 255), 1.5);
        private static readonly System.Windows.Media.Pen _nodeSelectedPen = CreateFrozenPen(System.Windows.Media.Colors.White, 1.5);
        private static readonly System.Windows.Media.SolidColorBrush _dynamicPointBrush = CreateFrozenBrush(System.Windows.Media.Color.FromRgb(255, 140, 0));

        /// <summary>
        /// Helper method to create frozen brush for better performance
        /// </summary>
        private static SolidColorBrush CreateFrozenBrush(System.Windows.Media.Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Helper method to create frozen pen for better performance
        /// </summary>
        private static Pen CreateFrozenPen(System.Windows.Media.Color color, double thickness)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            var pen = new Pen(brush, thickness);
            pen.Freeze();
            return pen;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Pixel sizes of the grid, which has 20 columns and 10 rows of blocks. Each column covers
        /// 5 units and each row 10 units of the 0–100 scale. These defaults stand until
        /// MeasureOverride sees a finite constraint.
        /// </summary>
        private Int32 m_iGridWidth = 200;
        private Int32 m_iGridHeight = 100;
        private Int32 m_iGridBlockWidth = 10;
        private Int32 m_iGridBlockHeight = 10;
        /// <summary>
        /// Top-left pixel corner of the grid; both values stay 0 until the first MeasureOverride
        /// sets them to 22 and 35.
        /// </summary>
        private Int32 m_iGridStartX;
        private Int32 m_iGridStartY;
        /// <summary>
        /// Serves both as the drawn radius and as the half-width of the square hit area around each
        /// node.
        /// </summary>
        private Int32 m_iNodeRadius = 6;

        /// <summary>
        /// Pixel positions, kept at the same length and order as m_lRealNodes. Each code path that
        /// changes the real nodes or the grid rebuilds this list from them.
        /// </summary>
        private List<Point> m_lCoorNodes = new List<Point>();
        private ObservableCollection<Point> m_lRealNodes = new ObservableCollection<Point>();

        /// <summary>
        /// Index of the node being dragged and of the node under the cursor; -1 means none.
        /// </summary>
        private Int32 m_CurrentNodeIndex = -1;
        private Int32 m_MouseOverNodeIndex = -1;

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the water cooling curve is changed
        /// </summary>
        public event WaterCoolingCurveChangedDelegate WaterCoolingCurveChangedEvent;

        #endregion

        #region Constructor

        public NotebookWaterCoolingTempCurveControl()
        {
        }

        /// <summary>
        /// Transform coordinate point to real point
        /// </summary>
        private Point transCoorPointToRealPoint(Point coorPoint)
        {
            // Inverts transRealPointToCoorPoint and flips Y, because screen Y grows downward. With
            // start (22,35) and a 200 by 100 grid, pixel (122,95) gives X = 100/200*100 = 50 and Y
            // = (135-95)/100*100 = 40. Results are not clamped, so a cursor outside the grid
            // yields values below 0 or above 100.
            Point realPoint = new Point();
            realPoint.X = (coorPoint.X - m_iGridStartX) / m_iGridWidth * 100;
            realPoint.Y = ((m_iGridStartY + m_iGridHeight) - coorPoint.Y) / m_iGridHeight * 100;
            return realPoint;
        }

        private Point transRealPointToCoorPoint(Point realPoint)
        {
            Point coorPoint = new Point();
            // With the same grid, real (50,40) maps to X = 0.5*200+22 = 122 and Y = 135-40 = 95.
            coorPoint.X = realPoint.X / 100 * m_iGridWidth + m_iGridStartX;
            coorPoint.Y = (m_iGridStartY + m_iGridHeight) - realPoint.Y / 100 * m_iGridHeight;
            return coorPoint;
        }

        private void AdjustAll(double deltaY)
        {
            // Used for Shift-drags: it shifts every node's Y by the same amount and leaves X
            // alone.
            int count = m_lRealNodes.Count;
            // First, apply the delta to all nodes with range clamping
            for (int i = 0; i < count; i++)
            {
                // Clamping each value to 0–100 can squeeze nodes together at the edges: Ys of 90
                // and 100 shifted by +20 both become 100.
                double newY = Math.Max(0, Math.Min(100, m_lRealNodes[i].Y + deltaY));
                m_lRealNodes[i] = new Point(m_lRealNodes[i].X, newY);
            }
            // Then, enforce non-decreasing Y values
            for (int i = 1; i < count; i++)
            {
                // This forward pass raises any node lower than its predecessor to the
                // predecessor's Y, so Ys [30, 20, 50] become [30, 30, 50]. Nodes are never lowered
                // here.
                if (m_lRealNodes[i].Y < m_lRealNodes[i - 1].Y)
                {
                    m_lRealNodes[i] = new Point(m_lRealNodes[i].X, m_lRealNodes[i - 1].Y);
                }
            }
        }

        private Point ClampNodePosition(int index, double x, double y)
        {
            // Keeps a dragged node inside 0–100 and between its neighbours on both axes, so the
            // curve keeps its X order and never falls as temperature rises. For example, with
            // neighbours (40,20) and (60,50), a drag to (70,10) returns (60,20). The first node
            // has no lower limit from a neighbour, and the last node has no upper one.
            double clampedX = Math.Max(0, Math.Min(100, x));
            double clampedY = Math.Max(0, Math.Min(100, y));

            // Constrain to prevent crossing adjacent nodes
            if (index > 0)
            {
                var prev = m_lRealNodes[index - 1];
                clampedX = Math.Max(clampedX, prev.X);
                clampedY = Math.Max(clampedY, prev.Y);
            }
            if (index < m_lRealNodes.Count - 1)
            {
                var next = m_lRealNodes[index + 1];
                clampedX = Math.Min(clampedX, next.X);
                clampedY = Math.Min(clampedY, next.Y);
            }

            return new Point(clampedX, clampedY);
        }

        #endregion

        #region Mouse Event Handlers

        protected override void OnMouseMove(MouseEventArgs e)
        {
            e.Handled = true;
            base.OnMouseMove(e);
            var point = e.GetPosition(this);

            // Hover is recomputed on every move, including during a drag. The first node whose
            // square contains the cursor wins, so overlapping nodes resolve to the lower index.
            m_MouseOverNodeIndex = -1;
            for (int i = 0; i < m_lCoorNodes.Count; i++)
            {
                if (Math.Abs(point.X - m_lCoorNodes[i].X) <= m_iNodeRadius &&
                    Math.Abs(point.Y - m_lCoorNodes[i].Y) <= m_iNodeRadius)
                {
                    m_MouseOverNodeIndex = i;
                    break;
                }
            }

            if (m_CurrentNodeIndex >= 0)
            {
                Point realPoint = transCoorPointToRealPoint(point);

                // Holding Shift moves the whole curve. deltaY is the clamped cursor Y minus the
                // held node's Y, so the held node follows the cursor and the others shift by the
                // same amount, subject to the clamps in AdjustAll.
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    double deltaY = Math.Max(0, Math.Min(100, realPoint.Y)) - m_lRealNodes[m_CurrentNodeIndex].Y;
                    AdjustAll(deltaY);
                }
                else
                {
                    // Without Shift, only the held node moves, within the limits of
                    // ClampNodePosition.
                    m_lRealNodes[m_CurrentNodeIndex] = ClampNodePosition(m_CurrentNodeIndex, realPoint.X, realPoint.Y);
                }

                // All pixel positions are rebuilt, because a Shift-drag can change every node.
                for (int i = 0; i < m_lCoorNodes.Count; i++)
                {
                    m_lCoorNodes[i] = transRealPointToCoorPoint(m_lRealNodes[i]);
                }

                // Raised on every move while a node is held, even when the clamps left the values
                // unchanged.
                NodesChanged();
            }

            // The control is redrawn on every move, so hover highlighting follows the cursor even
            // when nothing is dragged.
            this.InvalidateVisual();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            var point = e.GetPosition(this);

            // A press that misses every node leaves m_CurrentNodeIndex as it was. On a hit,
            // capturing the mouse keeps move and button-up events arriving if the cursor leaves
            // the control.
            for (int i = 0; i < m_lCoorNodes.Count; i++)
            {
                if (Math.Abs(point.X - m_lCoorNodes[i].X) <= m_iNodeRadius &&
                    Math.Abs(point.Y - m_lCoorNodes[i].Y) <= m_iNodeRadius)
                {
                    m_CurrentNodeIndex = i;
                    CaptureMouse();
                    break;
                }
            }

            this.InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            m_CurrentNodeIndex = -1;
            // Releasing capture also raises OnLostMouseCapture when this control held capture,
            // which resets the index again.
            ReleaseMouseCapture();
            this.InvalidateVisual();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Only hover is cleared here; the drag index is left to the button-up and capture-lost
            // handlers.
            m_MouseOverNodeIndex = -1;
            this.InvalidateVisual();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // Ends a drag whenever capture is lost, including when it is taken away without a
            // button-up.
            m_CurrentNodeIndex = -1;
            this.InvalidateVisual();
        }

        #endregion

        #region Rendering

        protected override void OnRender(DrawingContext drawingContext)
        {
            Painter(drawingContext);
            base.OnRender(drawingContext);
        }

        private void Painter(DrawingContext painter)
        {
            // Clear background
            painter.DrawRectangle(
                Background,
                null,
                new Rect(0, 0, this.ActualWidth, this.ActualHeight)
            );

            // Grid and axis labels are drawn even when there are no nodes. One loop of 21 steps
            // draws both axes. The first 11 steps draw horizontal lines with Y labels 10 to 100
            // (none at 0). Every step draws a vertical line, and every second step adds an X
            // label, where i*5 gives 0, 10 … 100.
            int i;
            // Draw y axis
            for (i = 0; i <= 20; i++)
            {
                if (i <= 10)
                {
                    painter.DrawLine(
                        _gridPen,
                        new Point(m_iGridStartX, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight),
                        new Point(m_iGridStartX + m_iGridWidth, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight)
                    );

                    if (i > 0 && i % 1 == 0)
                    {
                        string numberText = (i * 10).ToString();
                        FormattedText formattedText = new FormattedText(
                            numberText,
                            CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            _typeface,
                            11.0,
                            _fontBrush
                        );
                        painter.DrawText(formattedText, new Point(0, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight - formattedText.Height / 2));
                    }
                }

                // Draw x axis
                painter.DrawLine(
                    _gridPen,
                    new Point(m_iGridStartX + i * m_iGridBlockWidth, m_iGridStartY + m_iGridHeight),
                    new Point(m_iGridStartX + i * m_iGridBlockWidth, m_iGridStartY)
                );

                if (i % 2 == 0)
                {
                    string numberText = (i * 5).ToString();
                    FormattedText formattedText = new FormattedText(
                        numberText,
                        CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight,
                        _typeface,
                        11.0,
                        _fontBrush
                    );
                    painter.DrawText(formattedText, new Point(m_iGridStartX + i * m_iGridBlockWidth - formattedText.Width / 2, m_iGridStartY + m_iGridHeight + 10));
                }
            }

            // With no nodes, painting stops after the grid. The curve, axis titles, node marks,
            // hover text and CurrentPoint marker are all omitted.
            if (m_lCoorNodes == null || m_lRealNodes == null || m_lRealNodes.Count == 0)
            {
                return;
            }

            // Use local copies during rendering
            var localCoorNodes = m_lCoorNodes.ToList();
            // Snapshots of the lists and indices, so painting uses one consistent set of values
            // throughout.
            var localRealNodes = m_lRealNodes.ToList();
            int localMouseOverIndex = m_MouseOverNodeIndex;
            int localCurrentIndex = m_CurrentNodeIndex;

            // Draw line charts
            Point startRealPoint = new Point { X = 90, Y = 80 };
            // Draws a filled rectangle spanning real X 90–100 and Y 80–100, beneath the curve.
            // Rect normalises the two corners, so their order does not matter.
            Point start = transRealPointToCoorPoint(startRealPoint);
            Point endRealPoint = new Point { X = 100, Y = 100 };
            Point endCoorPoint = transRealPointToCoorPoint(endRealPoint);
            painter.DrawRectangle(_rectFillBrush, _rectStrokePen, new Rect(start, endCoorPoint));

            // Segments join the nodes in list order, and a single node draws no segment.
            // FirstOrDefault always finds a node here, because the count check above returned for
            // zero.
            Point firstRealPoint = localRealNodes.FirstOrDefault();
            Point firstCoorPoint = transRealPointToCoorPoint(firstRealPoint);
            for (i = 1; i < localRealNodes.Count; i++)
            {
                Point transCoorPoint = transRealPointToCoorPoint(localRealNodes[i]);
                painter.DrawLine(_curvePen, firstCoorPoint, transCoorPoint);
                firstCoorPoint = transCoorPoint;
            }

            // Axis titles are placed at fixed offsets from the grid corners; the PWM title starts
            // 5 pixels left of the control edge.
            FormattedText formattedTextPWM = new FormattedText("PWM (%)", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 11.0, _fontBrush);
            FormattedText formattedTextTemperature = new FormattedText("(°C)", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 11.0, _fontBrush);
            painter.DrawText(formattedTextPWM, new Point(-5, m_iGridStartY - 25));
            painter.DrawText(formattedTextTemperature, new Point(m_iGridStartX + m_iGridWidth + 25, m_iGridStartY + m_iGridHeight + 9));

            for (i = 0; i < localCoorNodes.Count; i++)
            {
                // Each node is drawn in one of three ways. The held node is largest, with a white
                // outline. The hovered node is one pixel larger, but only when nothing is held.
                // All others are plain.
                if (i != localCurrentIndex && i != localMouseOverIndex)
                {
                    painter.DrawEllipse(_nodeNormalBrush, _nodeNormalPen, new Point(localCoorNodes[i].X, localCoorNodes[i].Y), m_iNodeRadius, m_iNodeRadius);
                }
                else if (i != localCurrentIndex && i == localMouseOverIndex)
                {
                    // The hover ring is drawn only while no node is held. While a node is held,
                    // the hovered node is drawn plain.
                    if (localCurrentIndex < 0)
                    {
                        painter.DrawEllipse(_nodeActiveBrush, _nodeMouseOverPen, new Point(localCoorNodes[i].X, localCoorNodes[i].Y), m_iNodeRadius + 1, m_iNodeRadius + 1);
                    }
                    else
                    {
                        painter.DrawEllipse(_nodeNormalBrush, _nodeNormalPen, new Point(localCoorNodes[i].X, localCoorNodes[i].Y), m_iNodeRadius, m_iNodeRadius);
                    }
                }
                else if (i == localCurrentIndex)
                {
                    painter.DrawEllipse(_nodeActiveBrush, _nodeSelectedPen, new Point(localCoorNodes[i].X, localCoorNodes[i].Y), m_iNodeRadius + 2, m_iNodeRadius + 2);
                }
            }

            if (localMouseOverIndex >= 0)
            {
                // Rendering also sets the global Mouse.OverrideCursor while a node is hovered; it is
                // cleared again when no node is.
                if (Mouse.OverrideCursor != Cursors.Hand)
                {
                    Mouse.OverrideCursor = Cursors.Hand;
                }

                // Draw real point to info
                FormattedText showRealInfo1 = new FormattedText(localRealNodes[localMouseOverIndex].X.ToString("F0") + "℃", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 11.0, _fontBrush);
                // F0 rounds both values to whole numbers. The two labels are placed 30 and 15
                // pixels above the top of the hovered node.
                FormattedText showRealInfo2 = new FormattedText(localRealNodes[localMouseOverIndex].Y.ToString("F0") + "%", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 11.0, _fontBrush);
                painter.DrawText(showRealInfo1, new Point(localCoorNodes[localMouseOverIndex].X - 2 * m_iNodeRadius, localCoorNodes[localMouseOverIndex].Y - m_iNodeRadius - 30));
                painter.DrawText(showRealInfo2, new Point(localCoorNodes[localMouseOverIndex].X - 2 * m_iNodeRadius, localCoorNodes[localMouseOverIndex].Y - m_iNodeRadius - 15));
            }
            else
            {
                // The cursor is reset only while it is still the Hand set above, so any other
                // override is left in place.
                if (Mouse.OverrideCursor == Cursors.Hand)
                {
                    Mouse.OverrideCursor = null;
                }
            }

            // Draw real-time working point (dynamic temperature)
            Point dynamicRealPoint = new Point { X = CurrentPoint.X, Y = CurrentPoint.Y };
            // The CurrentPoint marker is drawn last, on top of the nodes. Its values are not
            // clamped, so readings outside 0–100 land outside the grid.
            Point dynamicCoorPoint = transRealPointToCoorPoint(dynamicRealPoint);
            painter.DrawEllipse(_dynamicPointBrush, _nodeMouseOverPen, dynamicCoorPoint, m_iNodeRadius + 1, m_iNodeRadius + 1);
        }

        #endregion

        private void NodesChanged()
        {
            // Handlers receive m_lRealNodes as Nodes, with values on the 0–100 scale.
            WaterCoolingCurveChangedEvent?.Invoke(this, new WaterCoolingTempCurveEventArgs { Nodes = m_lRealNodes });
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // For example, a 262 by 160 constraint gives blocks of (262-22-20)/20 = 11 and
            // (160-20-30)/10 = 11 pixels, so the grid is 220 by 110. An infinite dimension keeps
            // the previous block size. Convert.ToInt32 rounds to the nearest integer, and halves
            // go to the even number.
            const int LeftBorderWidth = 22;
            const int BottomBorderHeight = 20;

            if (!double.IsInfinity(constraint.Width))
                m_iGridBlockWidth = Convert.ToInt32((constraint.Width - LeftBorderWidth - 20) / 20);
            if (!double.IsInfinity(constraint.Height))
                m_iGridBlockHeight = Convert.ToInt32((constraint.Height - BottomBorderHeight - 30) / 10);
            m_iGridWidth = m_iGridBlockWidth * 20;
            m_iGridHeight = m_iGridBlockHeight * 10;
            m_iGridStartX = LeftBorderWidth;
            m_iGridStartY = 35;

            // Pixel positions must be rebuilt here. Nodes loaded before the first measure were
            // converted with the default grid sizes and a (0,0) start.
            m_lCoorNodes.Clear();
            for (int i = 0; i < m_lRealNodes.Count; i++)
            {
                m_lCoorNodes.Add(transRealPointToCoorPoint(m_lRealNodes[i]));
            }

            // The desired size comes from the base control, not from the grid dimensions computed
            // above.
            return base.MeasureOverride(constraint);
        }

        public void ResetNodes(List<Point> pts)
        {
            // Takes the points as given, without adjusting their range or order. Hover is cleared,
            // but the drag index is left as it is.
            m_MouseOverNodeIndex = -1;
            m_lRealNodes.Clear();
            foreach (Point p in pts)
            {
                m_lRealNodes.Add(p);
            }

            m_lCoorNodes.Clear();
            foreach (Point p in m_lRealNodes)
            {
                m_lCoorNodes.Add(transRealPointToCoorPoint(p));
            }

            this.InvalidateVisual();
        }

        public void ResetNodes()
        {
            // The default eight-node curve rises from (35,0) to (100,100) with non-decreasing X
            // and Y. It is used when FanCurve holds no usable points.
            m_lRealNodes.Clear();
            m_lRealNodes.Add(new Point(35, 0));
            m_lRealNodes.Add(new Point(40, 20));
            m_lRealNodes.Add(new Point(50, 40));
            m_lRealNodes.Add(new Point(60, 50));
            m_lRealNodes.Add(new Point(70, 60));
            m_lRealNodes.Add(new Point(80, 70));
            m_lRealNodes.Add(new Point(90, 80));
            m_lRealNodes.Add(new Point(100, 100));

            m_lCoorNodes.Clear();
            foreach (Point p in m_lRealNodes)
            {
                m_lCoorNodes.Add(transRealPointToCoorPoint(p));
            }
            this.InvalidateVisual();
        }

        /// <summary>
        /// Dependency property changed callback for FanCurve
        /// </summary>
        private static void TempMapFanLevelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var curve = d as NotebookWaterCoolingTempCurveControl;
            if (curve != null)
            {
                if (e.NewValue is ObservableCollection<FanCurvePoint> newTemp)
                {
                    // A collection of one to eight points is copied in. An empty collection, or
                    // one with more than eight points, falls back to the default curve.
                    if (newTemp.Count > 8 || newTemp.Count <= 0)
                    {
                        curve.ResetNodes();
                    }
                    else
                    {
                        var points = newTemp.Select(x => new Point(x.X, x.Y)).ToList();
                        curve.ResetNodes(points);
                    }
                }
                else if (e.NewValue == null)
                {
                    // A null value only drops the subscription to the old collection.
                    if (e.OldValue is ObservableCollection<FanCurvePoint> prev)
                        prev.CollectionChanged -= curve.NotifyCollectionChangedEventHandler;
                    return;
                }

                // Unsubscribe from old collection
                if (e.OldValue is ObservableCollection<FanCurvePoint> oldFanCurvePointList)
                {
                    // The old subscription is dropped before the new one is added, so a control
                    // listens to at most one collection.
                    oldFanCurvePointList.CollectionChanged -= curve.NotifyCollectionChangedEventHandler;
                }

                // Subscribe to new collection
                if (e.NewValue is ObservableCollection<FanCurvePoint> newFanCurvePointList)
                {
                    newFanCurvePointList.CollectionChanged += curve.NotifyCollectionChangedEventHandler;
                }
            }
        }

        private void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Pixel positions are recomputed from m_lRealNodes, the copy made when FanCurve was
            // set, and then the control is redrawn.
            m_lCoorNodes.Clear();
            for (int i = 0; i < m_lRealNodes.Count; i++)
            {
                m_lCoorNodes.Add(transRealPointToCoorPoint(m_lRealNodes[i]));
            }
            this.InvalidateVisual();
        }
    }
}
