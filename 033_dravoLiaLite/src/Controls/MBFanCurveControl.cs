/*
 * Draws a square 10-by-10 grid where fan speed in percent rises against temperature, and lets the
 * user drag the curve's nodes with the mouse. Each node is kept twice: as a value point in
 * m_lRealNodes (0–100 on both axes) and as a pixel position in m_lCoorNodes at the same index. The
 * two conversion helpers map between them using the grid origin and size that MeasureOverride
 * computes, so every resize rebuilds the pixel list. Binding FanCurve makes m_lRealNodes the bound
 * collection itself and subscribes to its changes. During a drag, OnMouseMove clamps the node,
 * writes both lists, raises MBFanCurveChangedEvent and asks for a redraw; OnRender then draws the
 * grid, curve, nodes, hover values and the CurrentPoint marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows.Media.Effects;

namespace dravoLia.Lite.Controls {
    public class MBFanCurveControl : Control {
        /// <summary>
        /// Grid size, block size and origin in pixels; these starting values only last until
        /// MeasureOverride derives them from the available space.
        /// </summary>
        int m_iGridWidth = 100;
        int m_iGridHeight = 100;
        int m_iGridBlockWidth = 10;
        int m_iGridBlockHeight = 10;
        int m_iGridStartX = 0, m_iGridStartY = 0;
        /// <summary>
        /// Half-size of the square around a node that counts as a hit, and the base radius of drawn
        /// node circles.
        /// </summary>
        int m_iNodeRadius = 4;

        /// <summary>
        /// Pixel positions of the nodes, index for index with m_lRealNodes. They are rebuilt from
        /// it after a resize, a rebind or a collection change, and written directly during a drag.
        /// </summary>
        List<Point> m_lCoorNodes = new List<Point>();
        /// <summary>
        /// Node values, with X as temperature and Y as fan percentage. Once FanCurve is set, this
        /// refers to the bound collection, so drags edit the caller's data in place.
        /// </summary>
        ObservableCollection<Point> m_lRealNodes = new ObservableCollection<Point>();
        List<Point> m_lOldRealNodes = new List<Point>();

        /// <summary>
        /// Index of the node being dragged, or -1 when none; set on left button down and cleared on
        /// left button up.
        /// </summary>
        int m_CurrentNodeIndex = -1;
        /// <summary>
        /// Index of the node under the mouse, or -1; recomputed on every mouse move and read by
        /// OnRender.
        /// </summary>
        int m_MouseOverNodeIndex = -1;


        /// <summary>
        /// Raised after every drag step, carrying the value nodes.
        /// </summary>
        public event MBFanCurveChangedDelegate MBFanCurveChangedEvent;
        /// <summary>
        /// Maps pixels to values, flipping Y because screen Y grows downward. Example with origin
        /// (22,35) and a 220-pixel grid: pixel (132,145) gives X=(132-22)/220*100=50 and
        /// Y=(35+220-145)/220*100=50.
        /// </summary>
        private Point transCoorPointToRealPoint(Point coorPoint) {
            Point realPoint = new Point();
            realPoint.X = (coorPoint.X - m_iGridStartX) / m_iGridWidth * 100;
            realPoint.Y = ((m_iGridStartY + m_iGridHeight) - coorPoint.Y) / m_iGridHeight * 100;
            return realPoint;
        }
        /// <summary>
        /// Inverse of transCoorPointToRealPoint. With origin (22,35) and a 220-pixel grid, value
        /// (30,20) lands at X=30/100*220+22=88 and Y=35+220-0.2*220=211.
        /// </summary>
        private Point transRealPointToCoorPoint(Point realPoint) {
            Point coorPoint = new Point();
            coorPoint.X = realPoint.X / 100 * m_iGridWidth + m_iGridStartX;
            coorPoint.Y = m_iGridStartY + m_iGridHeight - (realPoint.Y / 100) * m_iGridHeight;
            return coorPoint;
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e) {
        }

        /// <summary>
        /// Updates the hover state and, when a node is held, moves it. The hover hit-test takes the
        /// first node whose pixel position is within m_iNodeRadius on both axes, so on overlap the
        /// lower index wins.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            e.Handled = true;
            base.OnMouseMove(e);

            Point mousePoint = e.GetPosition(this);
            m_MouseOverNodeIndex = -1;
            for (int i = 0; i < m_lCoorNodes.Count; i++) {
                if (Math.Abs(mousePoint.X - m_lCoorNodes[i].X) <= m_iNodeRadius) {
                    if (Math.Abs(mousePoint.Y - m_lCoorNodes[i].Y) <= m_iNodeRadius) {
                        m_MouseOverNodeIndex = i;
                        break;
                    }
                }
            }

            // The target is first clamped into the grid rectangle, then by its neighbours. This
            // keeps nodes ordered left to right with at least 10 pixels between them, and fan
            // speed never falls from one node to the next.
            if (m_CurrentNodeIndex >= 0) {
                Point tempPoint = mousePoint;
                if (tempPoint.X < m_iGridStartX) {
                    tempPoint.X = m_iGridStartX;
                }
                if (tempPoint.X > m_iGridStartX + m_iGridWidth) {
                    tempPoint.X = m_iGridStartX + m_iGridWidth;
                }
                if (tempPoint.Y < m_iGridStartY) {
                    tempPoint.Y = m_iGridStartY;
                }
                if (tempPoint.Y > m_iGridStartY + m_iGridHeight) {
                    tempPoint.Y = m_iGridStartY + m_iGridHeight;
                }
                // First node: it stays at least 10 pixels left of node 1 and no higher on screen
                // (no faster) than node 1. With a single node only the grid clamp applies.
                if (m_CurrentNodeIndex == 0) {
                    if (m_lCoorNodes.Count > 1) {
                        if (m_lCoorNodes[1].X - 10 <= tempPoint.X) {
                            tempPoint.X = m_lCoorNodes[1].X - 10;
                        }
                        if (m_lCoorNodes[1].Y > tempPoint.Y) {
                            tempPoint.Y = m_lCoorNodes[1].Y;
                        }
                        m_lCoorNodes[m_CurrentNodeIndex] = tempPoint;
                    } else if (m_lCoorNodes.Count == 1) {
                        m_lCoorNodes[m_CurrentNodeIndex] = tempPoint;
                    }
                    m_lRealNodes[m_CurrentNodeIndex] = transCoorPointToRealPoint(tempPoint);
                    NodesChanged();
                } else if (m_CurrentNodeIndex == m_lCoorNodes.Count - 1) {
                    if (m_lCoorNodes.Count > 1) {
                        if (tempPoint.X > transRealPointToCoorPoint(new Point(70, 0)).X) {
                            tempPoint.X = transRealPointToCoorPoint(new Point(70, 0)).X;
                        }
                        if (m_lCoorNodes[m_lCoorNodes.Count - 2].X + 10 >= tempPoint.X) {
                            tempPoint.X = m_lCoorNodes[m_lCoorNodes.Count - 2].X + 10;
                        }
                        if (m_lCoorNodes[m_lCoorNodes.Count - 2].Y < tempPoint.Y) {
                            tempPoint.Y = m_lCoorNodes[m_lCoorNodes.Count - 2].Y;
                        }
                        m_lCoorNodes[m_CurrentNodeIndex] = tempPoint;
                    } else if (m_lCoorNodes.Count == 1) {
                        m_lCoorNodes[m_CurrentNodeIndex] = tempPoint;
                    }
                    // When m_lRealNodes is the bound FanCurve, this write also raises
                    // CollectionChanged, which rebuilds m_lCoorNodes from the same values.
                    m_lRealNodes[m_CurrentNodeIndex] = transCoorPointToRealPoint(tempPoint);
                    NodesChanged();
                } else {
                    if (m_lCoorNodes[m_CurrentNodeIndex - 1].X + 10 >= tempPoint.X) {
                        tempPoint.X = m_lCoorNodes[m_CurrentNodeIndex - 1].X + 10;
                    } else {
                        if (m_CurrentNodeIndex == m_lCoorNodes.Count - 2 && m_lCoorNodes[m_CurrentNodeIndex + 1].X <= tempPoint.X) {
                            tempPoint.X = m_lCoorNodes[m_CurrentNodeIndex + 1].X - 10;
                        } else if (m_lCoorNodes[m_CurrentNodeIndex + 1].X - 10 <= tempPoint.X) {
                            tempPoint.X = m_lCoorNodes[m_CurrentNodeIndex + 1].X - 10;
                        }
                    }
                    // Heights are measured upward from the grid bottom. A node lower than its left
                    // neighbour takes that neighbour's Y, and one higher than its right neighbour
                    // takes the right neighbour's Y, so its speed stays between the two.
                    if (m_iGridStartY + m_iGridHeight - m_lCoorNodes[m_CurrentNodeIndex - 1].Y > (m_iGridStartY + m_iGridHeight - tempPoint.Y)) {
                        tempPoint.Y = m_lCoorNodes[m_CurrentNodeIndex - 1].Y;
                    } else if (m_iGridStartY + m_iGridHeight - m_lCoorNodes[m_CurrentNodeIndex + 1].Y < (m_iGridStartY + m_iGridHeight - tempPoint.Y)) {
                        tempPoint.Y = m_lCoorNodes[m_CurrentNodeIndex + 1].Y;
                    }
                    m_lCoorNodes[m_CurrentNodeIndex] = tempPoint;
                    m_lRealNodes[m_CurrentNodeIndex] = transCoorPointToRealPoint(tempPoint);
                    NodesChanged();
                }
            }
            // Redraws on every move, even without a drag, so hover highlighting follows the mouse.
            this.InvalidateVisual();
        }

        /// <summary>
        /// Picks the first node within the hit square as the drag target; a click elsewhere leaves
        /// m_CurrentNodeIndex unchanged.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            e.Handled = true;
            Point mousePoint = e.GetPosition(this);
            for (int i = 0; i < m_lCoorNodes.Count; i++) {
                if (Math.Abs(mousePoint.X - m_lCoorNodes[i].X) <= m_iNodeRadius) {
                    if (Math.Abs(mousePoint.Y - m_lCoorNodes[i].Y) <= m_iNodeRadius) {
                        m_CurrentNodeIndex = i;
                        CaptureMouse();
                        break;
                    }
                }
            }
            this.InvalidateVisual();
        }

        /// <summary>
        /// Any left button release ends the drag.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            e.Handled = true;
            m_CurrentNodeIndex = -1;
            ReleaseMouseCapture();
            this.InvalidateVisual();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e) {
            base.OnLostMouseCapture(e);
            m_CurrentNodeIndex = -1;
            this.InvalidateVisual();
        }

        /// <summary>
        /// Returns a new list holding the current values.
        /// </summary>
        private List<Point> getTemperatureCorrespondsToFanSpeed() {
            return m_lRealNodes.ToList();
        }

        /// <summary>
        /// Copies the given points into m_lRealNodes. More than four points are replaced by the
        /// default curve; otherwise pixel positions are rebuilt. Null input returns before anything
        /// changes.
        /// </summary>
        private void setTemperatureCorrespondsToFanSpeed(IEnumerable<Point> datas) {
            if (datas == null) {
                return;
            }
            m_lRealNodes.Clear();
            foreach (Point point in datas) {
                m_lRealNodes.Add(point);
            }
            if (m_lRealNodes.Count() > 4) {
                resetNodes();
                return;
            }
            m_lCoorNodes.Clear();
            for (int i = 0; i < m_lRealNodes.Count; i++) {
                m_lCoorNodes.Add(transRealPointToCoorPoint(m_lRealNodes[i]));
            }
            this.InvalidateVisual();
        }

        /// <summary>
        /// Value points of the curve. The property binds two-way by default, and each new
        /// collection is taken over by TempMapFanLevelPropertyChangedCallback.
        /// </summary>
        public static readonly DependencyProperty FanCurveProperty =
            DependencyProperty.Register("FanCurve", typeof(ObservableCollection<Point>), typeof(MBFanCurveControl),
                new FrameworkPropertyMetadata(default(ObservableCollection<Point>),
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                        new PropertyChangedCallback(TempMapFanLevelPropertyChangedCallback)));

        /// <summary>
        /// When true, the curve is drawn from the nodes alone, without the fixed end points at
        /// (0,0) and (70,100).
        /// </summary>
        public static readonly DependencyProperty IsNVCurveProperty =
            DependencyProperty.Register("IsNVCurve", typeof(bool), typeof(MBFanCurveControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Operating point in value units (temperature, percent), drawn as an orange marker; it is
        /// not clamped to the grid.
        /// </summary>
        public static readonly DependencyProperty CurrentPointProperty =
            DependencyProperty.Register("CurrentPoint", typeof(Point), typeof(MBFanCurveControl),
                new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.AffectsRender));

        public ObservableCollection<Point> FanCurve {
            set { SetValue(FanCurveProperty, value); }
            get {
                return (ObservableCollection<Point>)GetValue(FanCurveProperty);
            }
        }

        /// <summary>
        /// Runs on any change to the bound collection and rebuilds all pixel positions from
        /// m_lRealNodes, which at that point is the same collection.
        /// </summary>
        void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e) {
            m_lCoorNodes.Clear();
            for (int i = 0; i < m_lRealNodes.Count; i++) {
                m_lCoorNodes.Add(transRealPointToCoorPoint(m_lRealNodes[i]));
            }
            this.InvalidateVisual();
        }
        public bool IsNVCurve {
            get {
                return (bool)GetValue(IsNVCurveProperty);
            }
            set {
                SetValue(IsNVCurveProperty, value);
            }
        }
        public Point CurrentPoint {
            get {
                return (Point)GetValue(CurrentPointProperty);
            }
            set {
                SetValue(CurrentPointProperty, value);
            }
        }

        /// <summary>
        /// Replaces the nodes with three defaults at (30,20), (50,50) and (80,90). When a FanCurve
        /// is bound, the clearing and adding happen on that collection.
        /// </summary>
        private void resetNodes() {
            m_lRealNodes.Clear();
            m_lRealNodes.Add(new Point(30, 20));
            m_lRealNodes.Add(new Point(50, 50));
            m_lRealNodes.Add(new Point(80, 90));

            m_lCoorNodes.Clear();
            m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(30, 20)));
            m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(50, 50)));
            m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(80, 90)));

            this.InvalidateVisual();
        }
        /// <summary>
        /// Draws, in order: the background, the grid with axis labels, the curve, the node circles,
        /// the hovered node's values and the CurrentPoint marker. Later drawing lies on top.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext) {
            DrawingContext dc = drawingContext;

            dc.DrawRectangle(this.Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));

            //Left start
            Point leftStartPoint = transRealPointToCoorPoint(new Point(100, 0));
            int currentLeftStartPointXNew = (int)leftStartPoint.X;
            leftStartPoint = transRealPointToCoorPoint(new Point(0, 0));
            int currentXNew = (int)leftStartPoint.X;
            leftStartPoint = transRealPointToCoorPoint(new Point(0, 0));
            int currentYNew = (int)leftStartPoint.Y;
            leftStartPoint = transRealPointToCoorPoint(new Point(0, 20));
            int currentYNew20 = (int)leftStartPoint.Y;
            //Left end

            int currentLeftValue = 0;

            SolidColorBrush fontColorBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            SolidColorBrush diagonalColorBrush = new SolidColorBrush(Color.FromArgb(50, 255, 255, 255));
            double fontEmSize = 11;
            double diagonalThickness = 1;
            Pen diagonalPen = new Pen(diagonalColorBrush, diagonalThickness);
            Typeface fontTypeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            // Eleven steps give labels 0 to 100 in tens and a grid line at each block. The 0 label
            // appears only below the horizontal axis, not on the left.
            for (int i = 0; i <= 10; i++) {
                FormattedText leftText = new FormattedText(currentLeftValue.ToString(),
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, fontTypeface, fontEmSize, fontColorBrush);
                if (currentLeftValue != 0) {
                    dc.DrawText(new FormattedText(currentLeftValue.ToString(),
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, fontTypeface, fontEmSize, fontColorBrush),
                    new Point(0, m_iGridStartY + m_iGridHeight - (i * m_iGridBlockHeight) - 5));
                }

                dc.DrawText(leftText, new Point(m_iGridStartX + i * m_iGridBlockWidth - (m_iGridBlockWidth / 2) + 10, m_iGridStartY + m_iGridHeight + 10));

                dc.DrawLine(diagonalPen, new Point(m_iGridStartX, m_iGridStartY + m_iGridHeight - (i * m_iGridBlockHeight))
               , new Point(m_iGridStartX + m_iGridWidth, m_iGridStartY + m_iGridHeight - (i * m_iGridBlockHeight)));
                dc.DrawLine(diagonalPen, new Point(m_iGridStartX + i * m_iGridBlockWidth, m_iGridStartY + m_iGridHeight)
                    , new Point(m_iGridStartX + i * m_iGridBlockWidth, m_iGridStartY));
                currentLeftValue += 10;
            }
            // Solid white axis lines run along the left and bottom edges of the grid.
            diagonalPen = new Pen(new SolidColorBrush(Colors.White), diagonalThickness);
            dc.DrawLine(diagonalPen, new Point(m_iGridStartX, m_iGridStartY)
                , new Point(m_iGridStartX, m_iGridStartY + m_iGridHeight));
            dc.DrawLine(diagonalPen, new Point(m_iGridStartX, m_iGridStartY + m_iGridHeight)
                , new Point(m_iGridStartX + m_iGridWidth, m_iGridStartY + m_iGridHeight));

            List<Point> CorrdinateList = new List<Point>();
            List<Point> PointList = new List<Point>();
            var tempMouseOverNodeIndex = m_MouseOverNodeIndex;
            var tempCurNodeIndex = m_CurrentNodeIndex;
            // Outside NV mode the nodes are framed by the fixed points (0,0) and (70,100) in both
            // the pixel and value lists. Hover and drag indices are therefore shifted by one to
            // match these lists; for example, m_MouseOverNodeIndex 0 becomes 1.
            if (!IsNVCurve) {
                CorrdinateList.Add(transRealPointToCoorPoint(new Point(0, 0)));
                if (m_lCoorNodes != null) {
                    CorrdinateList.AddRange(m_lCoorNodes);
                }
                CorrdinateList.Add(transRealPointToCoorPoint(new Point(70, 100)));
                PointList.Add(new Point(0, 0));
                if (m_lRealNodes != null) {
                    PointList.AddRange(m_lRealNodes);
                }
                PointList.Add(new Point(70, 100));
                tempMouseOverNodeIndex = m_MouseOverNodeIndex >= 0 ? m_MouseOverNodeIndex + 1 : m_MouseOverNodeIndex;
                tempCurNodeIndex = m_CurrentNodeIndex >= 0 ? m_CurrentNodeIndex + 1 : m_CurrentNodeIndex;
            }
            else {
                if (m_lCoorNodes != null) {
                    CorrdinateList.AddRange(m_lCoorNodes);
                }
                if (m_lRealNodes != null) {
                    PointList.AddRange(m_lRealNodes);
                }
            }


            diagonalPen = new Pen(new SolidColorBrush(Colors.White), diagonalThickness);
            // Segments join consecutive entries, except the first and last. The first is
            // horizontal at the second entry's height, starting from the first entry's X, and the
            // last is routed through the top edge.
            for (int i = 0; i < CorrdinateList.Count - 1; i++) {
                if (i == 0) {
                    dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), diagonalThickness),
                        new Point(CorrdinateList[i].X, CorrdinateList[i + 1].Y),
                        CorrdinateList[i + 1]);
                } else if (i == CorrdinateList.Count - 2) {
                    // If the second-to-last point is at 70 degrees or beyond, the curve climbs
                    // straight up at its temperature to 100% and runs to (100,100). Otherwise it
                    // runs flat at that point's speed to the last entry's X, climbs at 70 degrees
                    // to 100% and runs on to (100,100). Here PointList[PointList.Count - 2] is the
                    // same entry as PointList[i].
                    if (PointList[PointList.Count - 2].X >= 70) {
                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), diagonalThickness),
                       CorrdinateList[i],
                       transRealPointToCoorPoint(new Point(PointList[i].X, 100)));

                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), diagonalThickness),
                         transRealPointToCoorPoint(new Point(PointList[i].X, 100)),
                         transRealPointToCoorPoint(new Point(100, 100)));
                    } else {
                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), diagonalThickness),
                         transRealPointToCoorPoint(new Point(70, PointList[i].Y)),
                         transRealPointToCoorPoint(new Point(70, 100)));

                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), diagonalThickness),
                         transRealPointToCoorPoint(new Point(70, 100)),
                         transRealPointToCoorPoint(new Point(100, 100)));

                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), diagonalThickness),
                        CorrdinateList[i],
                        new Point(CorrdinateList[i + 1].X, CorrdinateList[i].Y));
                    }
                } else {
                    dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), diagonalThickness),
                        CorrdinateList[i],
                        CorrdinateList[i + 1]);
                }
            }

            FormattedText leftCornerText = new FormattedText("PWM (%)",
                 System.Globalization.CultureInfo.CurrentCulture,
                 FlowDirection.LeftToRight, fontTypeface, fontEmSize, fontColorBrush);
            FormattedText rightBottomText = new FormattedText("(°C)",
                  System.Globalization.CultureInfo.CurrentCulture,
                  FlowDirection.LeftToRight, fontTypeface, fontEmSize, fontColorBrush);
            dc.DrawText(leftCornerText, new Point(-5, m_iGridStartY - 25));
            dc.DrawText(rightBottomText, new Point(m_iGridStartX + m_iGridWidth + 25, m_iGridStartY + m_iGridHeight + 9));
            // The first and last entries never get a circle. The others are drawn plain, hovered
            // (one pixel larger) or dragged (two larger). While a node is dragged, a hovered node
            // is drawn plain.
            for (int i = 0; i < CorrdinateList.Count; i++) {
                if (i != 0 && i != CorrdinateList.Count - 1) {
                    if (i != tempCurNodeIndex && i != tempMouseOverNodeIndex) {
                        SolidColorBrush fillColor = new SolidColorBrush(Color.FromArgb(255, 218, 43, 46));
                        Pen colorBorder = new Pen(new SolidColorBrush(Color.FromArgb(150, 255, 255, 255)), 1.5);
                        dc.DrawEllipse(fillColor, colorBorder, new Point(CorrdinateList[i].X, CorrdinateList[i].Y), m_iNodeRadius, m_iNodeRadius);
                    } else if (i != tempCurNodeIndex && i == tempMouseOverNodeIndex) {
                        if (tempCurNodeIndex < 0) {
                            SolidColorBrush fillColor = new SolidColorBrush(Color.FromArgb(200, 255, 37, 79));
                            Pen colorBorder = new Pen(new SolidColorBrush(Color.FromArgb(200, 255, 255, 255)), 1.5);
                            dc.DrawEllipse(fillColor, colorBorder, new Point(CorrdinateList[i].X, CorrdinateList[i].Y), m_iNodeRadius + 1, m_iNodeRadius + 1);
                        } else {
                            SolidColorBrush fillColor = new SolidColorBrush(Color.FromArgb(255, 218, 43, 46));
                            Pen colorBorder = new Pen(new SolidColorBrush(Color.FromArgb(150, 255, 255, 255)), 1.5);
                            dc.DrawEllipse(fillColor, colorBorder, new Point(CorrdinateList[i].X, CorrdinateList[i].Y), m_iNodeRadius, m_iNodeRadius);
                        }
                    } else if (i == tempCurNodeIndex) {
                        SolidColorBrush fillColor = new SolidColorBrush(Color.FromArgb(200, 255, 37, 79));
                        Pen colorBorder = new Pen(new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)), 1.5);
                        dc.DrawEllipse(fillColor, colorBorder, new Point(CorrdinateList[i].X, CorrdinateList[i].Y), m_iNodeRadius + 2, m_iNodeRadius + 2);
                    }
                }
            }

            #region MouseOver 绘制数值文本


            // Shows the hovered entry's temperature and percentage, rounded to whole numbers,
            // above it. The cursor is set on this control only, so other controls keep their own
            // cursors.
            if (tempMouseOverNodeIndex >= 0) {
                if (Cursor != Cursors.Hand) {
                    Cursor = Cursors.Hand;
                }
                Pen textDrawingPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)), diagonalThickness);

                double tempValue = PointList[tempMouseOverNodeIndex].X;
                FormattedText firstText = new FormattedText(tempValue.ToString("F0") + "℃",
                   System.Globalization.CultureInfo.CurrentCulture,
                   FlowDirection.LeftToRight, fontTypeface, fontEmSize, fontColorBrush);
                tempValue = PointList[tempMouseOverNodeIndex].Y;
                FormattedText secondText = new FormattedText(tempValue.ToString("F0") + "%",
                  System.Globalization.CultureInfo.CurrentCulture,
                  FlowDirection.LeftToRight, fontTypeface, fontEmSize, fontColorBrush);

                dc.DrawText(firstText, new Point(CorrdinateList[tempMouseOverNodeIndex].X - 2.0 * m_iNodeRadius, CorrdinateList[tempMouseOverNodeIndex].Y - m_iNodeRadius - 30));
                dc.DrawText(secondText, new Point(CorrdinateList[tempMouseOverNodeIndex].X - 2.0 * m_iNodeRadius, CorrdinateList[tempMouseOverNodeIndex].Y - m_iNodeRadius - 15));
            } else {
                if (Cursor != Cursors.Arrow) {
                    Cursor = Cursors.Arrow;
                }
            }
            #endregion


            #region 当前位置

            // The marker is drawn last, so it stays visible over the nodes and the curve.
            Pen currentPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 255, 140, 0)), diagonalThickness);
            var currentPoint = transRealPointToCoorPoint(this.CurrentPoint);

            SolidColorBrush currentFillColor = new SolidColorBrush(Color.FromArgb(255, 255, 140, 0));
            Pen currentColorBorder = new Pen(new SolidColorBrush(Color.FromArgb(200, 255, 255, 255)), 1.5);
            dc.DrawEllipse(currentFillColor, currentColorBorder, currentPoint, m_iNodeRadius + 1, m_iNodeRadius + 1);


            #endregion


            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Fits a square grid: each block side is a tenth of the space left after the margins, and
        /// the smaller of width and height wins. Example: a 257 by 245 constraint gives
        /// (257-22-15)/10=22 and (245-20-5)/10=22, a 220-pixel grid at origin (22,35).
        /// Convert.ToInt32 rounds to nearest rather than truncating.
        /// </summary>
        protected override Size MeasureOverride(Size constraint) {
            int leftControl = 22;
            int topControl = 20;
            if (!double.IsInfinity(constraint.Width)) {
                m_iGridBlockWidth = Convert.ToInt32((constraint.Width - leftControl - 15) / 10);
            }
            if (!double.IsInfinity(constraint.Height)) {
                m_iGridBlockHeight = Convert.ToInt32((constraint.Height - topControl - 5) / 10);
            }
            if (m_iGridBlockWidth > m_iGridBlockHeight) {
                m_iGridBlockWidth = m_iGridBlockHeight;
            }
            if (m_iGridBlockWidth < m_iGridBlockHeight) {
                m_iGridBlockHeight = m_iGridBlockWidth;
            }
            m_iGridWidth = m_iGridBlockWidth * 10;
            m_iGridHeight = m_iGridBlockHeight * 10;
            m_iGridStartX = leftControl;
            m_iGridStartY = 20 + 15;

            #region Nodes
            // Pixel positions depend on the grid just computed, so they are rebuilt here from the
            // values.
            m_lCoorNodes.Clear();
            for (int i = 0; i < m_lRealNodes.Count; i++) {
                m_lCoorNodes.Add(transRealPointToCoorPoint(m_lRealNodes[i]));
            }
            #endregion

            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// Passes m_lRealNodes as the event's Nodes, and does nothing when no handler is attached.
        /// </summary>
        private void NodesChanged() {
            if (MBFanCurveChangedEvent != null) {
                MBFanCurveChangedEvent(this, new FanCurveEventArgs { Nodes = m_lRealNodes });
            }
        }

        /// <summary>
        /// Takes the new collection as m_lRealNodes. An empty collection, or one with more than
        /// four points, is replaced by the defaults; otherwise pixel positions are rebuilt. A null
        /// value returns before anything changes. The change handler moves from the old collection
        /// to the new one only after the reset, so the reset's edits don't raise it.
        /// </summary>
        private static void TempMapFanLevelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is MBFanCurveControl control) {
                if (e.NewValue == null) return;
                control.m_lRealNodes = control.FanCurve;
                if (control.m_lRealNodes.Count > 4 || control.m_lRealNodes.Count <= 0) {
                    control.resetNodes();
                } else {
                    control.m_lCoorNodes.Clear();
                    foreach (var item in control.m_lRealNodes) {
                        control.m_lCoorNodes.Add(control.transRealPointToCoorPoint(item));
                    }
                }
                if (e.OldValue is ObservableCollection<Point> oldPoints) {
                    oldPoints.CollectionChanged -= control.NotifyCollectionChangedEventHandler;
                }
                if (e.NewValue is ObservableCollection<Point> newPoints) {
                    newPoints.CollectionChanged += control.NotifyCollectionChangedEventHandler;
                }
            }
        }
    }
}
