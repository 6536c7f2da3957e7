/*
 * Draws a filled curve on a Canvas from a list of integer levels. A new ItemSource triggers
 * DistanceBetween, which works out the pixel spacing from the set Width, Height and YMax.
 * DrawCurve then builds path markup through every point and parses it into one gradient-filled
 * Path, which is created on first use and reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace torveNex.App.Controls
{
    public class EqualizerChart : System.Windows.Controls.Canvas
    {
        public EqualizerChart()
        {
            this.Margin = new System.Windows.Thickness(0, 0, 0, 0);
        }
       
        /// <summary>
        /// Pixel step per list index and per value unit, set by DistanceBetween before each
        /// DrawCurve.
        /// </summary>
        double xInterval;
        double yInterval;
        Path AlinePath;
        public List<int> ItemSource
        {
            get { return (List<int>)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemSourceProperty =
              DependencyProperty.Register("ItemSource", typeof(List<int>), typeof(EqualizerChart), new PropertyMetadata(null, new PropertyChangedCallback(OnItemSourcePropertyChange)));
        /// <summary>
        /// Runs only when a different list is assigned. Changing the current list in place leaves
        /// the chart as drawn until DistanceBetween is called.
        /// </summary>
        private static void OnItemSourcePropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = d as EqualizerChart;
            if (g ==null)
            {
                return;
            }
            g.DistanceBetween();
        }
        /// <summary>
        /// y值的最大值
        /// </summary>
        public int YMax
        {
            get { return (int)GetValue(YMaxProperty); }
            set { SetValue(YMaxProperty, value); }
        }

        public static readonly DependencyProperty YMaxProperty =
                DependencyProperty.Register("YMax", typeof(int), typeof(EqualizerChart), new PropertyMetadata(24));

        public void DistanceBetween()
        {

            if (ItemSource == null || ItemSource.Count==0)
            {
                return;
            }
            // Uses the set Width and Height, not the actual size. For example, Width 300 with 7
            // points gives a 50-pixel step.
            xInterval = this.Width / (ItemSource.Count - 1);//计算每两个相邻点横向的距离            
            // With Height 120 and the default YMax of 24, each value unit is 5 pixels.
            yInterval = (double)this.Height / YMax;//计算每两个相邻点纵向的距离
            DrawCurve();
        }
        public void DrawCurve()
        {
            if (AlinePath == null)
            {
                // Built once: a vertical gradient from translucent white at the top to transparent
                // at the bottom.
                AlinePath = new Path();
                var brush = new System.Windows.Media.LinearGradientBrush();
                brush.StartPoint = new System.Windows.Point(0, 0);
                brush.EndPoint = new System.Windows.Point(0, 1);

                var gradientStop1 = new GradientStop();
                gradientStop1.Offset = 0;
                gradientStop1.Color =System.Windows.Media.Color.FromArgb(100, 255, 255, 255);
                brush.GradientStops.Add(gradientStop1);
                var gradientStop2 = new GradientStop();
                gradientStop2.Offset = 1;
                gradientStop2.Color = System.Windows.Media.Colors.Transparent;
                brush.GradientStops.Add(gradientStop2);

                AlinePath.Fill = brush;
                Children.Add(AlinePath);
            }           
            // Starts at the bottom-left corner. The coordinates that follow, with no command
            // letter, are read as line segments.
            string pathStr = "M5," + Height.ToString(CultureInfo.InvariantCulture) + " ";
            for (int i = 0; i < ItemSource.Count; i++)
            {
                // Values are shifted by 12, so with YMax 24 the range -12 to 12 spans the full
                // height. With Height 120, 0 lands at y 60, and 12 lands at y 0. Both axes are
                // truncated to whole pixels.
                var point = new Point((i)*xInterval+5, Height - (ItemSource[i] + 12) * yInterval);
                pathStr += (int)point.X + "," + (int)point.Y + " ";
            }
            AlinePath.Data = null;

            // Ends at the bottom-right corner so the fill closes along the baseline. All x values
            // carry the same 5-pixel offset.
            pathStr += (Width + 5).ToString(CultureInfo.InvariantCulture) + "," + Height.ToString(CultureInfo.InvariantCulture);
            try
            {
                // Data was cleared first, so if parsing fails the chart shows nothing instead of
                // the previous curve.
                AlinePath.Data = Geometry.Parse(pathStr);
                if (!Children.Contains(AlinePath))
                {
                    Children.Add(AlinePath);
                }
               
            }
            catch (Exception)
            {
            }
        }
    }

}
