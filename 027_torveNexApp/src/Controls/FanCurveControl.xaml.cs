/*
 * Draws a temperature-to-fan-speed curve on a 10×10 grid and lets the user drag its nodes with the
 * mouse. Each node is kept twice, at the same index: as a 0–100 value pair in m_lRealNodes, with
 * temperature on X and percent on Y, and as a pixel position in m_lCoorNodes. MeasureOverride
 * fixes the grid's pixel layout and rebuilds the pixel list from the value list. The mouse
 * handlers move a pixel node within its neighbours, write the converted value back and raise
 * FanCurveChangedEvent. The FanCurve callback adopts the bound collection as the value list and
 * rebuilds pixels whenever that collection changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace torveNex.App.Controls
{
    public class FanCurveControl : Control
    {
        /// <summary>
        /// Bindable list of curve nodes in 0–100 value units. It binds two-way by default, and a
        /// change redraws the control. Its callback, not the CLR setter, wires the collection into
        /// the control's own state.
        /// </summary>
        public static readonly DependencyProperty FanCurveProperty =
            DependencyProperty.Register("FanCurve",
                typeof(ObservableCollection<Point>),
                typeof(FanCurveControl), new FrameworkPropertyMetadata(null,
                   FrameworkPropertyMetadataOptions.AffectsRender |
                   FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TempMapFanLevelPropertyChangedCallback));

        /// <summary>
        /// When true, only the user's nodes are drawn and connected. When false, OnRender adds
        /// fixed end points at (0,0) and (100,100) around them.
        /// </summary>
        public static readonly DependencyProperty IsNVCurveProperty =
            DependencyProperty.Register("IsNVCurve",
                typeof(bool),
                typeof(FanCurveControl),
                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender)
                    {
                    });

        public ObservableCollection<Point> FanCurve
        {
            get { return (ObservableCollection<Point>) GetValue(FanCurveProperty); }
            set { SetValue(FanCurveProperty, value); }
        }

        public bool IsNVCurve
        {
            get { return (bool) GetValue(IsNVCurveProperty); }
            set { SetValue(IsNVCurveProperty, value); }
        }
        /// <summary>
        /// Pixel layout of the plot area, all set by MeasureOverride. The start values are the
        /// grid's top-left corner, and each size is ten blocks.
        /// </summary>
        private int m_iGridStartX = 0;
        private int m_iGridStartY = 0;
        private int m_iGridWidth = 100;
        private int m_iGridHeight = 100;
        private int m_iGridBlockWidth = 10;
        private int m_iGridBlockHeight = 10;

        /// <summary>
        /// Half-size of the square hit box around a node, and the base radius its circle is drawn
        /// with.
        /// </summary>
        private int m_iNodeRadius = 4;
        /// <summary>
        /// Pixel positions of the nodes, one per entry in m_lRealNodes at the same index, rebuilt
        /// from it whenever the layout or the collection changes.
        /// </summary>
        private List<Point> m_lCoorNodes = new List<Point>();
        /// <summary>
        /// Node values in 0–100 units. After a FanCurve assignment this is the bound collection
        /// itself, so drag edits land in the caller's collection.
        /// </summary>
        private ObservableCollection<Point> m_lRealNodes = new ObservableCollection<Point>();

        private List<Point> m_lOldRealNodes = new List<Point>();

        /// <summary>
        /// Index of the node being dragged, or -1 when none; set on left button down and cleared on
        /// button up or lost capture.
        /// </summary>
        private int m_CurrentNodeIndex = -1;
        /// <summary>
        /// Index of the node under the cursor, or -1, recomputed on every mouse move.
        /// </summary>
        private int m_MouseOverNodeIndex = -1;

        public event FanCurveChangedDelegate FanCurveChangedEvent;

        #region 分辨坐标系和真实坐标系

        /// <summary>
        /// Maps a pixel position to 0–100 values with Y flipped so up means higher. With start
        /// (22,35) and a 200-pixel grid, pixel (122,135) gives X=(122-22)/200*100=50 and
        /// Y=(35+200-135)/200*100=50.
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
        /// Inverse of transCoorPointToRealPoint. With start (22,35) and a 200-pixel grid, value
        /// (30,20) maps to X=30/100*200+22=82 and Y=35+200-20/100*200=195.
        /// </summary>
        private Point transRealPointToCoorPoint(Point realPoint)
        {
            return new Point
            {
                X = realPoint.X / 100 * m_iGridWidth + m_iGridStartX,
                Y = m_iGridStartY + m_iGridHeight - realPoint.Y / 100 * m_iGridHeight
            };
        }

        #endregion

        #region Method

        protected override void OnMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            // Marked handled so parent elements do not also process moves over the curve.
            e.Handled = true;

            base.OnMouseMove(e);
            var pt = e.GetPosition(this);

            // 鼠标通过的点位
            this.m_MouseOverNodeIndex = -1;
            // Square hit test: the first node whose box of ±m_iNodeRadius pixels holds the cursor
            // wins, so with overlapping nodes the lower index is chosen.
            for (int i = 0; i < this.m_lCoorNodes.Count; i++)
            {
                if (Math.Abs(pt.X - this.m_lCoorNodes[i].X) <= m_iNodeRadius)
                {
                    if (Math.Abs(pt.Y - this.m_lCoorNodes[i].Y) <= m_iNodeRadius)
                    {
                        this.m_MouseOverNodeIndex = i;

                        break;
                    }
                }
            }

            // Dragging: clamp the cursor into the grid first, then against neighbours. Neighbours
            // already lie inside the grid, so the result stays inside both.
            if (this.m_CurrentNodeIndex >= 0)
            {
                var newPt = pt;

                // 把俩个点位控制在曲线图边框里面
                if (newPt.X < this.m_iGridStartX) newPt.X = this.m_iGridStartX;
                if (newPt.X > (this.m_iGridStartX + this.m_iGridWidth)) newPt.X = this.m_iGridStartX + this.m_iGridWidth;
                if (newPt.Y < this.m_iGridStartY) newPt.Y = this.m_iGridStartY;
                if (newPt.Y > this.m_iGridStartY + this.m_iGridHeight) newPt.Y = this.m_iGridStartY + this.m_iGridHeight;

                // The first node may not pass the next node to the right, nor rise above it. In
                // pixels a smaller Y is higher, so a Y smaller than node 1's is pulled down to
                // node 1's Y.
                if (this.m_CurrentNodeIndex == 0)
                {
                    // 不可以超出右侧临近点位
                    if (this.m_lCoorNodes.Count > 1)
                    {
                        if (this.m_lCoorNodes[1].X < newPt.X)
                            newPt.X = this.m_lCoorNodes[1].X;
                        if (this.m_lCoorNodes[1].Y > newPt.Y)
                            newPt.Y = this.m_lCoorNodes[1].Y;

                        this.m_lCoorNodes[this.m_CurrentNodeIndex] = newPt;
                    }
                    else if (this.m_lCoorNodes.Count == 1)
                    {
                        this.m_lCoorNodes[this.m_CurrentNodeIndex] = newPt;
                    }
                    // Writing into the value list raises CollectionChanged when it is the bound
                    // FanCurve collection. The handler then rebuilds every pixel node from the
                    // values, which round-trips to the same position.
                    m_lRealNodes[this.m_CurrentNodeIndex] = transCoorPointToRealPoint(newPt);
                    NodesChanged();
                }
                else if (this.m_CurrentNodeIndex == this.m_lCoorNodes.Count - 1)
                {
                    // 不可以超出左侧临近点位
                    if (this.m_lCoorNodes.Count > 1)
                    {
                        if (this.m_lCoorNodes[this.m_lCoorNodes.Count - 2].X > newPt.X)
                            newPt.X = this.m_lCoorNodes[this.m_lCoorNodes.Count - 2].X;
                        if (this.m_lCoorNodes[this.m_lCoorNodes.Count - 2].Y < newPt.Y)
                            newPt.Y = this.m_lCoorNodes[this.m_lCoorNodes.Count - 2].Y;
                        this.m_lCoorNodes[this.m_CurrentNodeIndex] = newPt;
                    }
                    else if (this.m_lCoorNodes.Count == 1)
                    {
                        this.m_lCoorNodes[this.m_CurrentNodeIndex] = newPt;
                    }
                    m_lRealNodes[this.m_CurrentNodeIndex] = transCoorPointToRealPoint(newPt);
                    NodesChanged();
                }
                else
                {
                    // 不可以超出左右两侧临近点位
                    if (this.m_lCoorNodes[this.m_CurrentNodeIndex - 1].X > newPt.X)
                    {
                        newPt.X = this.m_lCoorNodes[this.m_CurrentNodeIndex - 1].X;
                    }
                    else if (this.m_lCoorNodes[this.m_CurrentNodeIndex + 1].X < newPt.X)
                    {
                        newPt.X = this.m_lCoorNodes[this.m_CurrentNodeIndex + 1].X;
                    }

                    // 不可以超出上下临近点位

                    if ((this.m_iGridStartY + this.m_iGridHeight - this.m_lCoorNodes[this.m_CurrentNodeIndex - 1].Y) >
                        (this.m_iGridStartY + this.m_iGridHeight - newPt.Y))
                    {
                        newPt.Y = this.m_lCoorNodes[this.m_CurrentNodeIndex - 1].Y;
                    }
                    else if ((this.m_iGridStartY + this.m_iGridHeight - this.m_lCoorNodes[this.m_CurrentNodeIndex + 1].Y) <
                             (this.m_iGridStartY + this.m_iGridHeight - newPt.Y))
                    {
                        newPt.Y = this.m_lCoorNodes[this.m_CurrentNodeIndex + 1].Y;
                    }


                    this.m_lCoorNodes[this.m_CurrentNodeIndex] = newPt;


                    m_lRealNodes[this.m_CurrentNodeIndex] = transCoorPointToRealPoint(newPt);
                    NodesChanged();
                }
            }

            // Redraws on every move so the hover highlight follows the cursor even when nothing is
            // dragged.
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;

            var pt = e.GetPosition(this);

            // Chooses the node to drag with the same square hit test as OnMouseMove. The index is
            // -1 here because button up and lost capture both clear it.
            for (int i = 0; i < this.m_lCoorNodes.Count; i++)
            {
                if (Math.Abs(pt.X - this.m_lCoorNodes[i].X) <= m_iNodeRadius)
                {
                    if (Math.Abs(pt.Y - this.m_lCoorNodes[i].Y) <= m_iNodeRadius)
                    {
                        this.m_CurrentNodeIndex = i;

                        break;
                    }
                }
            }

            // Capturing keeps move and button-up events coming to this control when the cursor
            // leaves it mid-drag.
            if (this.m_CurrentNodeIndex >= 0)
                CaptureMouse();

            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;

            // Ends the drag. Releasing capture also raises LostMouseCapture, which clears the
            // index again harmlessly.
            m_CurrentNodeIndex = -1;
            ReleaseMouseCapture();
            InvalidateVisual();
        }

        /// <summary>
        /// Also ends the drag when capture is taken away some other way, such as by another window,
        /// so a node never stays stuck in the dragging state.
        /// </summary>
        protected override void OnLostMouseCapture(System.Windows.Input.MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            m_CurrentNodeIndex = -1;
            InvalidateVisual();
        }
      

        #endregion

        #region 数据接口
        /// <summary>
        /// Returns a snapshot list of the node values, so changes to it do not reach the control.
        /// </summary>
        private List<Point> getTemperatureCorrespondsToFanSpeed()
        {
            return m_lRealNodes.ToList();
        }

        /// <summary>
        /// Replaces the node values. Null input is ignored, and more than three points are
        /// discarded in favour of the defaults. Empty input leaves both lists empty.
        /// </summary>
        private void setTemperatureCorrespondsToFanSpeed([System.Runtime.InteropServices.In] IEnumerable<Point> datas)
        {
            if (datas == null) return;

            // If this is the subscribed FanCurve collection, each Clear and Add fires the change
            // handler, which rebuilds the pixel list every time.
            m_lRealNodes.Clear();
            foreach (var data in datas)
                m_lRealNodes.Add(data);

            if (m_lRealNodes.Count() > 3)
            {
                resetNodes();
                return;
            }

            m_lCoorNodes.Clear();

            for (var i = 0; i < m_lRealNodes.Count; i++)
            {
                var coorPoint = transRealPointToCoorPoint(m_lRealNodes[i]);
                m_lCoorNodes.Add(coorPoint);
            }

            InvalidateVisual();
        }

        #endregion

        #region Draw

        /// <summary>
        /// Replaces the nodes with three default points, (30,20), (50,50) and (80,90), in both
        /// lists. When the value list is the bound collection, the defaults are written into it.
        /// </summary>
        private void resetNodes()
        {
            this.m_lRealNodes.Clear();
            this.m_lRealNodes.Add(new Point(30, 20));
            this.m_lRealNodes.Add(new Point(50, 50));
            this.m_lRealNodes.Add(new Point(80, 90));

            this.m_lCoorNodes.Clear();
            m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(30, 20)));
            m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(50, 50)));
            m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(80, 90)));

            InvalidateVisual();
        }

        /// <summary>
        /// Draws, in order: background, grid with labels, axes, connecting lines, unit labels, node
        /// circles, then the hovered node's values. Later items paint over earlier ones.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var dc = drawingContext;

            dc.DrawRectangle(Background, null,
                new Rect(0, 0, ActualWidth, ActualHeight));

            // Label value for grid line i: 0, 10, …, 100 across the 11 iterations.
            int iAxisValue = 0;

            var txtClr = Color.FromArgb(255, 255, 255, 255);
            var txtBrush = new SolidColorBrush(txtClr);

            // Nearly transparent white, so grid lines stay faint behind the curve.
            var textClr = Color.FromArgb(10, 255, 255, 255);
            var axisBrush = new SolidColorBrush(textClr);
            const double FontSiz = 11;

            double thick = 1;

            var axisPen = new Pen(axisBrush, thick);

            var geneTypeFace = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal,
                FontStretches.Normal);

            // 绘制横纵坐标的线
            for (var i = 0; i < 11; i++)
            {
                var formattedText = new FormattedText(
                    iAxisValue.ToString(),
                    CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    geneTypeFace,
                    FontSiz,
                    txtBrush);

                // 纵坐标文本
                if (iAxisValue != 0)
                    dc.DrawText(formattedText
                        , new Point(0, this.m_iGridStartY + this.m_iGridHeight - i * this.m_iGridBlockHeight - 5));

                // 横坐标文本

                dc.DrawText(formattedText
                    ,
                    new Point(m_iGridStartX + i * m_iGridBlockWidth - this.m_iGridBlockWidth / 2,
                    this.m_iGridStartY + this.m_iGridHeight + 5));

                // 横坐标线
                dc.DrawLine(axisPen,
                    new Point(this.m_iGridStartX, this.m_iGridStartY + this.m_iGridHeight - i * this.m_iGridBlockHeight),
                    new Point(this.m_iGridStartX + this.m_iGridWidth,
                    this.m_iGridStartY + this.m_iGridHeight - i * this.m_iGridBlockHeight)
                    );

                // 纵坐标线
                dc.DrawLine(axisPen,
                    new Point(this.m_iGridStartX + i * this.m_iGridBlockWidth,
                    this.m_iGridStartY + this.m_iGridHeight),
                    new Point(this.m_iGridStartX + i * this.m_iGridBlockWidth, this.m_iGridStartY));

                iAxisValue += 10;
            }

            // 绘制横纵坐标相交的线
            axisPen = new Pen(new SolidColorBrush(Colors.White), thick);
            dc.DrawLine(axisPen, new Point(this.m_iGridStartX, this.m_iGridStartY),
                new Point(this.m_iGridStartX, this.m_iGridStartY + this.m_iGridHeight));
            dc.DrawLine(axisPen, new Point(this.m_iGridStartX, this.m_iGridStartY + this.m_iGridHeight),
                new Point(this.m_iGridStartX + this.m_iGridWidth, this.m_iGridStartY + this.m_iGridHeight));

            // 绘制实时点位曲线，是否加入了第一第二的定位点
            var nodes = new List<Point>();
            var xLables = new List<Point>();
            int currentIndex = this.m_MouseOverNodeIndex;
            int CurrentNodeIndex = this.m_CurrentNodeIndex;
            // With the fixed (0,0) start point prepended, every user node shifts up one index, so
            // the hover and drag indices are adjusted to match. The end points are never in
            // m_lCoorNodes, so they cannot be picked or dragged.
            if (IsNVCurve==false)
            {
                nodes.Add(transRealPointToCoorPoint(new Point(0, 0)));
                if (this.m_lCoorNodes != null)
                    nodes.AddRange(this.m_lCoorNodes);
                nodes.Add(transRealPointToCoorPoint(new Point(100, 100)));

                xLables.Add(new Point(0, 0));
                if (this.m_lRealNodes != null)
                    xLables.AddRange(this.m_lRealNodes);
                xLables.Add(new Point(100, 100));
                currentIndex = this.m_MouseOverNodeIndex >= 0 ? this.m_MouseOverNodeIndex + 1 : this.m_MouseOverNodeIndex;
                CurrentNodeIndex = this.m_CurrentNodeIndex >= 0 ? this.m_CurrentNodeIndex + 1 : this.m_CurrentNodeIndex;
            }
            else
            {
                if (this.m_lCoorNodes != null)
                    nodes.AddRange(this.m_lCoorNodes);

                if (this.m_lRealNodes != null)
                    xLables.AddRange(this.m_lRealNodes);

            }

            

            // Joins consecutive points with straight segments; fewer than two points draws no
            // line.
            for (var i = 0; i < nodes.Count - 1; i++)
            {
                dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), thick), nodes[i],
                    nodes[i + 1]);
            }

            // 绘制横纵坐标 (%)  (°C)
            var yAxisText = new FormattedText("(%)",
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                geneTypeFace,
                FontSiz,
                txtBrush
                );


            var xAxisText = new FormattedText("(°C)",
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                geneTypeFace,
                FontSiz,
                txtBrush
                );

            dc.DrawText(yAxisText, new Point(0, this.m_iGridStartY + 5));
            dc.DrawText(xAxisText, new Point
                (this.m_iGridStartX + this.m_iGridWidth,
                this.m_iGridStartY + this.m_iGridHeight - 5)
                );

            // 点位的显示
            for (var i = 0; i < nodes.Count; i++)
            {
                // Three looks: a plain node uses the base radius. A hovered node is one pixel
                // larger only while nothing is dragged. The dragged node is two pixels larger with
                // an opaque white outline.
                if (i != CurrentNodeIndex && i != currentIndex)
                {
                    // fixed point
                    var fixedPointClr = Color.FromArgb(200, 255, 37, 79);
                    var fixedPointBrush = new SolidColorBrush(fixedPointClr);

                    var fixedPointPenClr = Color.FromArgb(150, 255, 255, 255);
                    var fixedPointPen = new Pen(new SolidColorBrush(fixedPointPenClr), 1.5);
                    dc.DrawEllipse(fixedPointBrush, fixedPointPen,
                        new Point(nodes[i].X, nodes[i].Y),
                         this.m_iNodeRadius, this.m_iNodeRadius);
                }
                else if (i != CurrentNodeIndex && i == currentIndex)
                {
                    //  mouse movement
                    if (CurrentNodeIndex < 0)
                    {
                        var mousePointClr = Color.FromArgb(200, 255, 37, 79);
                        var mousePointBrush = new SolidColorBrush(mousePointClr);
                        var mousePointPenClr = Color.FromArgb(200, 255, 255, 255);
                        var mousePointPen = new Pen(new SolidColorBrush(mousePointPenClr), 1.5);
                        dc.DrawEllipse(mousePointBrush, mousePointPen,
                            new Point(nodes[i].X, nodes[i].Y),
                             this.m_iNodeRadius + 1, this.m_iNodeRadius + 1);
                    }
                    else
                    {
                        dc.DrawEllipse(new SolidColorBrush(Color.FromArgb(200, 255, 37, 79)), new Pen(new SolidColorBrush(Color.FromArgb(150, 255, 255, 255)), 1.5),
                            new Point(nodes[i].X, nodes[i].Y),
                             this.m_iNodeRadius, this.m_iNodeRadius);
                    }


                }
                else if (i == CurrentNodeIndex)
                {
                    // selected point
                    var selectedPointClr = Color.FromArgb(200, 255, 37, 79);
                    var selectedPointBrush = new SolidColorBrush(selectedPointClr);

                    var selectedPointPenClr = Color.FromArgb(255, 255, 255, 255);
                    var selectedPointPen = new Pen(new SolidColorBrush(selectedPointPenClr), 1.5);
                    dc.DrawEllipse(selectedPointBrush, selectedPointPen,
                        new Point(nodes[i].X, nodes[i].Y),
                         this.m_iNodeRadius + 2, this.m_iNodeRadius + 2);
                }

            }

            // 绘制mouse坐标信息
            if (currentIndex >= 0)
            {
                var thickPen = new Pen(txtBrush, thick);
                var tempValue = new FormattedText(xLables[currentIndex].X.ToString("F0"),
                    CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    geneTypeFace,
                    FontSiz,
                    txtBrush);

                var temprValue = new FormattedText(
                    xLables[currentIndex].Y.ToString("F0"),
                    CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    geneTypeFace,
                    FontSiz,
                    txtBrush);

                dc.DrawText(tempValue,
                    new Point(nodes[currentIndex].X - 2 * m_iNodeRadius, nodes[currentIndex].Y - m_iNodeRadius - 30));

                dc.DrawText(temprValue,
                    new Point(nodes[currentIndex].X - 2 * m_iNodeRadius, nodes[currentIndex].Y - m_iNodeRadius - 15));
            }

            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Square grid cells sized from the space offered: 22 pixels on the left and 15 on the
        /// right are reserved for labels, then divided by 10. For example, 300×250 gives
        /// (300-37)/10=26.3→26 and (250-25)/10=22.5→22, because Convert.ToInt32 rounds halves to
        /// even; the smaller, 22, makes a 220×220 grid.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            const int xAxisLeft = 22;
            const int yAxisBottom = 20;

            // An infinite constraint leaves the previous block size in place, starting from 10.
            if (!double.IsInfinity(constraint.Width))
                this.m_iGridBlockWidth = Convert.ToInt32((constraint.Width - xAxisLeft - 15) / 10);
            if (!double.IsInfinity(constraint.Height))
                this.m_iGridBlockHeight = Convert.ToInt32((constraint.Height - yAxisBottom - 5) / 10);

            if (this.m_iGridBlockWidth > this.m_iGridBlockHeight)
                this.m_iGridBlockWidth = this.m_iGridBlockHeight;

            if (this.m_iGridBlockWidth < this.m_iGridBlockHeight)
                this.m_iGridBlockHeight = this.m_iGridBlockWidth;

            this.m_iGridWidth = this.m_iGridBlockWidth * 10;
            this.m_iGridHeight = this.m_iGridBlockHeight * 10;
            this.m_iGridStartX = xAxisLeft;

            // y轴指纵轴间隔度
            int yAxisGap = 35;
            
            // The grid starts 35 pixels from the top, which leaves room for the hover readout
            // above the top nodes.
            this.m_iGridStartY = yAxisGap;

            // The pixel mapping may have changed, so every pixel node is recomputed from its
            // stored value.
            this.m_lCoorNodes.Clear();

            for (var i = 0; i < this.m_lRealNodes.Count; i++)
            {
                var coorPoint = transRealPointToCoorPoint(m_lRealNodes[i]);
                m_lCoorNodes.Add(coorPoint);
            }
            return base.MeasureOverride(constraint);
        }
        #endregion

        #region  通知修改


        /// <summary>
        /// Raised after every drag step, not only at the end of a drag. The event carries the value
        /// list.
        /// </summary>
        private void NodesChanged()
        {
            if (FanCurveChangedEvent != null)
                FanCurveChangedEvent(this, new FanCurveEventArgs()
                {
                    Nodes = this.m_lRealNodes
                });
        }

        #endregion

        #region 回调函数 

        /// <summary>
        /// Adopts the new collection by reference. A null value is ignored and leaves the current
        /// list and subscriptions unchanged.
        /// </summary>
        private static void TempMapFanLevelPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var control = d as FanCurveControl;
            if (null != control)
            {
                if (e.NewValue == null)
                    return;

                control.m_lRealNodes = control.FanCurve;


                // More than three points, or none, are replaced by the three defaults written into
                // the new collection. This runs before subscribing, so no change events fire yet.
                if (control.m_lRealNodes.Count > 3)
                {
                    control.resetNodes();
                }
                else if (control.m_lRealNodes.Count <= 0)
                {
                    control.resetNodes();
                }
                else
                {
                    // Called directly with null arguments to build the pixel list for a valid
                    // incoming collection; the handler reads neither argument.
                    control.NotifyCollectionChangedEventHandler(control.m_lRealNodes, null);
                }


                // Moves the change subscription from the old collection to the new one, so later
                // edits by either side keep the pixel list current.
                if (e.OldValue is ObservableCollection<Point> points)
                {
                    points.CollectionChanged -= control.NotifyCollectionChangedEventHandler;
                }

                if (e.NewValue is ObservableCollection<Point> points1)
                {
                    points1.CollectionChanged += control.NotifyCollectionChangedEventHandler;
                }
            }
        }

        /// <summary>
        /// Ignores what changed and rebuilds the whole pixel list from m_lRealNodes, then requests
        /// a redraw.
        /// </summary>
        private void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.m_lCoorNodes.Clear();

            for (var i = 0; i < this.m_lRealNodes.Count; i++)
            {
                var coorPoint = transRealPointToCoorPoint(m_lRealNodes[i]);
                m_lCoorNodes.Add(coorPoint);
            }

            InvalidateVisual();
        }


        #endregion
    }
}
