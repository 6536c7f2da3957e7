/*
 * Draws an editable fan curve of 21 nodes, temperature 0 to 100 °C in steps of 5 against PWM
 * percent, and lets the user drag nodes only vertically. Each node is held twice: m_lRealNodes in
 * 0..100 units and m_lCoorNodes in pixels, with the pixel list rebuilt from the real list whenever
 * the grid is measured, the curve is reset, the bound collection changes or a drag moves a node.
 * The mouse handlers hit-test the pixel list, change the real list through AdjustNeighbors or
 * AdjustAll, and report the result through NoteBookCurveChangedEvent. OnRender only reads both
 * lists, and until MeasureOverride runs the grid keeps its default 200 by 100 pixel size at origin
 * 0,0.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using evreNia.Notebook.Contracts;

namespace torveNex.App.Controls
{
    public class PowerSupplyFanCurveControl : Control
    {
        /// <summary>
        /// 0..20 -> 0..100, 步长5; PWM Y 轴与 NB 侧 0..100 一一对应
        /// </summary>
        private const int CurvePointCount = 21;
        /// <summary>
        /// With 21 nodes the last temperature is 20 * 5 = 100, so the X axis always spans 0..100.
        /// </summary>
        private const int TempStep = 5;

        /// <summary>
        /// Assigning a collection runs TempMapFanLevelPropertyChangedCallback, which rebuilds the
        /// nodes from it and subscribes to its CollectionChanged; AffectsRender makes the control
        /// redraw.
        /// </summary>
        public static readonly DependencyProperty FanCurveProperty = DependencyProperty.Register("FanCurve", typeof(ObservableCollection<FanCurvePoint>), typeof(PowerSupplyFanCurveControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TempMapFanLevelPropertyChangedCallback));
        public static readonly DependencyProperty CurrentPointProperty = DependencyProperty.Register("CurrentPoint", typeof(FanCurvePoint), typeof(PowerSupplyFanCurveControl), new FrameworkPropertyMetadata(new FanCurvePoint(0, 0), FrameworkPropertyMetadataOptions.AffectsRender));

        public ObservableCollection<FanCurvePoint> FanCurve
        {
            get { return (ObservableCollection<FanCurvePoint>)GetValue(FanCurveProperty); }
            set { SetValue(FanCurveProperty, value); }
        }

        public FanCurvePoint CurrentPoint
        {
            get { return (FanCurvePoint)GetValue(CurrentPointProperty); }
            set { SetValue(CurrentPointProperty, value); }
        }

        /// <summary>
        /// Raised only through NodesChanged during a drag in OnMouseMove; ResetNodes and changes to
        /// the bound collection do not raise it.
        /// </summary>
        public event NoteBookCurveChangedDelegate NoteBookCurveChangedEvent;

        /// <summary>
        /// Grid origin in pixels, set to 22,35 by MeasureOverride; the size fields below are
        /// likewise overwritten there from the layout constraint.
        /// </summary>
        private int m_iGridStartX;
        private int m_iGridStartY;
        private int m_iGridWidth = 200;
        private int m_iGridHeight = 100;
        private int m_iGridBlockWidth = 10;
        private int m_iGridBlockHeight = 10;
        /// <summary>
        /// Half-size of the square hit box around a node and the radius of its drawn circle.
        /// </summary>
        private int m_iNodeRadius = 6;
        /// <summary>
        /// Pixel positions, index for index the same nodes as m_lRealNodes; hit tests and node
        /// circles use this list, so it must be rebuilt after every change to the real list.
        /// </summary>
        private List<Point> m_lCoorNodes = new List<Point>();
        /// <summary>
        /// Node values: X is temperature in °C and Y is PWM percent, both 0..100.
        /// </summary>
        private ObservableCollection<Point> m_lRealNodes = new ObservableCollection<Point>();
        private List<Point> m_lOldRealNodes = new List<Point>();
        /// <summary>
        /// Index of the node being dragged, or -1 when none; set on left button down and cleared on
        /// button up, on lost capture, or by a move that finds the button already released.
        /// </summary>
        private int m_CurrentNodeIndex = -1;
        /// <summary>
        /// Index of the node under the cursor, or -1; recomputed on every mouse move and read by
        /// the painter for highlight, cursor and value labels.
        /// </summary>
        private int m_MouseOverNodeIndex = -1;

        #region 静态画笔画刷 Freeze

        /// <summary>
        /// Static resources shared by all instances; freezing them makes them unmodifiable, so WPF
        /// does not track changes on them.
        /// </summary>
        private static readonly Typeface _typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        private static readonly SolidColorBrush _fontBrush = CreateFrozenBrush(Colors.White);
        private static readonly Pen _gridPen = CreateFrozenPen(Color.FromRgb(0xA1, 0xA1, 0xA1), 1);
        private static readonly SolidColorBrush _rectFillBrush = CreateFrozenBrush(Color.FromArgb(0x4D, 0xDA, 0x1C, 0x2E));
        private static readonly Pen _rectStrokePen = CreateFrozenPen(Color.FromRgb(0xDA, 0x1C, 0x2E), 1);
        private static readonly Color _curveLineColor = Color.FromRgb(0xDA, 0x2B, 0x2E);
        private static readonly Pen _curvePen = CreateFrozenPen(_curveLineColor, 2);
        private static readonly SolidColorBrush _nodeNormalBrush = CreateFrozenBrush(_curveLineColor);
        private static readonly Pen _nodeNormalPen = CreateFrozenPen(Color.FromArgb(150, 255, 255, 255), 1.5);
        private static readonly SolidColorBrush _nodeActiveBrush = CreateFrozenBrush(Color.FromArgb(200, 255, 37, 79));
        private static readonly Pen _nodeMouseOverPen = CreateFrozenPen(Color.FromArgb(200, 255, 255, 255), 1.5);
        private static readonly Pen _nodeSelectedPen = CreateFrozenPen(Colors.White, 1.5);

        /// <summary>动态曲线点画笔（橙色，区别于固定节点）</summary>
        private static readonly SolidColorBrush _dynamicPointBrush = CreateFrozenBrush(Color.FromRgb(0xFF, 0x8C, 0x00));

        /// <summary>
        /// Returns a frozen solid brush of the given color.
        /// </summary>
        private static SolidColorBrush CreateFrozenBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// The pen's own brush is frozen first, then the pen, so the whole pen is unmodifiable.
        /// </summary>
        private static Pen CreateFrozenPen(Color color, double thickness)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            var pen = new Pen(brush, thickness);
            pen.Freeze();
            return pen;
        }

        #endregion

        /// <summary>
        /// Maps a pixel position to 0..100 units, flipping Y because screen Y grows downward; with
        /// start 22,35 and a 200 by 100 grid, pixel 122,85 gives 50,50.
        /// </summary>
        private Point transCoorPointToRealPoint(Point coorPoint)
        {
            return new Point
            {
                X = (coorPoint.X - m_iGridStartX) / m_iGridWidth * 100,
                Y = (m_iGridStartY + m_iGridHeight - coorPoint.Y) / m_iGridHeight * 100
            };
        }

        /// <summary>
        /// Inverse of transCoorPointToRealPoint; with the same grid, real point 50,50 maps back to
        /// pixel 122,85, and Y 100 lands on the top grid line at m_iGridStartY.
        /// </summary>
        private Point transRealPointToCoorPoint(Point realPoint)
        {
            return new Point
            {
                X = realPoint.X / 100 * m_iGridWidth + m_iGridStartX,
                Y = m_iGridStartY + m_iGridHeight - realPoint.Y / 100 * m_iGridHeight
            };
        }

        /// <summary>节点期望横坐标（温度）：index 0..20 对应 0..100℃，步长 5</summary>
        private static double GetExpectedX(int index)
        {
            // Index 3 gives 15 °C; an index above 20 is capped, so index 25 still gives 100.
            return Math.Min(index, CurvePointCount - 1) * TempStep;
        }

        /// <summary>节点允许的 Y 最小值（PWM 下限，NB 侧 0..100 与温度轴一一对应）</summary>
        private static double GetMinY(int index)
        {
            // Lower PWM bound for a node index; every path that writes a node Y clamps it into the
            // range GetMinY(i) to 100.
            return evreNia.Contracts.PowerSupply.PowerSupplyFanCurveDefaults.GetMinSpeedPercent(index);
        }



        /// <summary>强制所有节点横坐标为固定温度，并按节点下限 Y 约束</summary>
        private void EnforceFixedTemperature()
        {
            // The temperature comes from the position in the list, not the stored X, so the list
            // order fixes each node's temperature.
            for (int i = 0; i < m_lRealNodes.Count; i++)
            {
                double xType = GetExpectedX(i);
                double yType = Math.Max(GetMinY(i), Math.Min(100, m_lRealNodes[i].Y));
                m_lRealNodes[i] = new Point(xType, yType);
            }
        }

        /// <summary>整体平移所有节点：将差值 deltaY 加到所有节点上</summary>
        private void AdjustAll(double deltaY)
        {
            // Example: with delta +10, nodes at 30 and 40 move to 40 and 50, and a node at 95 is
            // clamped to 100.
            int n = m_lRealNodes.Count;
            for (int i = 0; i < n; i++)
            {
                double newY = Math.Max(GetMinY(i), Math.Min(100, m_lRealNodes[i].Y + deltaY));
                m_lRealNodes[i] = new Point(m_lRealNodes[i].X, newY);
            }
            // Runs again after the monotonic pass below.
            EnforceFixedTemperature();
            // 保持单调不减
            for (int i = 1; i < n; i++)
            {
                // Forward pass: any node below its predecessor is raised to the predecessor's
                // value, so the curve never drops as temperature rises.
                if (m_lRealNodes[i].Y < m_lRealNodes[i - 1].Y)
                    m_lRealNodes[i] = new Point(m_lRealNodes[i].X, m_lRealNodes[i - 1].Y);
            }
            EnforceFixedTemperature();
        }

        /// <summary>移动前后相关联节点</summary>
        private void AdjustNeighbors(int index, double curYVal)
        {
            // 后续相关联节点 - 保持单调不减，且满足节点下限 Y
            if (index < m_lRealNodes.Count - 1)
            {
                // Example: node 5 dragged to 60; node 6 at 40 is raised to the larger of 60 and
                // its own minimum, and the loop stops at the first later node already at or above
                // the running value.
                for (int i = index + 1; i < m_lRealNodes.Count; i++)
                {
                    Point vCur = m_lRealNodes[i];
                    double minYVal = Math.Max(curYVal, GetMinY(i));
                    if (vCur.Y >= minYVal) break;
                    vCur.Y = minYVal;
                    m_lRealNodes[i] = new Point(vCur.X, vCur.Y);
                    curYVal = vCur.Y;
                }
            }

            // 之前相关联节点 - 保持单调不减，且满足节点下限 Y
            if (index > 0)
            {
                // Earlier nodes above the running value are lowered to it, but not below their own
                // minimum; the loop stops at the first node already at or below it.
                for (int i = index - 1; i >= 0; --i)
                {
                    Point vCur = m_lRealNodes[i];
                    if (vCur.Y <= curYVal) break;
                    vCur.Y = Math.Max(curYVal, GetMinY(i));
                    m_lRealNodes[i] = new Point(vCur.X, vCur.Y);
                    curYVal = vCur.Y;
                }
            }
            EnforceFixedTemperature();
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // 禁用双击，避免触发任何默认行为或添加节点
            return;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Marked handled so the move does not bubble on to parent elements.
            e.Handled = true;
            base.OnMouseMove(e);

            Point ptCur = e.GetPosition(this);

            // 悬停检测
            m_MouseOverNodeIndex = -1;
            // Square hit box of plus or minus m_iNodeRadius pixels; the first match wins, so
            // overlapping nodes resolve to the lower index.
            for (int i = 0; i < m_lCoorNodes.Count; ++i)
            {
                if (Math.Abs(ptCur.X - m_lCoorNodes[i].X) <= m_iNodeRadius && Math.Abs(ptCur.Y - m_lCoorNodes[i].Y) <= m_iNodeRadius)
                {
                    m_MouseOverNodeIndex = i;
                    break;
                }
            }

            // 如果鼠标按钮已释放但我们仍在拖拽模式，重置状态（防止状态残留）
            if (m_CurrentNodeIndex >= 0 && e.LeftButton != MouseButtonState.Pressed)
            {
                m_CurrentNodeIndex = -1;

                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }

                InvalidateVisual();
                return;
            }

            // 拖拽节点：温度轴固定（横坐标不变），仅纵轴 PWM 可调
            if (m_CurrentNodeIndex >= 0)
            {
                // A cursor above the grid yields Y over 100 and one below it a value under the
                // minimum; both are clamped, so the node stops at the grid edge or its floor.
                Point ptRealCur = transCoorPointToRealPoint(ptCur);
                double xType = GetExpectedX(m_CurrentNodeIndex);
                double yType = Math.Max(GetMinY(m_CurrentNodeIndex), Math.Min(100, ptRealCur.Y));

                // Shift（Win下）切换全局调模式
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    // The delta is measured from the dragged node's stored Y, so every node moves
                    // by the same amount the dragged one would, before clamping and the monotonic
                    // pass.
                    double deltaY = yType - m_lRealNodes[m_CurrentNodeIndex].Y;
                    AdjustAll(deltaY);
                    // 更新所有坐标点
                    for (int i = 0; i < m_lCoorNodes.Count; i++)
                    {
                        // The pixel list is rebuilt because AdjustAll may have moved every node.
                        m_lCoorNodes[i] = transRealPointToCoorPoint(m_lRealNodes[i]);
                    }
                    NodesChanged();
                }
                else
                {
                    // 移动自身节点（横坐标固定）
                    m_lRealNodes[m_CurrentNodeIndex] = new Point(xType, yType);
                    // 移动前后影响节点
                    AdjustNeighbors(m_CurrentNodeIndex, yType);
                    // 更新所有坐标点
                    for (int i = 0; i < m_lCoorNodes.Count; i++)
                    {
                        // Rebuilt in full because AdjustNeighbors can move nodes on both sides of
                        // the dragged one.
                        m_lCoorNodes[i] = transRealPointToCoorPoint(m_lRealNodes[i]);
                    }
                    NodesChanged();
                }
            }

            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            Point ptCur = e.GetPosition(this);

            // Only a press inside a node's hit box starts a drag; capturing the mouse keeps move
            // and up events coming while the cursor leaves the control.
            for (int i = 0; i < m_lCoorNodes.Count; ++i)
            {
                if (Math.Abs(ptCur.X - m_lCoorNodes[i].X) <= m_iNodeRadius && Math.Abs(ptCur.Y - m_lCoorNodes[i].Y) <= m_iNodeRadius)
                {
                    m_CurrentNodeIndex = i;
                    CaptureMouse();
                    break;
                }
            }

            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Releasing capture also raises OnLostMouseCapture, which clears the drag state a
            // second time.
            e.Handled = true;
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }

            m_CurrentNodeIndex = -1;
            InvalidateVisual();
        }

        /// <summary>
        /// Clears the drag when mouse capture ends by any route, not only a button release.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            m_CurrentNodeIndex = -1;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The custom drawing is issued before the base call.
            Painter(drawingContext);
            base.OnRender(drawingContext);
        }

        private void Painter(DrawingContext painter)
        {
            // 设置背景
            painter.DrawRectangle(this.Background, null, new Rect(0, 0, ActualWidth, ActualHeight));

            // Draws 21 vertical lines, one per block, and 11 horizontal lines only while i is 10
            // or less, along with the axis labels.
            for (int i = 0; i <= 20; i++)
            {
                if (i <= 10)
                {
                    painter.DrawLine(_gridPen, new Point(m_iGridStartX, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight), new 
                        Point(m_iGridStartX + m_iGridWidth, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight));
                    if (i > 0 && i % 1 == 0)
                    {
                        // Y label: i = 3 prints 30 beside the third line up, since 10 blocks span
                        // 0..100 percent.
                        int iValue = i * 10;
                        FormattedText text = new FormattedText(iValue.ToString(), System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight, _typeface, 11, _fontBrush);
                        painter.DrawText(text, new Point(0, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight - text.Height / 2));
                    }
                }

                painter.DrawLine(_gridPen, new Point(m_iGridStartX + i * m_iGridBlockWidth, m_iGridStartY + m_iGridHeight),
                    new Point(m_iGridStartX + i * m_iGridBlockWidth, m_iGridStartY));
                if (i % 2 == 0)
                {
                    // X labels on even lines only: i = 4 prints 20 at four blocks in, which
                    // matches 20 °C because 20 blocks span 100 degrees.
                    int iValue = i * 5;
                    FormattedText text = new FormattedText(iValue.ToString(), System.Globalization.CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight, _typeface, 11, _fontBrush);
                    painter.DrawText(text, new Point(m_iGridStartX + i * m_iGridBlockWidth - text.Width / 2 ,
                        m_iGridStartY + m_iGridHeight + 10));
                }

            }


            // 绘制节点间的曲线
            if (m_lCoorNodes == null || m_lRealNodes == null || m_lRealNodes.Count == 0) return;
            // The lists and indexes are copied once so the drawing below works from one consistent
            // set of values.
            var localCoor = m_lCoorNodes.ToList(); // 创建副本避免集合修改异常
            var localReal = m_lRealNodes.ToList();
            int mouseOverIdx = m_MouseOverNodeIndex;
            int currentIdx = m_CurrentNodeIndex;

            // The curve is converted from the real values at draw time, while the node circles use
            // the stored pixel list.
            var prev = localReal.FirstOrDefault();
            var px1 = transRealPointToCoorPoint(prev);
            for (int i = 1; i < localReal.Count; ++i)
            {
                var curT = localReal[i];
                var px2 = transRealPointToCoorPoint(curT);
                painter.DrawLine(_curvePen, px1, px2);
                px1 = px2;
            }

            // 轴标题（静态画笔）
            FormattedText yTitle = new FormattedText("PWM (%)", System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, _typeface, 11, _fontBrush);
            FormattedText xTitle = new FormattedText("(°C)", System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, _typeface, 11, _fontBrush);
            painter.DrawText(yTitle, new Point(-5, m_iGridStartY - 25));
            painter.DrawText(xTitle, new Point(m_iGridStartX + m_iGridWidth + 25, m_iGridStartY + m_iGridHeight + 9));

            // 绘制节点
            for (int i = 0; i < localCoor.Count; ++i)
            {
                // A dragged node is drawn larger with a white outline; a hovered node is
                // highlighted only when no drag is in progress.
                bool isSelected = (i == currentIdx);
                bool isOver = (i == mouseOverIdx);

                if (!isSelected && !isOver)
                {
                    painter.DrawEllipse(_nodeNormalBrush, _nodeNormalPen, new Point(localCoor[i].X, localCoor[i].Y), m_iNodeRadius, m_iNodeRadius);
                }
                else if (!isSelected && isOver)
                {
                    // While a node is being dragged, another node under the cursor gets no
                    // highlight.
                    if (currentIdx < 0)
                    {
                        painter.DrawEllipse(_nodeActiveBrush, _nodeMouseOverPen, new Point(localCoor[i].X, localCoor[i].Y), m_iNodeRadius + 1, m_iNodeRadius + 1);
                    }
                    else
                    {
                        painter.DrawEllipse(_nodeNormalBrush, _nodeNormalPen, new Point(localCoor[i].X, localCoor[i].Y), m_iNodeRadius, m_iNodeRadius);
                    }
                }
                else if (isSelected)
                {
                    painter.DrawEllipse(_nodeActiveBrush, _nodeSelectedPen, new Point(localCoor[i].X, localCoor[i].Y), m_iNodeRadius + 2, m_iNodeRadius + 2);
                }
            }

            // The hovered index comes from the pixel list and is used to index the real list, so
            // both lists must stay the same length.
            if (mouseOverIdx >= 0)
            {
                // The cursor is set on this control only, so other controls keep their own
                // cursors.
                if (Cursor != Cursors.Hand)
                {
                    Cursor = Cursors.Hand;
                }

                // F0 rounds to whole numbers, so 37.6 shows as 38; the temperature label sits 30
                // pixels and the PWM label 15 pixels above the node.
                FormattedText contentTemp = new FormattedText(localReal[mouseOverIdx].X.ToString("F0") + "℃", System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, _typeface, 11, _fontBrush);
                FormattedText contentYVal = new FormattedText(localReal[mouseOverIdx].Y.ToString("F0") + "%", System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, _typeface, 11, _fontBrush);

                painter.DrawText(contentTemp, new Point(localCoor[mouseOverIdx].X - (2 * m_iNodeRadius), localCoor[mouseOverIdx].Y - m_iNodeRadius - 30));
                painter.DrawText(contentYVal, new Point(localCoor[mouseOverIdx].X - (2 * m_iNodeRadius), localCoor[mouseOverIdx].Y - m_iNodeRadius - 15));
            }
            else
            {
                if (Cursor != Cursors.Arrow)
                {
                    Cursor = Cursors.Arrow;
                }
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Example: a width constraint of 462 gives blocks of (462 - 22 - 20) / 20 = 21 pixels
            // and a 420 pixel grid; a height of 280 gives (280 - 20 - 30) / 10 = 23 and a 230
            // pixel grid.
            int dbXWidth = 22;
            int dbYHeight = 20;
            if (!double.IsInfinity(constraint.Width))
                m_iGridBlockWidth = Convert.ToInt32((constraint.Width - dbXWidth - 20) / (20));
            if (!double.IsInfinity(constraint.Height))
                m_iGridBlockHeight = Convert.ToInt32((constraint.Height - dbYHeight - 30) / (10));
            m_iGridWidth = m_iGridBlockWidth * 20;
            m_iGridHeight = m_iGridBlockHeight * 10;
            m_iGridStartX = dbXWidth;
            m_iGridStartY = 35;

            // Pixel positions depend on the grid just computed, so they are recomputed here.
            m_lCoorNodes.Clear();
            // 节点坐标转换
            for (int i = 0; i < m_lRealNodes.Count; ++i)
            {
                var coorPoint = transRealPointToCoorPoint(m_lRealNodes[i]);
                m_lCoorNodes.Add(coorPoint);
            }

            return base.MeasureOverride(constraint);
        }

        /// <summary>对外提供通知事件</summary>
        void NodesChanged()
        {
            // Sends the current node list to subscribers; nothing is sent when no handler is
            // attached.
            if (NoteBookCurveChangedEvent != null)
                NoteBookCurveChangedEvent(this, new NoteBookFanCurveEventArgs() { Nodes = m_lRealNodes });
        }

        /// <summary>
        /// 重置点（0..20 → 0..100, 步长5）；pts 须为 21 个点，否则使用默认曲线
        /// </summary>
        public void ResetNodes(List<Point> pts)
        {
            // The list is cleared before validation so that bad input always ends with the default
            // curve.
            m_lRealNodes.Clear();
            if (pts == null || pts.Count != CurvePointCount)
            {
                ResetNodes();
                return;
            }
            for (int i = 0; i < CurvePointCount; ++i)
            {
                // Only the Y values of pts are used; each temperature is set from the index.
                double xType = GetExpectedX(i);
                // 仅一条 Y 轴（PWM）：传入值为 PWM 0..100，仅夹紧并应用节点下限
                double yType = Math.Max(GetMinY(i), Math.Min(100, pts[i].Y));
                m_lRealNodes.Add(new Point(xType, yType));
            }
            EnforceFixedTemperature();
            m_lCoorNodes.Clear();
            foreach (var item in m_lRealNodes)
            {
                m_lCoorNodes.Add(transRealPointToCoorPoint(item));
            }
            InvalidateVisual();
        }

        public void ResetNodes()
        {
            m_lRealNodes.Clear();
            for (int i = 0; i < CurvePointCount; ++i)
            {
                // Same as GetExpectedX for indexes 0..20.
                double xType = i * TempStep;
                double yType = evreNia.Contracts.PowerSupply.PowerSupplyFanCurveDefaults.GetDefaultSpeed(i);
                m_lRealNodes.Add(new Point(xType, yType));
            }
            // Clamps the default speeds into the range each node's minimum to 100.
            EnforceFixedTemperature();
            m_lCoorNodes.Clear();
            foreach (var item in m_lRealNodes)
            {
                m_lCoorNodes.Add(transRealPointToCoorPoint(item));
            }
            InvalidateVisual();
        }

        private static void TempMapFanLevelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Values set on other object types are ignored.
            var ctrl = d as PowerSupplyFanCurveControl;
            if (ctrl == null)
                return;
            var newVal = e.NewValue as ObservableCollection<FanCurvePoint>;
            if (newVal != null)
            {
                // A collection of any length other than 21 replaces the curve with the defaults; a
                // null value only drops the subscription to the old collection.
                if (newVal.Count != CurvePointCount)
                    ctrl.ResetNodes();
                else
                {
                    // Only X and Y are copied; ResetNodes then replaces X with the fixed
                    // temperature.
                    var nodes = newVal.Select(x => new Point(x.X, x.Y)).ToList();
                    ctrl.ResetNodes(nodes);
                }
            }
            else if (e.NewValue == null)
            {
                var oldCurve = e.OldValue as ObservableCollection<FanCurvePoint>;
                if (oldCurve != null)
                    oldCurve.CollectionChanged -= ctrl.NotifyCollectionChangedEventHandler;
                return;
            }

            // Reached only for a non-null value: the old collection is unsubscribed and the new
            // one subscribed, so only the current collection drives updates.
            var oldVal = (e.OldValue as ObservableCollection<FanCurvePoint>);
            if (oldVal != null)
            {
                oldVal.CollectionChanged -= ctrl.NotifyCollectionChangedEventHandler;
            }
            var newValue = (e.NewValue as ObservableCollection<FanCurvePoint>);
            if (newValue != null)
            {
                newValue.CollectionChanged += ctrl.NotifyCollectionChangedEventHandler;
            }
        }

        private void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reads the current FanCurve rather than the sender, so the bound collection is the
            // source.
            var fanCurve = FanCurve;
            if (fanCurve != null && fanCurve.Count == CurvePointCount)
            {
                m_lRealNodes.Clear();
                for (int i = 0; i < CurvePointCount; i++)
                {
                    double xType = GetExpectedX(i);
                    // Each Y is capped at 100 and then raised to the node's minimum.
                    double yType = Math.Max(GetMinY(i), (double)Math.Min(100u, fanCurve[i].Y));
                    m_lRealNodes.Add(new Point(xType, yType));
                }
                EnforceFixedTemperature();
            }
            // Runs even when the collection no longer has 21 items; the existing nodes are then
            // kept and only their pixel positions are refreshed.
            m_lCoorNodes.Clear();
            for (int i = 0; i < m_lRealNodes.Count; ++i)
            {
                var coorPoint = transRealPointToCoorPoint(m_lRealNodes[i]);
                m_lCoorNodes.Add(coorPoint);
            }
            InvalidateVisual();
        }
    }
}
