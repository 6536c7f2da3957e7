/*
 * Previews lighting zones on a black panel with a faint white border, drawing each PointRGBInfo as
 * a coloured cell sized by separate horizontal and vertical spacing. Assigning a new PointRGBInfos
 * list invalidates the visual. Changing SpacingX or SpacingY does not trigger a redraw on its own.
 */
using torveNex.App.BindingModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    public class SpaceLightCanvas : Canvas
    {
        /// <summary>
        /// Stroke for the point cells; it is transparent with zero thickness, so the cells show
        /// only their fill.
        /// </summary>
        private Pen pen;
        /// <summary>
        /// White at 0.32 opacity and 2 units wide. Because it is centred on the outer edge, half of
        /// the stroke falls outside the control's bounds.
        /// </summary>
        private Pen borderPen = new Pen(new SolidColorBrush(Colors.White) { Opacity = 0.32 }, 2);

        public SpaceLightCanvas()
        {
            pen = new Pen(new SolidColorBrush(Colors.Transparent), 0);
        }

        public double SpacingX
        {
            get { return (double)GetValue(SpacingXProperty); }
            set { SetValue(SpacingXProperty, value); }
        }

        public static readonly DependencyProperty SpacingXProperty =
            DependencyProperty.Register(nameof(SpacingX), typeof(double),
                typeof(SpaceLightCanvas), new PropertyMetadata(4.0));

        public double SpacingY
        {
            get { return (double)GetValue(SpacingYProperty); }
            set { SetValue(SpacingYProperty, value); }
        }

        public static readonly DependencyProperty SpacingYProperty =
            DependencyProperty.Register(nameof(SpacingY), typeof(double),
                typeof(SpaceLightCanvas), new PropertyMetadata(4.0));

        public List<PointRGBInfo> PointRGBInfos
        {
            get { return (List<PointRGBInfo>)GetValue(PointRGBInfosProperty); }
            set { SetValue(PointRGBInfosProperty, value); }

            // Using a DependencyProperty as the backing store for PointRGBInfos.  This enables animation, styling, binding, etc...
        }

        public static readonly DependencyProperty PointRGBInfosProperty =
            DependencyProperty.Register("PointRGBInfos", typeof(List<PointRGBInfo>), typeof(SpaceLightCanvas), new PropertyMetadata(null, PointRGBInfosChanges));

        private static void PointRGBInfosChanges(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (SpaceLightCanvas)d;
            obj.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(new SolidColorBrush(System.Windows.Media.Color.FromArgb(0b_1111_1111, 0b_0000_0000, 0b_0000_0000, 0b_0000_0000)), borderPen,
                new Rect(0, 0, ActualWidth, ActualHeight));

            if (PointRGBInfos != null)
            {
                foreach (var pi in PointRGBInfos)
                {
                    // Y is shifted by one, so rows count from 1. With SpacingX and SpacingY of 10,
                    // a point at X 0, Y 1 fills a 9.5-unit square from (2, 2), and one at X 1
                    // starts at (12, 2), leaving a 0.5 gap between neighbours. A Y of 0 would
                    // place the cell above the top edge.
                    dc.DrawRectangle(new SolidColorBrush(pi.Color), pen, new Rect(SpacingX * pi.X + 2, SpacingY * (pi.Y - 1) + 2, SpacingX - 0.5, SpacingY - 0.5));
                }
            }
        }

    }
}
