/*
 * Draws an editable fan curve on a grid of temperature (0 to 100 °C across) against PWM percent (0
 * to 100 up), with up to eight nodes the user drags up and down with the mouse. The bound FanCurve
 * collection is copied into m_lRealNodes, which holds chart units. m_lCoorNodes holds the matching
 * pixel positions and is rebuilt whenever the grid size or the nodes change. A drag pins each
 * node's X to a fixed temperature for its index and clamps its Y to a per-index minimum PWM. It
 * then keeps the curve non-decreasing and raises NoteBookCurveChangedEvent with the edited nodes.
 * MeasureOverride sizes the grid; until it runs, the grid origin is zero, so pixel positions only
 * become meaningful after layout.
 */
using evreNia.Notebook.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    public class NoteBookFanCurveControl : Control
    {
        /// <summary>
        /// Pixel position of the grid's top-left corner; zero until MeasureOverride sets it to 22
        /// and 35.
        /// </summary>
        private int m_iGridStartX;
        private int m_iGridStartY;
        /// <summary>
        /// Grid size in pixels, always 20 blocks wide and 10 high after MeasureOverride, so these
        /// defaults match the 10-pixel default blocks.
        /// </summary>
        private int m_iGridWidth = 200;
        private int m_iGridHeight = 100;
        private int m_iGridBlockWidth = 10;
        private int m_iGridBlockHeight = 10;
        /// <summary>
        /// Half the side of the square hit box used for hover and drag, and also the drawn radius
        /// of a normal node.
        /// </summary>
        private int m_iNodeRadius = 6;

        /// <summary>
        /// Pixel positions, one per entry of m_lRealNodes at the same index; hit tests and node
        /// drawing read this list, so it must be rebuilt after any change to the real nodes or to
        /// the grid.
        /// </summary>
        private List<Point> m_lCoorNodes = new List<Point>();
        /// <summary>
        /// Nodes in chart units: X is the temperature and Y the PWM percent, each on a 0 to 100
        /// scale.
        /// </summary>
        private ObservableCollection<Point> m_lRealNodes = new ObservableCollection<Point>();
        private List<Point> m_lOldRealNodes = new List<Point>();

        /// <summary>
        /// Index of the node being dragged, or -1 when no drag is active; set on left button down
        /// and cleared on button up, on lost capture, or on a move without the button pressed.
        /// </summary>
        private int m_CurrentNodeIndex = -1;
        /// <summary>
        /// Index of the node under the cursor, or -1; recomputed on every mouse move and read by
        /// Painter for hover styling.
        /// </summary>
        private int m_MouseOverNodeIndex = -1;

        // 硬编码颜色
        private static readonly Typeface _typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        private static readonly SolidColorBrush _fontBrush = CreateFrozenBrush(Colors.White);
        private static readonly Pen _gridPen = CreateFrozenPen(Color.FromRgb(161, 161, 161), 1.0);

        private static readonly SolidColorBrush _rectFillBrush = CreateFrozenBrush(Color.FromArgb(77, 218, 28, 46));
        private static readonly Pen _rectStrokePen = CreateFrozenPen(Color.FromRgb(218, 28, 46), 1.0);

        private static readonly Pen _curvePen = CreateFrozenPen(Color.FromRgb(218, 43, 46), 2.0);

        private static readonly SolidColorBrush _nodeNormalBrush = CreateFrozenBrush(Color.FromRgb(218, 43, 46));
        private static readonly Pen _nodeNormalPen = CreateFrozenPen(Color.FromArgb(150, 255, 255, 255), 1.5);

        private static readonly SolidColorBrush _nodeActiveBrush = CreateFrozenBrush(Color.FromArgb(200, 255, 37, 79));
        private static readonly Pen _nodeMouseOverPen = CreateFrozenPen(Color.FromArgb(200, 255, 255, 255), 1.5);
        private static readonly Pen _nodeSelectedPen = CreateFrozenPen(Colors.White, 1.5);

        private static readonly SolidColorBrush _dynamicPointBrush = CreateFrozenBrush(Color.FromRgb(255, 140, 0));

        /// <summary>
        /// Freezing makes the shared static brushes and pens read-only, so one instance can serve
        /// every control without WPF tracking changes on it.
        /// </summary>
        private static SolidColorBrush CreateFrozenBrush(Color color) { var b = new SolidColorBrush(color); b.Freeze(); return b; }
        private static Pen CreateFrozenPen(Color color, double thickness) { var brush = new SolidColorBrush(color); brush.Freeze(); var p = new Pen(brush, thickness); p.Freeze(); return p; }

        #region DependencyProperty

        /// <summary>
        /// DependencyProperty for FanCurve
        /// </summary>
        public static readonly DependencyProperty FanCurveProperty =
            DependencyProperty.Register(
                "FanCurve",
                typeof(ObservableCollection<FanCurvePoint>),
                typeof(NoteBookFanCurveControl), new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    TempMapFanLevelPropertyChangedCallback));
        /// <summary>
        /// Bound two-way by default; each new value is copied into the nodes by
        /// TempMapFanLevelPropertyChangedCallback, and setting it redraws the control.
        /// </summary>
        public ObservableCollection<FanCurvePoint> FanCurve
        {
            get
            {
                return (ObservableCollection<FanCurvePoint>)GetValue(FanCurveProperty);
            }
            set
            {
                SetValue(FanCurveProperty, value);
            }
        }
        /// <summary>
        /// The live operating point, drawn as an orange dot; AffectsRender redraws the control when
        /// the property is set to a new value, and the default is (0, 0).
        /// </summary>
        public static readonly DependencyProperty CurrentPointProperty =
            DependencyProperty.Register("CurrentPoint", typeof(FanCurvePoint), typeof(NoteBookFanCurveControl), new FrameworkPropertyMetadata(new FanCurvePoint(0, 0), FrameworkPropertyMetadataOptions.AffectsRender));
        public FanCurvePoint CurrentPoint
        {
            get { return (FanCurvePoint)base.GetValue(CurrentPointProperty); }
            set { base.SetValue(CurrentPointProperty, value); }
        }

        #endregion

        /// <summary>
        /// Maps a pixel position to chart units: X is measured from the grid's left edge, and Y is
        /// flipped so the grid bottom is 0 and the top is 100. With origin (22, 35) and a 420 by
        /// 200 grid, pixel (232, 135) gives (50, 50).
        /// </summary>
        private Point transCoorPointToRealPoint(Point coorPoint)
        {
            Point ret = new Point();
            ret.X = (coorPoint.X - m_iGridStartX) / m_iGridWidth * 100;
            ret.Y = (m_iGridStartY + m_iGridHeight - coorPoint.Y) / m_iGridHeight * 100;

            return ret;
        }

        /// <summary>
        /// Inverse of transCoorPointToRealPoint. With the same grid, (50, 50) maps back to (22 +
        /// 210, 235 - 100) = (232, 135).
        /// </summary>
        private Point transRealPointToCoorPoint(Point realPoint)
        {
            Point ret = new Point();
            ret.X = realPoint.X / 100 * m_iGridWidth + m_iGridStartX;
            ret.Y = m_iGridStartY + m_iGridHeight - realPoint.Y / 100 * m_iGridHeight;

            return ret;
        }

        // 平移整条曲线，并确保最小值限制。
        private void AdjustAll(double deltaY)
        {
            // Lowest PWM each node index may take; indexes past 7 use the last entry through
            // Math.Min.
            uint[] minPWMsForNodes = { 0, 0, 0, 30, 40, 50, 80, 80 };
            int n = m_lRealNodes.Count;
            for (int i = 0; i < n; i++)
            {
                // Every node is shifted by the same amount and then clamped between its index's
                // minimum and 100, so clamped nodes stop while the others keep shifting. Example:
                // deltaY -20 takes a node at 45 with index 4 to 40, not 25.
                double newY = Math.Max(minPWMsForNodes[Math.Min(i, 7)], Math.Min(100, m_lRealNodes[i].Y + deltaY));
                m_lRealNodes[i] = new Point(m_lRealNodes[i].X, newY);
            }
            // 保证单调性（不下降）
            for (int i = 1; i < n; i++)
            {
                // This forward pass lifts any node below its predecessor up to the predecessor's
                // value, because clamping can leave neighbours out of order.
                if (m_lRealNodes[i].Y < m_lRealNodes[i - 1].Y)
                {
                    m_lRealNodes[i] = new Point(m_lRealNodes[i].X, m_lRealNodes[i - 1].Y);
                }
            }
        }

        /// <summary>
        /// Restores a non-decreasing curve after the node at index has been set to curYVal. The
        /// forward pass raises later nodes to at least curYVal and their own minimum, stopping at
        /// the first node already high enough. The backward pass lowers earlier nodes to curYVal
        /// but not under their minimum, stopping at the first node already low enough. Example:
        /// with Y values 0, 20, 40, 50, 60, 70, 80, 100 and node 2 set to 65, nodes 3 and 4 become
        /// 65; node 5 (70) ends that pass, and node 1 (20) ends the backward pass at once.
        /// </summary>
        private void AdjustNeighbors(int index, double curYVal)
        {
            uint[] minPWMsForNodes = { 0, 0, 0, 30, 40, 50, 80, 80 };

            if (index < m_lRealNodes.Count - 1)
            {
                for (int i = index + 1; i < m_lRealNodes.Count; ++i)
                {
                    var curNode = m_lRealNodes[i];
                    double newY = Math.Max(curYVal, minPWMsForNodes[Math.Min(i, 7)]);
                    if (curNode.Y >= newY)
                        break;
                    curNode.Y = newY;
                    m_lRealNodes[i] = new Point(curNode.X, curNode.Y);
                    // Each later node is compared against the value just written, which can exceed
                    // the original curYVal when a minimum raised it.
                    curYVal = curNode.Y;
                }
            }

            if (index > 0)
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    var curNode = m_lRealNodes[i];

                    if (curNode.Y <= curYVal)
                        break;
                    curNode.Y = curYVal;
                    curNode.Y = Math.Max(curNode.Y, minPWMsForNodes[Math.Min(i, 7)]);
                    m_lRealNodes[i] = new Point(curNode.X, curNode.Y);
                    curYVal = curNode.Y;
                }
            }
        }

        /// <summary>
        /// The body is empty and does not call the base method, so a double-click has no effect
        /// here.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Marking the event handled stops it from bubbling on to parent elements.
            e.Handled = true;
            base.OnMouseMove(e);

            Point ptStart = e.GetPosition(this);

            // 先计算鼠标是否落在某个节点上
            m_MouseOverNodeIndex = -1;
            for (int i = 0; i < m_lCoorNodes.Count; ++i)
            {
                // The hit test uses a square of side 2 × m_iNodeRadius around each node's pixel
                // position; when nodes overlap, the lowest index wins.
                if (Math.Abs(ptStart.X - m_lCoorNodes[i].X) <= m_iNodeRadius &&
                    Math.Abs(ptStart.Y - m_lCoorNodes[i].Y) <= m_iNodeRadius)
                {
                    m_MouseOverNodeIndex = i;
                    break;
                }
            }

            // 检查拖拽是否被中断（鼠标左键松开但未触发 MouseLeftButtonUp）
            if (m_CurrentNodeIndex >= 0 && e.LeftButton != MouseButtonState.Pressed)
            {
                m_CurrentNodeIndex = -1;
                if (IsMouseCaptured) ReleaseMouseCapture();
                InvalidateVisual();
                return;
            }

            if (m_CurrentNodeIndex >= 0)
            {
                Point ptRealPoint = transCoorPointToRealPoint(ptStart);

                // Fixed temperature per node index, and lowest PWM per index. A dragged node's X
                // is always replaced by its index's temperature, so nodes only move vertically.
                uint[] minTemp = { 35, 40, 50, 60, 70, 80, 90, 100 };
                uint[] minPWM = { 0, 0, 0, 30, 40, 50, 80, 80 };
                double newTempVal = minTemp[Math.Min(m_CurrentNodeIndex, 7)];
                // The cursor's PWM is clamped between the index minimum and 100. Example: dragging
                // node 3 down to 10 % gives max(30, min(100, 10)) = 30.
                double newYVal = Math.Max(minPWM[Math.Min(m_CurrentNodeIndex, 7)], Math.Min(100, ptRealPoint.Y));

                // Shift 平移整条曲线
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    // The offset is taken from the already clamped target, and AdjustAll applies
                    // the same offset to every node, clamping each again to its own limits.
                    double deltaY = newYVal - m_lRealNodes[m_CurrentNodeIndex].Y;
                    AdjustAll(deltaY);
                }
                else
                {
                    // 只拖动当前节点
                    m_lRealNodes[m_CurrentNodeIndex] = new Point(newTempVal, newYVal);
                    // Neighbours are adjusted after the write, so the curve stays non-decreasing
                    // on both sides of the moved node.
                    AdjustNeighbors(m_CurrentNodeIndex, newYVal);
                }

                // 统一更新坐标
                for (int i = 0; i < m_lCoorNodes.Count; ++i)
                    m_lCoorNodes[i] = transRealPointToCoorPoint(m_lRealNodes[i]);

                // Listeners receive the live m_lRealNodes collection itself, once for every move
                // during a drag, not only when the drag ends.
                NodesChanged();
            }

            // 刷新当前状态的绘制效果
            InvalidateVisual();
        }
        /// <summary>
        /// Starts a drag on the first node whose hit box contains the click; a click elsewhere
        /// leaves m_CurrentNodeIndex unchanged.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            Point ptStart = e.GetPosition(this);

            for (int i = 0; i < m_lCoorNodes.Count; ++i)
            {
                if (Math.Abs(ptStart.X - m_lCoorNodes[i].X) <= m_iNodeRadius && Math.Abs(ptStart.Y - m_lCoorNodes[i].Y) <= m_iNodeRadius)
                {
                    m_CurrentNodeIndex = i;
                    CaptureMouse(); // 捕获鼠标以确保拖拽时始终接收移动事件
                    break;
                }
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Ends any drag. Releasing capture here also raises LostMouseCapture, whose handler resets
        /// the same state.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (IsMouseCaptured) ReleaseMouseCapture();
            m_CurrentNodeIndex = -1;
            InvalidateVisual();
        }

        /// <summary>
        /// Clears only the hover index; a drag in progress is left to the button-up and
        /// lost-capture handlers.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            m_MouseOverNodeIndex = -1;
            InvalidateVisual();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // 失去鼠标捕获时（如窗口失焦）重置拖拽状态
            m_CurrentNodeIndex = -1;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Painter(drawingContext);
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// 重绘
        /// </summary>
        /// <param name="painter"></param>
        private void Painter(DrawingContext painter)
        {
            // 绘制背景
            painter.DrawRectangle(Background, null, new Rect(0, 0, ActualWidth, ActualHeight));

            // 绘制网格横线/竖线
            for (int i = 0; i <= 20; ++i)
            {
                // The loop runs 21 times. The first 11 passes also draw horizontal lines and PWM
                // labels, while all 21 draw vertical lines, giving 10 rows and 20 columns.
                if (i <= 10)
                {
                    painter.DrawLine(_gridPen, new Point(m_iGridStartX, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight), new Point(m_iGridStartX + m_iGridWidth, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight));
                    //去掉最下面的一条，显示坐标值
                    if (i > 0 && i % 1 == 0)
                    {
                        int iPWMVal = i * 10;
                        FormattedText yCoorTxt = new FormattedText(iPWMVal.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 11.0, _fontBrush);
                        painter.DrawText(yCoorTxt, new Point(0, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight - yCoorTxt.Height / 2));
                    }
                }
                painter.DrawLine(_gridPen, new Point(m_iGridStartX + i * m_iGridBlockWidth, m_iGridStartY + m_iGridHeight), new Point(m_iGridStartX + i * m_iGridBlockWidth, m_iGridStartY));
                if (i % 2 == 0)
                {
                    // Every second vertical line gets a temperature label (0, 10, up to 100),
                    // since each column spans 5 degrees.
                    int iTempVal = i * 5;
                    FormattedText xCoorTxt = new FormattedText(iTempVal.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 11.0, _fontBrush);
                    painter.DrawText(xCoorTxt, new Point(m_iGridStartX + i * m_iGridBlockWidth - xCoorTxt.Width / 2, m_iGridStartY + m_iGridHeight + 10));
                }
            }

            // The grid is drawn even with no nodes; the curve, nodes, hover labels and current
            // point need at least one node.
            if (m_lCoorNodes == null || m_lRealNodes == null || m_lRealNodes.Count == 0)
                return;

            // Local copies and index snapshots keep this drawing pass working from one consistent
            // set of values.
            List<Point> coorNodes = m_lCoorNodes.ToList();
            List<Point> realNodes = m_lRealNodes.ToList();

            int mouseOverIndex = m_MouseOverNodeIndex;
            int dragIndex = m_CurrentNodeIndex;

            // 绘制阴影区域
            Point rectStart = transRealPointToCoorPoint(new Point(90, 80));
            // The shaded box covers 90 to 100 °C and 80 to 100 % in chart units; Rect accepts its
            // two corners in either order.
            Point rectEnd = transRealPointToCoorPoint(new Point(100, 100));
            painter.DrawRectangle(_rectFillBrush, _rectStrokePen, new Rect(rectStart, rectEnd));

            // 绘制折线
            Point pre = transRealPointToCoorPoint(realNodes.FirstOrDefault());

            // Segments join consecutive nodes in list order, so the order of the list, not X,
            // decides the shape of the line.
            for (int i = 1; i < realNodes.Count; ++i)
            {
                Point cur = transRealPointToCoorPoint(realNodes[i]);
                painter.DrawLine(_curvePen, pre, cur);
                pre = cur;
            }

            // 绘制轴标题
            FormattedText yTitle = new FormattedText("PWM (%)", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 11.0, _fontBrush);
            FormattedText xTitle = new FormattedText("(°C)", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 11.0, _fontBrush);
            painter.DrawText(yTitle, new Point(-5, m_iGridStartY - 25));
            painter.DrawText(xTitle, new Point(m_iGridStartX + m_iGridWidth + 25, m_iGridStartY + m_iGridHeight + 9));

            // 绘制节点
            for (int i = 0; i < coorNodes.Count; ++i)
            {
                // Nodes have three styles: normal; hovered (radius + 1, only while no drag is
                // active, otherwise drawn as normal); and dragged (radius + 2, which takes
                // precedence over hover).
                if (i != dragIndex && i != mouseOverIndex)
                {
                    // 普通节点
                    painter.DrawEllipse(_nodeNormalBrush, _nodeNormalPen, new Point(coorNodes[i].X, coorNodes[i].Y), m_iNodeRadius, m_iNodeRadius);
                }
                else if (i != dragIndex && i == mouseOverIndex)
                {
                    // 鼠标悬停节点 (LeftButton 未按下) 
                    if (dragIndex < 0)
                        painter.DrawEllipse(_nodeActiveBrush, _nodeMouseOverPen, new Point(coorNodes[i].X, coorNodes[i].Y), (m_iNodeRadius + 1), (m_iNodeRadius + 1));
                    else
                        painter.DrawEllipse(_nodeNormalBrush, _nodeNormalPen, new Point(coorNodes[i].X, coorNodes[i].Y), m_iNodeRadius, m_iNodeRadius);
                }
                else if (i == dragIndex)
                {
                    painter.DrawEllipse(_nodeActiveBrush, _nodeSelectedPen, new Point(coorNodes[i].X, coorNodes[i].Y), (m_iNodeRadius + 2), (m_iNodeRadius + 2));
                }
            }

            if (mouseOverIndex >= 0)
            {
                // Mouse.OverrideCursor applies to the whole application, so the code below resets
                // it only when it still holds the hand cursor set here.
                if (Mouse.OverrideCursor != Cursors.Hand)
                {
                    Mouse.OverrideCursor = Cursors.Hand;
                }
                // Hover labels show the node's temperature and PWM rounded to whole numbers,
                // stacked just above the node.
                FormattedText xCoor = new FormattedText(realNodes[mouseOverIndex].X.ToString("F0") + "℃", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 11.0, _fontBrush);
                FormattedText yCoor = new FormattedText(realNodes[mouseOverIndex].Y.ToString("F0") + "%", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 11.0, _fontBrush);
                painter.DrawText(xCoor, new Point(coorNodes[mouseOverIndex].X - 2 * m_iNodeRadius, coorNodes[mouseOverIndex].Y - m_iNodeRadius - 30));
                painter.DrawText(yCoor, new Point(coorNodes[mouseOverIndex].X - 2 * m_iNodeRadius, coorNodes[mouseOverIndex].Y - m_iNodeRadius - 15));
            }
            else
            {
                if (Mouse.OverrideCursor == Cursors.Hand)
                {
                    Mouse.OverrideCursor = null;
                }
            }


            //绘制CurrentPoint
            {
                // CurrentPoint is drawn last, on top of the curve, using the same chart-to-pixel
                // mapping as the nodes.
                Point _curPoint = transRealPointToCoorPoint(new Point(CurrentPoint.X, CurrentPoint.Y));
                painter.DrawEllipse(_dynamicPointBrush, _nodeMouseOverPen, _curPoint, m_iNodeRadius + 1, m_iNodeRadius + 1);
            }
        }

        /// <summary>
        /// Derives the grid from the available size: 20 columns and 10 rows, leaving 22 pixels on
        /// the left, 20 on the right and 50 in total vertically for the title and labels. Example:
        /// 462 by 250 gives 21 by 20 blocks, a 420 by 200 grid and origin (22, 35). An infinite
        /// dimension keeps the previous block size.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            int iStartX = 22;

            int iStartY = 20;

            if (!double.IsInfinity(constraint.Width))
                m_iGridBlockWidth = System.Convert.ToInt32((constraint.Width - iStartX - 20) / 20);
            if (!double.IsInfinity(constraint.Height))
                m_iGridBlockHeight = System.Convert.ToInt32((constraint.Height - iStartY - 30) / 10);

            m_iGridWidth = m_iGridBlockWidth * 20;
            m_iGridHeight = m_iGridBlockHeight * 10;
            m_iGridStartX = iStartX;
            m_iGridStartY = iStartY + 15;

            // Pixel positions depend on the grid just computed, so they are rebuilt here.
            m_lCoorNodes.Clear();
            for (int i = 0; i < m_lRealNodes.Count; ++i)
            {
                Point coorPoint = transRealPointToCoorPoint(m_lRealNodes[i]);
                m_lCoorNodes.Add(coorPoint);
            }
            return base.MeasureOverride(constraint);
        }

        public event NoteBookCurveChangedDelegate NoteBookCurveChangedEvent;
        private void NodesChanged()
        {
            NoteBookCurveChangedEvent?.Invoke(this, new NoteBookFanCurveEventArgs
            {
                Nodes = m_lRealNodes
            });
        }

        /// <summary>
        /// Replaces the nodes with pts as given, with no clamping or order checks. It also clears
        /// the hover index, which could otherwise point past a shorter list.
        /// </summary>
        public void ResetNodes(List<Point> pts)
        {
            m_MouseOverNodeIndex = -1;
            m_lRealNodes.Clear();
            foreach (var item in pts)
            {
                m_lRealNodes.Add(item);
            }

            m_lCoorNodes.Clear();
            foreach (Point item in m_lRealNodes)
            {
                m_lCoorNodes.Add(transRealPointToCoorPoint(item));
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Loads the default eight-point curve. Its X values match the per-index temperatures used
        /// when dragging, and its Y values meet every per-index minimum and never decrease.
        /// </summary>
        public void ResetNodes()
        {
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
            foreach (Point item in m_lRealNodes)
            {
                m_lCoorNodes.Add(transRealPointToCoorPoint(item));
            }
            InvalidateVisual();
        }
        /// <summary>
        /// Copies a new collection of 1 to 8 points into the nodes, falling back to the default
        /// curve for an empty or longer one. It then moves the CollectionChanged subscription from
        /// the old collection to the new one. A null value only unsubscribes from the old
        /// collection and leaves the drawn nodes as they were.
        /// </summary>
        private static void TempMapFanLevelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as NoteBookFanCurveControl;
            if (source is NoteBookFanCurveControl)
            {
                if (e.NewValue is ObservableCollection<FanCurvePoint> value)
                {
                    if (value.Count > 8 || value.Count <= 0)
                    {
                        source.ResetNodes();
                    }
                    else
                    {
                        List<Point> pts = value.Select(x => new Point(x.X, x.Y)).ToList();
                        source.ResetNodes(pts);
                    }
                }
                else if (e.NewValue is null)
                {
                    if (e.OldValue is ObservableCollection<FanCurvePoint> prev)
                        prev.CollectionChanged -= source.NotifyCollectionChangedEventHandler;
                    return;
                }

                if (e.OldValue is ObservableCollection<FanCurvePoint> oc)
                {
                    oc.CollectionChanged -= source.NotifyCollectionChangedEventHandler;
                }

                if (e.NewValue is ObservableCollection<FanCurvePoint> nc)
                {
                    nc.CollectionChanged += source.NotifyCollectionChangedEventHandler;
                }


            }
        }
        private void NotifyCollectionChangedEventHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Items added to, removed from or replaced in the bound collection are copied into
            // m_lRealNodes, within the same 1 to 8 points as a newly bound collection. The screen
            // positions are then rebuilt from them.
            if (sender is ObservableCollection<FanCurvePoint> value && value.Count > 0 && value.Count <= 8)
            {
                m_lRealNodes.Clear();
                foreach (var item in value)
                {
                    m_lRealNodes.Add(new Point(item.X, item.Y));
                }
            }
            // This also runs when the collection size is outside 1 to 8; in that case the existing
            // nodes are kept and only their pixel positions are recomputed.
            m_lCoorNodes.Clear();
            for (int i = 0; i < m_lRealNodes.Count; ++i)
            {
                Point coorPoint = transRealPointToCoorPoint(m_lRealNodes[i]);
                m_lCoorNodes.Add(coorPoint);
            }
            InvalidateVisual();
        }
    }
}
