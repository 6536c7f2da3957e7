/*
 * Draws an editable fan curve on a ten-by-ten grid where X is temperature and Y is PWM percent,
 * both kept as 0-100 values, and lets the user drag its nodes with the mouse. Each node is held
 * twice, index-aligned. m_lRealNodes holds the values and, once FanCurve is set, is that very
 * collection. m_lCoorNodes holds pixel positions, rebuilt whenever layout, the bound collection or
 * its contents change. Button-down picks a node, each mouse move drags it and pushes its
 * neighbours so the curve stays non-decreasing and raises MBFanCurveChangedEvent, and button-up or
 * capture loss ends the drag. OnRender builds the grid, shaded band, polyline, node circles, hover
 * values and an optional current-point marker from both lists.
 */
using torveNex.ConfigManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    /// <summary>
    /// Handler signature for MBFanCurveChangedEvent; sender is the control and the args carry its
    /// real-node collection.
    /// </summary>
    public delegate void MBFanCurveChangedDelegate(object sender, MBFanCurveEventArgs e);

    /// <summary>
    /// Everything is drawn directly in OnRender, and hit-testing and drawing agree only while
    /// m_lCoorNodes and m_lRealNodes stay the same length and order.
    /// </summary>
    public class MBFanCurveControl : Control
    {
        /// <summary>
        /// Raised from OnMouseMove on every move while a node is dragged, not once per drag; resets
        /// and bound-collection changes do not raise it.
        /// </summary>
        public event MBFanCurveChangedDelegate MBFanCurveChangedEvent;

        /// <summary>
        /// Grid size in pixels; these starting values last only until MeasureOverride sets them to
        /// ten blocks each way.
        /// </summary>
        private int m_iGridWidth = 200;
        private int m_iGridHeight = 100;

        /// <summary>
        /// Pixel size of one grid cell, recomputed by MeasureOverride from the available size.
        /// </summary>
        private int m_iGridBlockWidth = 20;
        private int m_iGridBlockHeight = 10;

        /// <summary>
        /// Pixel position of the grid's top-left corner; zero until the first MeasureOverride fixes
        /// it at (22, 35), so pixels mapped earlier are off until that pass remaps them.
        /// </summary>
        private int m_iGridStartX;
        private int m_iGridStartY;

        /// <summary>
        /// Half the side of each node's square hit area, and the radius of its drawn circle, which
        /// grows by 1 on hover and by 2 while dragged.
        /// </summary>
        private int m_iNodeRadius = 6;

        /// <summary>
        /// Several places rebuild this list wholesale from m_lRealNodes, so a change made only here
        /// is lost at the next rebuild.
        /// </summary>
        private List<Point> m_lCoorNodes = new List<Point>();
        /// <summary>
        /// Values as (temperature, PWM) in 0-100; the FanCurve callback replaces this with the
        /// bound collection, so drags edit that collection in place.
        /// </summary>
        private ObservableCollection<Point> m_lRealNodes = new ObservableCollection<Point>();
        private List<Point> m_lOldRealNodes = new List<Point>();

        /// <summary>
        /// Node being dragged, -1 for none; set on button-down over a node and cleared on button-up
        /// or capture loss.
        /// </summary>
        private int m_CurrentNodeIndex = -1;
        /// <summary>
        /// Node under the pointer, -1 for none; recomputed from scratch on every mouse move.
        /// </summary>
        private int m_MouseOverNodeIndex = -1;
        /// <summary>
        /// Flips Y because screen Y grows downward; with the grid at (22, 35) and 200 by 100
        /// pixels, pixel (122, 115) gives (50, 20). Pixels outside the grid give values outside
        /// 0-100, which is why OnMouseMove clamps first.
        /// </summary>
        private Point transCoorPointToRealPoint(Point coorPoint)
        {
            Point ret = new Point();
            ret.X = (coorPoint.X - m_iGridStartX) / m_iGridWidth * 100;
            ret.Y = (m_iGridStartY + m_iGridHeight - coorPoint.Y) / m_iGridHeight * 100;
            return ret;
        }

        /// <summary>
        /// With the same geometry (50, 20) maps back to (122, 115); the result depends on the
        /// current grid fields, so stored pixels go stale whenever MeasureOverride changes them.
        /// </summary>
        private Point transRealPointToCoorPoint(Point realPoint)
        {
            Point ret = new Point();
            ret.X = realPoint.X / 100 * m_iGridWidth + m_iGridStartX;
            ret.Y = m_iGridStartY + m_iGridHeight - realPoint.Y / 100 * m_iGridHeight;
            return ret;
        }
        #region override function

        /// <summary>
        /// Double clicks take no action here; selecting and dragging rely only on the button-down,
        /// move and button-up handlers.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            e.Handled = true;

            base.OnMouseMove(e);
            Point cur = e.GetPosition(this);
            // The hit area is a square of side 2 * m_iNodeRadius, and where hit areas overlap the
            // lowest index wins.
            m_MouseOverNodeIndex = -1;
            for (int i = 0; i < m_lCoorNodes.Count; i++)
            {
                if (Math.Abs(cur.X - m_lCoorNodes[i].X) <= m_iNodeRadius)
                {
                    if (Math.Abs(cur.Y - m_lCoorNodes[i].Y) <= m_iNodeRadius)
                    {
                        m_MouseOverNodeIndex = i;
                        break;
                    }
                }
            }
            if (m_CurrentNodeIndex >= 0)
            {
                Point temp = cur;
                // Clamping to the grid rectangle keeps the dragged node's values within 0-100,
                // even when the captured pointer leaves the control.
                if (temp.X < m_iGridStartX)
                {
                    temp.X = m_iGridStartX;
                }
                if (temp.X > m_iGridStartX + m_iGridWidth)
                {
                    temp.X = m_iGridStartX + m_iGridWidth;
                }
                if (temp.Y < m_iGridStartY)
                {
                    temp.Y = m_iGridStartY;
                }
                if (temp.Y > m_iGridStartY + m_iGridHeight)
                {
                    temp.Y = m_iGridStartY + m_iGridHeight;
                }
                m_lCoorNodes[m_CurrentNodeIndex] = temp;
                // This write raises CollectionChanged; when the list is the bound FanCurve
                // collection, the handler rebuilds all of m_lCoorNodes from these values, so both
                // lists must already agree at this point.
                m_lRealNodes[m_CurrentNodeIndex] = transCoorPointToRealPoint(temp);
                // No earlier node may lie right of the dragged one, so temperatures stay
                // non-decreasing by index; dragging node 2 to 60 pulls a node 1 at 70 back to 60.
                for (int i = m_CurrentNodeIndex - 1; i >= 0; i--)
                {
                    if (m_lCoorNodes[i].X >= m_lCoorNodes[m_CurrentNodeIndex].X)
                    {
                        m_lCoorNodes[i] = new Point(m_lCoorNodes[m_CurrentNodeIndex].X, m_lCoorNodes[i].Y);
                        m_lRealNodes[i] = transCoorPointToRealPoint(m_lCoorNodes[i]);
                    }
                }
                // Later nodes at or left of the dragged X are pushed to it, so a drag can shove
                // neighbours along the temperature axis.
                for (int i = m_CurrentNodeIndex + 1; i < m_lCoorNodes.Count; i++)
                {
                    if (m_lCoorNodes[i].X <= m_lCoorNodes[m_CurrentNodeIndex].X)
                    {
                        m_lCoorNodes[i] = new Point(m_lCoorNodes[m_CurrentNodeIndex].X, m_lCoorNodes[i].Y);
                        m_lRealNodes[i] = transCoorPointToRealPoint(m_lCoorNodes[i]);
                    }
                }


                // A smaller pixel Y is a higher PWM, so earlier nodes at or above the dragged one
                // are lowered to its level, keeping PWM non-decreasing by index.
                for (int i = m_CurrentNodeIndex - 1; i >= 0; i--)
                {
                    if (m_lCoorNodes[i].Y <= m_lCoorNodes[m_CurrentNodeIndex].Y)
                    {
                        m_lCoorNodes[i] = new Point(m_lCoorNodes[i].X, m_lCoorNodes[m_CurrentNodeIndex].Y);
                        m_lRealNodes[i] = transCoorPointToRealPoint(m_lCoorNodes[i]);
                    }
                }
                // Later nodes at or below the dragged one are raised to its level.
                for (int i = m_CurrentNodeIndex + 1; i < m_lCoorNodes.Count; i++)
                {
                    if (m_lCoorNodes[i].Y >= m_lCoorNodes[m_CurrentNodeIndex].Y)
                    {
                        m_lCoorNodes[i] = new Point(m_lCoorNodes[i].X, m_lCoorNodes[m_CurrentNodeIndex].Y);
                        m_lRealNodes[i] = transCoorPointToRealPoint(m_lCoorNodes[i]);
                    }
                }
                NodesChanged();
            }
            // Redraws even without a drag so the hover highlight and value text follow the
            // pointer.
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            Point cur = e.GetPosition(this);
            // Capturing the mouse keeps moves arriving while the pointer is outside the control; a
            // click on empty space leaves m_CurrentNodeIndex as it was.
            for (int i = 0; i < m_lCoorNodes.Count; i++)
            {
                if (Math.Abs(cur.X - m_lCoorNodes[i].X) <= m_iNodeRadius)
                {
                    if (Math.Abs(cur.Y - m_lCoorNodes[i].Y) <= m_iNodeRadius)
                    {
                        m_CurrentNodeIndex = i;
                        CaptureMouse();
                        break;
                    }
                }
            }
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            // When this control held capture, the release also raises LostMouseCapture, which
            // clears the index a second time.
            m_CurrentNodeIndex = -1;
            ReleaseMouseCapture();
            InvalidateVisual();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // Covers capture taken away without a button-up, so no drag stays active after the
            // button is released.
            m_CurrentNodeIndex = -1;
            InvalidateVisual();
        }

        private List<Point> getTemperatureCorrespondsToFanSpeed()
        {
            // ToList makes a new list of Point values, so changing it leaves the control's nodes
            // alone.
            return m_lRealNodes.ToList();
        }

        private void setTemperatureCorrespondsToFanSpeed([In] IEnumerable<Point> datas)
        {
            // Null is ignored; otherwise the values go into the current real-node collection,
            // which may be the bound FanCurve collection.
            if (datas == null)
                return;
            m_lRealNodes.Clear();
            foreach (var item in datas)
            {
                m_lRealNodes.Add(item);
            }
            // More than four points falls back to the defaults; zero points keeps an empty curve,
            // whereas the FanCurve callback resets on zero as well.
            if (m_lRealNodes.Count() > 4)
            {
                resetNodes();
                return;
            }
            m_lCoorNodes.Clear();
            for (int i = 0; i < m_lRealNodes.Count; i++)
            {
                Point p = transRealPointToCoorPoint(m_lRealNodes[i]);
                m_lCoorNodes.Add(p);
            }
            InvalidateVisual();
        }

        private void resetNodes()
        {
            // Defaults are (20,20), (40,40), (60,60), (80,100) when Is4Point, else (30,20),
            // (50,50), (80,90), written into whatever collection m_lRealNodes currently is.
            m_lRealNodes.Clear();
            if (Is4Point)
            {
                m_lRealNodes.Add(new Point(20, 20));
                m_lRealNodes.Add(new Point(40, 40));
                m_lRealNodes.Add(new Point(60, 60));
                m_lRealNodes.Add(new Point(80, 100));
            }
            else
            {
                m_lRealNodes.Add(new Point(30, 20));
                m_lRealNodes.Add(new Point(50, 50));
                m_lRealNodes.Add(new Point(80, 90));
            }

            // Pixels use the current grid fields, so a reset before the first measure is corrected
            // once MeasureOverride remaps them.
            m_lCoorNodes.Clear();
            if (Is4Point)
            {
                m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(20, 20)));
                m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(40, 40)));
                m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(60, 60)));
                m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(80, 100)));
            }
            else
            {
                m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(30, 20)));
                m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(50, 50)));
                m_lCoorNodes.Add(transRealPointToCoorPoint(new Point(80, 90)));
            }
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            DrawingContext dc = drawingContext;
            dc.DrawRectangle(this.Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));

            #region 画网格
            Point realPoint = transRealPointToCoorPoint(new Point(100, 0));
            double minX = realPoint.X;
            realPoint = transRealPointToCoorPoint(new Point(0, 0));
            double maxX = realPoint.X;
            realPoint = transRealPointToCoorPoint(new Point(0, 0));
            double minY = realPoint.Y;
            realPoint = transRealPointToCoorPoint(new Point(0, 20));
            double maxY = realPoint.Y;
            int iTemp = 0;
            // Opaque white is for text and axes; the same white at alpha 50 gives the faint grid
            // lines.
            Color color = new Color() { A = 255, R = 255, G = 255, B = 255 };
            SolidColorBrush solidColorTextBrush = new SolidColorBrush(color);
            color = new Color() { A = 50, R = 255, G = 255, B = 255 };
            SolidColorBrush solidColorBrush = new SolidColorBrush(color);
            double fontSize = 11;
            double borderWidth = 1;
            Pen pen = new Pen(solidColorBrush, borderWidth);
            Typeface typeface = new Typeface(new FontFamily("Arial"),
               FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            // Eleven passes with iTemp = 10 * i: each draws a horizontal line and, from 10 up, a
            // left label, while even passes also add a vertical line and bottom label at 0, 20 ...
            // 100.
            for (int i = 0; i <= 10; i++)
            {
                FormattedText formattedText = new FormattedText(iTemp.ToString(), CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, typeface, fontSize, solidColorTextBrush);
                if (iTemp != 0)
                {
                    dc.DrawText(new FormattedText(iTemp.ToString(), CultureInfo.CurrentCulture,
                     FlowDirection.LeftToRight, typeface, fontSize, solidColorTextBrush), new Point(0, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight - 5));
                }
                dc.DrawLine(pen, new Point(m_iGridStartX, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight),
                    new Point(m_iGridStartX + m_iGridWidth, m_iGridStartY + m_iGridHeight - i * m_iGridBlockHeight));
                if (i % 2 == 0)
                {
                    // The label x uses integer division: with block 20 and i = 4, 22 + 80 - 10 +
                    // 10 = 102.
                    dc.DrawText(formattedText,
                         new Point(m_iGridStartX + i * m_iGridBlockWidth - m_iGridBlockWidth / 2 + 10, m_iGridStartY + m_iGridHeight + 10));
                    dc.DrawLine(pen,
                       new Point(m_iGridStartX + i * m_iGridBlockWidth, m_iGridStartY + m_iGridHeight),
                       new Point(m_iGridStartX + i * m_iGridBlockWidth, m_iGridStartY));
                }
                iTemp += 10;
            }
            color = new Color() { A = 50, R = 255, G = 50, B = 50 };
            SolidColorBrush solidColorCalmBrush = new SolidColorBrush(color);
            Pen penTmep = new Pen(solidColorTextBrush, 0);
            // A translucent red band spans the full width over the bottom 20 PWM (two blocks) for
            // NbCpu or 60 (six blocks) for NbGpu; other fan types get no band.
            if (FanType == MBFanType.NbCpu)
            {
                dc.DrawRectangle(solidColorCalmBrush, penTmep, new Rect(m_iGridStartX, m_iGridStartY + m_iGridHeight - m_iGridBlockHeight * 2,
                    m_iGridBlockWidth * 10, m_iGridBlockHeight * 2));
            }
            else if (FanType == MBFanType.NbGpu)
            {
                dc.DrawRectangle(solidColorCalmBrush, penTmep, new Rect(m_iGridStartX, m_iGridStartY + m_iGridHeight - m_iGridBlockHeight * 6,
                    m_iGridBlockWidth * 10, m_iGridBlockHeight * 6));
            }
            pen = new Pen(new SolidColorBrush(Colors.White), borderWidth);
            dc.DrawLine(pen, new Point(m_iGridStartX, m_iGridStartY), new Point(m_iGridStartX, m_iGridStartY + m_iGridHeight));
            dc.DrawLine(pen, new Point(m_iGridStartX, m_iGridStartY + m_iGridHeight),
                new Point(m_iGridStartX + m_iGridWidth, m_iGridStartY + m_iGridHeight));
            #endregion
            List<Point> coor = new List<Point>();
            List<Point> real = new List<Point>();
            int iIndex = m_MouseOverNodeIndex;
            int iIndex2 = m_CurrentNodeIndex;
            // Unless IsNVCurve, fixed points at (0,0) and (70,100) wrap the nodes, and the hover
            // and drag indexes shift by one to keep naming the same node.
            if (IsNVCurve == false)
            {
                coor.Add(transRealPointToCoorPoint(new Point(0, 0)));
                if (m_lCoorNodes != null)
                    coor.AddRange(m_lCoorNodes);
                coor.Add(transRealPointToCoorPoint(new Point(70, 100)));
                real.Add(new Point(0, 0));
                if (m_lRealNodes != null)
                    real.AddRange(m_lRealNodes);
                real.Add(new Point(70, 100));
                iIndex = m_MouseOverNodeIndex >= 0 ? m_MouseOverNodeIndex + 1 : m_MouseOverNodeIndex;
                iIndex2 = m_CurrentNodeIndex >= 0 ? m_CurrentNodeIndex + 1 : m_CurrentNodeIndex;
            }
            else
            {
                if (m_lCoorNodes != null)
                    coor.AddRange(m_lCoorNodes);
                if (m_lRealNodes != null)
                    real.AddRange(m_lRealNodes);
            }
            // Segment 0 runs flat from the first list point's X at the first node's level and the
            // last runs flat to the right edge; with endpoints (six points) the (70,100) point is
            // never reached.
            if (Is4Point)
            {
                for (int i = 0; i < coor.Count() - 1; i++)
                {
                    if (i == 0)
                    {
                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), borderWidth), new Point(coor[i].X, coor[i + 1].Y), coor[i + 1]);
                    }
                    else if (i == coor.Count() - 2)
                    {
                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), borderWidth), new Point(coor[i].X, coor[i].Y), transRealPointToCoorPoint(new Point(100, real[i].Y)));
                    }
                    else
                    {
                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), borderWidth), coor[i], coor[i + 1]);
                    }
                }
            }
            else
            {
                // Nothing is drawn from the second-to-last point, so with endpoints and three
                // nodes (five points) the line stops at the third node.
                for (int i = 0; i < coor.Count() - 1; i++)
                {
                    if (i == 0)
                    {
                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), borderWidth), new Point(coor[i].X, coor[i + 1].Y), coor[i + 1]);
                    }
                    else if (i == coor.Count() - 2)
                    {

                    }
                    else if ((i == coor.Count() - 3) && IsITELine)
                    {
                        // With IsITELine the point at count - 3, the second node in that
                        // five-point case, rises to 100 PWM and runs flat to the right edge,
                        // leaving the third node unconnected.
                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), borderWidth), new Point(coor[i].X, coor[i].Y), transRealPointToCoorPoint(new Point(real[i].X, 100)));
                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), borderWidth), transRealPointToCoorPoint(new Point(real[i].X, 100)), transRealPointToCoorPoint(new Point(100, 100)));

                    }
                    else
                    {
                        dc.DrawLine(new Pen(new SolidColorBrush(Colors.White), borderWidth), coor[i], coor[i + 1]);
                    }
                }

            }

            FormattedText xFormattedText = new FormattedText("PWM (%)", CultureInfo.CurrentCulture,
                  FlowDirection.LeftToRight, typeface, fontSize, solidColorTextBrush);
            FormattedText yFormattedText = new FormattedText("(°C)", CultureInfo.CurrentCulture,
                     FlowDirection.LeftToRight, typeface, fontSize, solidColorTextBrush);
            // PWM labels the vertical axis at the top left and temperature the horizontal one past
            // the bottom right.
            dc.DrawText(xFormattedText, new Point(-5, m_iGridStartY - 25));
            dc.DrawText(yFormattedText, new Point(m_iGridStartX + m_iGridWidth + 25, m_iGridStartY + m_iGridHeight + 9));
            if (IsShowRound)
            {
                for (int i = 0; i < coor.Count(); i++)
                {
                    if (Is4Point)
                    {
                        // With endpoints this skips only the first and last entries, so six points
                        // give circles at indexes 1 to 4, all four nodes.
                        if (i == 0)
                            continue;
                        else if (i < coor.Count() - 1)
                        {
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // The first entry and the last two are skipped, so five points give
                        // circles only at 1 and 2; the third node gets none yet stays hit-testable
                        // in OnMouseMove.
                        if (i == 0 || i >= coor.Count() - 2)
                            continue;
                    }
                    //经过的点
                    if (i != iIndex2 && i != iIndex)
                    {
                        // Idle nodes use the plain radius; a hovered node grows by 1 only while
                        // nothing is dragged, and the dragged node grows by 2 whatever the hover.
                        color = new Color() { A = 255, R = 218, G = 43, B = 46 };
                        SolidColorBrush solidBodyBrush = new SolidColorBrush(color);
                        color = new Color() { A = 150, R = 255, G = 255, B = 255 };
                        Pen borderPen = new Pen(new SolidColorBrush(color), 1.5);
                        dc.DrawEllipse(solidBodyBrush, borderPen, coor[i], m_iNodeRadius, m_iNodeRadius);
                    }//鼠标经过的点
                    else if (i != iIndex2 && i == iIndex)
                    {
                        if (iIndex2 < 0)
                        {
                            color = new Color() { A = 200, R = 255, G = 37, B = 79 };
                            SolidColorBrush solidBodyBrush = new SolidColorBrush(color);
                            color = new Color() { A = 200, R = 255, G = 255, B = 255 };
                            Pen borderPen = new Pen(new SolidColorBrush(color), 1.5);
                            dc.DrawEllipse(solidBodyBrush, borderPen, coor[i], m_iNodeRadius + 1, m_iNodeRadius + 1);
                        }
                        else
                        {
                            color = new Color() { A = 255, R = 218, G = 43, B = 46 };
                            SolidColorBrush solidBodyBrush = new SolidColorBrush(color);
                            color = new Color() { A = 150, R = 255, G = 255, B = 255 };
                            Pen borderPen = new Pen(new SolidColorBrush(color), 1.5);
                            dc.DrawEllipse(solidBodyBrush, borderPen, coor[i], m_iNodeRadius, m_iNodeRadius);
                        }
                    }//当前点
                    else if (i == iIndex2)
                    {
                        color = new Color() { A = 200, R = 255, G = 37, B = 79 };
                        SolidColorBrush solidBodyBrush = new SolidColorBrush(color);
                        color = new Color() { A = 255, R = 255, G = 255, B = 255 };
                        Pen borderPen = new Pen(new SolidColorBrush(color), 1.5);
                        dc.DrawEllipse(solidBodyBrush, borderPen, coor[i], m_iNodeRadius + 2, m_iNodeRadius + 2);
                    }
                }

                // 数值悬浮提示文字
                if (iIndex >= 0 && iIndex != m_lRealNodes.Count() || iIndex >= 0 && Is4Point == true)
                {
                    // The cursor is set on this control only, so other controls keep their own
                    // cursors.
                    if (Cursor != System.Windows.Input.Cursors.Hand)
                    {
                        Cursor = System.Windows.Input.Cursors.Hand;
                    }
                    // Without IsNVCurve, iIndex equal to the node count means the last node;
                    // outside 4-point mode its value text is suppressed, like its circle.
                    Pen textPen = new Pen(solidColorTextBrush, borderWidth);
                    // F0 rounds to whole units, so 49.6 shows as 50℃; temperature sits 30 pixels
                    // and PWM 15 pixels above the node.
                    FormattedText xTempFormattedText = new FormattedText(real[iIndex].X.ToString("F0") + "℃", CultureInfo.CurrentCulture,
                      FlowDirection.LeftToRight, typeface, fontSize, solidColorTextBrush);
                    FormattedText yTempFormattedText = new FormattedText(real[iIndex].Y.ToString("F0") + "%", CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, typeface, fontSize, solidColorTextBrush);


                    dc.DrawText(xTempFormattedText, new Point(coor[iIndex].X - 2 * m_iNodeRadius, coor[iIndex].Y - m_iNodeRadius - 30));
                    dc.DrawText(yTempFormattedText, new Point(coor[iIndex].X - 2 * m_iNodeRadius, coor[iIndex].Y - m_iNodeRadius - 15));
                }
                else
                {
                    // Cursor changes happen only while IsShowRound is set.
                    if (Cursor != System.Windows.Input.Cursors.Arrow)
                    {
                        Cursor = System.Windows.Input.Cursors.Arrow;
                    }
                }
            }
            if (IsShowCurrentRound)
            {
                Pen borderPen = new Pen(solidColorTextBrush, borderWidth);
                // CurrentPoint is in 0-100 value units, and its marker is drawn last, above the
                // curve and nodes.
                Point pCoorPoint = transRealPointToCoorPoint(CurrentPoint);
                color = new Color() { A = 255, R = 255, G = 140, B = 0 };
                SolidColorBrush solidBodyBrush = new SolidColorBrush(color);
                color = new Color() { A = 200, R = 255, G = 255, B = 255 };
                borderPen = new Pen(new SolidColorBrush(color), 1.5);
                dc.DrawEllipse(solidBodyBrush, borderPen, pCoorPoint, m_iNodeRadius + 1, m_iNodeRadius + 1);
            }
            base.OnRender(drawingContext);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            double leftEdge = 22;
            double bottomEdge = 20;
            // The grid width spans 10 blocks, and each block is one tenth of the width that
            // remains after the 22 left and 15 right margins. An unbounded dimension keeps the
            // previous block size.
            if (!double.IsInfinity(constraint.Width))
                m_iGridBlockWidth = Convert.ToInt32((constraint.Width - leftEdge - 15) / 10);
            if (!double.IsInfinity(constraint.Height))
                m_iGridBlockHeight = Convert.ToInt32((constraint.Height - bottomEdge - 5) / 10);
            // A 237-pixel-wide constraint gives (237 - 37) / 10 = 20 per block, a 200-pixel grid;
            // Convert.ToInt32 rounds to nearest, so 20.6 would become 21.
            m_iGridWidth = m_iGridBlockWidth * 10;
            m_iGridHeight = m_iGridBlockHeight * 10;
            m_iGridStartX = (int)leftEdge;
            // The origin stays at (22, 35) whatever the size.
            m_iGridStartY = 35;
            // Geometry just changed, so every pixel position is remapped from the unchanged
            // values.
            m_lCoorNodes.Clear();
            for (int i = 0; i < m_lRealNodes.Count; i++)
            {
                Point p = transRealPointToCoorPoint(m_lRealNodes[i]);
                m_lCoorNodes.Add(p);
            }
            // Sizing itself is left to the base class; this override updates the grid fields as a
            // side effect.
            return base.MeasureOverride(constraint);
        }

        #endregion

        #region Custom Event
        private void NodesChanged()
        {
            // Without subscribers nothing happens; otherwise handlers get m_lRealNodes as Nodes.
            if (MBFanCurveChangedEvent != null)
            {
                MBFanCurveChangedEvent.Invoke(this, new MBFanCurveEventArgs() { Nodes = m_lRealNodes });
            }
        }
        #endregion


        #region 依赖属性
        /// <summary>
        /// Drags change the bound collection's contents rather than assigning a new collection, so
        /// the source sees edits through the collection, not through this property.
        /// </summary>
        public static readonly DependencyProperty FanCurveProperty =
            DependencyProperty.Register("FanCurve", typeof(ObservableCollection<Point>), typeof(MBFanCurveControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender| FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            TempMapFanLevelPropertyChangedCallback));
        public ObservableCollection<Point> FanCurve
        {
            get { return (ObservableCollection<Point>)GetValue(FanCurveProperty); }
            set { SetValue(FanCurveProperty, value); }
        }
        /// <summary>
        /// A null new value returns early and keeps the previous nodes. Otherwise the new
        /// collection itself becomes m_lRealNodes. A count above four or of zero is overwritten in
        /// place with the defaults, altering the caller's collection, and any other count just gets
        /// its pixels mapped.
        /// </summary>
        private static void TempMapFanLevelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MBFanCurveControl subView = d as MBFanCurveControl;
            if (subView != null )
            {
                if (e.NewValue == null)
                    return;
                subView.m_lRealNodes = subView.FanCurve;
                if (subView.m_lRealNodes.Count() > 4 || subView.m_lRealNodes.Count()<=0)
                {
                    subView.resetNodes();
                }
                else
                {
                    subView.m_lCoorNodes.Clear();
                    foreach (var item in subView.m_lRealNodes)
                    {
                        subView.m_lCoorNodes.Add(subView.transRealPointToCoorPoint(item));
                    }
                }
                // Subscription comes after the reset, so the reset's own Clear and Add calls do
                // not reach the handler; resetNodes maps pixels itself.
                ObservableCollection<Point> oldCollection = e.OldValue as ObservableCollection<Point>;
                if (oldCollection != null)
                {
                    oldCollection.CollectionChanged -= subView.NotifyCollectionChangedEventHandler;
                }
                ObservableCollection<Point> newCollection = e.NewValue as ObservableCollection<Point>;
                if (newCollection != null)
                {
                    newCollection.CollectionChanged += subView.NotifyCollectionChangedEventHandler;
                }
            }
        }
        /// <summary>
        /// Ignores the args and remaps every pixel from m_lRealNodes, the subscribed collection, so
        /// any add, remove, replace or clear, drag writes included, ends here.
        /// </summary>
        private void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            m_lCoorNodes.Clear();
            for (int i = 0; i < m_lRealNodes.Count; i++)
            {
                Point p = transRealPointToCoorPoint(m_lRealNodes[i]);
                m_lCoorNodes.Add(p);
            }
            this.InvalidateVisual();
        }


        /// <summary>
        /// When true the nodes are drawn as given, with no implicit (0,0) start or (70,100) end.
        /// </summary>
        public static readonly DependencyProperty IsNVCurveProperty =
            DependencyProperty.Register("IsNVCurve", typeof(bool), typeof(MBFanCurveControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
        public bool IsNVCurve
        {
            get { return (bool)GetValue(IsNVCurveProperty); }
            set { SetValue(IsNVCurveProperty, value); }
        }

        /// <summary>
        /// Shown as a marker only when IsShowCurrentRound is set.
        /// </summary>
        public static readonly DependencyProperty CurrentPointProperty = DependencyProperty.Register("CurrentPoint", typeof(Point), typeof(MBFanCurveControl),
            new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.AffectsRender));
        public Point CurrentPoint
        {
            get { return (Point)GetValue(CurrentPointProperty); }
            set { SetValue(CurrentPointProperty, value); }
        }
        /// <summary>
        /// Enables node circles, hover value text and the hand cursor; plain PropertyMetadata, so a
        /// change waits for the next render.
        /// </summary>
        public static readonly DependencyProperty IsShowRoundProperty = DependencyProperty.Register("IsShowRound", typeof(bool), typeof(MBFanCurveControl),
            new PropertyMetadata(false));

        public bool IsShowRound
        {
            get { return (bool)GetValue(IsShowRoundProperty); }
            set { SetValue(IsShowRoundProperty, value); }
        }

        /// <summary>
        /// Shows the CurrentPoint marker; also without render flags.
        /// </summary>
        public static readonly DependencyProperty IsShowCurrentRoundProperty = DependencyProperty.Register("IsShowCurrentRound", typeof(bool), typeof(MBFanCurveControl),
            new PropertyMetadata(false));
        public bool IsShowCurrentRound
        {
            get { return (bool)GetValue(IsShowCurrentRoundProperty); }
            set { SetValue(IsShowCurrentRoundProperty, value); }
        }

        /// <summary>
        /// Read only in the drawing branch for when Is4Point is false.
        /// </summary>
        public static readonly DependencyProperty IsITELineProperty = DependencyProperty.Register("IsITELine", typeof(bool), typeof(MBFanCurveControl),
            new PropertyMetadata(false));

        public bool IsITELine
        {
            get { return (bool)GetValue(IsITELineProperty); }
            set { SetValue(IsITELineProperty, value); }
        }

        /// <summary>
        /// Chooses the defaults in resetNodes and the 4-point drawing and circle rules; switching
        /// it leaves the existing nodes unchanged.
        /// </summary>
        public static readonly DependencyProperty Is4PointProperty = DependencyProperty.Register("Is4Point", typeof(bool), typeof(MBFanCurveControl),
            new PropertyMetadata(false));
        public bool Is4Point
        {
            get { return (bool)GetValue(Is4PointProperty); }
            set { SetValue(Is4PointProperty, value); }
        }

        /// <summary>
        /// Selects the height of the shaded band; NbCpu by default.
        /// </summary>
        public static readonly DependencyProperty FanTypeProperty = DependencyProperty.Register("FanType", typeof(MBFanType), typeof(MBFanCurveControl),
            new PropertyMetadata(MBFanType.NbCpu));
        public MBFanType FanType
        {
            get { return (MBFanType)GetValue(FanTypeProperty); }
            set { SetValue(FanTypeProperty, value); }
        }
        #endregion
    }
}
