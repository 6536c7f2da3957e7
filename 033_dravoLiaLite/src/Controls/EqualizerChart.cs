/*
 * Draws one filled curve on a canvas from a list of band levels, using the canvas's explicit Width
 * and Height. Setting ItemSource to a new list recomputes the pixel spacing per band and per level
 * step, then rebuilds a path string. The string is parsed into the geometry of a single reused
 * Path with a fading fill. Editing the current list in place does not trigger a redraw, because
 * the callback fires only when the property value changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace dravoLia.Lite.Controls
{
    public class EqualizerChart : Canvas
    {
        public EqualizerChart()
        {
            this.Margin = new Thickness(0);
        }
        /// <summary>
        /// 定义ItemSource属性
        /// </summary>
        public List<int> ItemSource
        {
            get => (List<int>)GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }

        public static readonly DependencyProperty ItemSourceProperty =
            DependencyProperty.Register("ItemSource", typeof(List<int>), typeof(EqualizerChart), new PropertyMetadata(null, OnItemSourcePropertyChange));

        private static void OnItemSourcePropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is EqualizerChart s))
            {
                return;
            }
            s.DistanceBetween();
        }

        public int YMax
        {
            get => (int)GetValue(YMaxProperty);
            set => SetValue(YMaxProperty, value);
        }
        /// <summary>
        /// The number of level steps spanned by the full height. With the default 24 and the +12
        /// shift in DrawCurve, levels from -12 to 12 fill the chart.
        /// </summary>
        public static readonly DependencyProperty YMaxProperty =
            DependencyProperty.Register("YMax", typeof(int), typeof(EqualizerChart), new PropertyMetadata(24));

        private double xInterval;
        private double yInterval;
        /// <summary>
        /// This uses Width and Height, not ActualWidth and ActualHeight, so both must be set
        /// explicitly. Example: Width 300 with 7 bands gives 50 px between points, and Height 120
        /// with YMax 24 gives 5 px per level.
        /// </summary>
        public void DistanceBetween()
        {
            if (this.ItemSource == null)
            {
                return;
            }

            if (this.ItemSource.Count == 0)
            {
                return;
            }
            this.xInterval = this.Width / (this.ItemSource.Count - 1);

            this.yInterval = this.Height / YMax;
            this.DrawCurve();
        }

        /// <summary>
        /// Created on the first draw and reused afterwards. Later draws replace only its Data.
        /// </summary>
        private Path AlinePath;
        public void DrawCurve()
        {
            if (this.AlinePath == null)
            {
                this.AlinePath = new Path();
                // A vertical fade from translucent white at the top to transparent at the bottom.
                System.Windows.Media.LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
                linearGradientBrush.StartPoint = new System.Windows.Point(0, 0);
                linearGradientBrush.EndPoint = new System.Windows.Point(0, 1);
                GradientStop firstgradientStop = new GradientStop();
                firstgradientStop.Offset = 0;
                firstgradientStop.Color = Color.FromArgb(100, 255, 255, 255);
                linearGradientBrush.GradientStops.Add(firstgradientStop);
                GradientStop gradientStop = new GradientStop();
                gradientStop.Offset = 1;
                gradientStop.Color = Colors.Transparent;
                linearGradientBrush.GradientStops.Add(gradientStop);
                this.AlinePath.Fill = linearGradientBrush;
                this.Children.Add(this.AlinePath);
            }
            // The outline starts at the bottom-left corner, offset 5 px. The points after M are
            // read as line segments, and the fill closes the shape back to the start.
            string pathDataStr = "M5," + Height.ToString(CultureInfo.InvariantCulture) + " ";
            for (int i = 0; i < this.ItemSource.Count; i++)
            {
                Point point;
                // The level is shifted by 12 and scaled up from the bottom. With Height 120 and 5
                // px per level, level 0 gives y 60, 12 gives y 0 and -12 gives y 120. Coordinates
                // are truncated to whole pixels in the string.
                point = new Point(i * xInterval + 5, this.Height - (this.ItemSource[i] + 12) * yInterval);
                pathDataStr += (int)point.X + "," + (int)point.Y +" ";
            }
            this.AlinePath.Data = null;
            // The outline ends at the bottom-right corner, shifted by the same 5 px as the start.
            pathDataStr +=(this.Width+5).ToString(CultureInfo.InvariantCulture)+ ","+Height.ToString(CultureInfo.InvariantCulture); 
            try
            {
                this.AlinePath.Data = Geometry.Parse(pathDataStr);
                // This puts the path back if something removed it from Children after it was first
                // added.
                if (!this.Children.Contains(this.AlinePath))
                {
                    this.Children.Add(this.AlinePath);
                }
            }
            catch (Exception)
            {

            }            
        }
    }
}
