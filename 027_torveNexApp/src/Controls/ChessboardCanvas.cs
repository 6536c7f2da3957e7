/*
 * Draws an optional grid of thin LightBrush lines, covers the surface with a nearly transparent
 * fill, then paints each PointRGBInfo as a filled square, Spacing wide, at cell column X and row
 * Y. Only assigning a new PointRGBInfos list triggers a redraw, through its change callback. The
 * other properties use plain metadata, so changing them does not invalidate rendering on its own.
 */
using torveNex.App.BindingModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    public class ChessboardCanvas: Canvas
    {
        public bool IsDrawLine
        {
            get { return (bool)GetValue(IsDrawLineProperty); }
            set { SetValue(IsDrawLineProperty, value); }
        }

        public static readonly DependencyProperty IsDrawLineProperty =
            DependencyProperty.Register(nameof(IsDrawLine), typeof(bool), typeof(ChessboardCanvas), new PropertyMetadata(true));


        /// <summary>
        /// Side length of one cell in device-independent units; both the line positions and the
        /// point squares are multiples of it.
        /// </summary>
        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        public static readonly DependencyProperty SpacingProperty =
            DependencyProperty.Register(nameof(Spacing), typeof(double),
                typeof(ChessboardCanvas), new PropertyMetadata(4.0));


        public SolidColorBrush LightBrush
        {
            get { return (SolidColorBrush)GetValue(LightBrushProperty); }
            set { SetValue(LightBrushProperty, value); }
        }

        public static readonly DependencyProperty LightBrushProperty =
            DependencyProperty.Register(nameof(LightBrush), typeof(SolidColorBrush), 
                typeof(ChessboardCanvas), new PropertyMetadata(Brushes.White));



        public int RowCount
        {

            get { return (int)GetValue(RowCountProperty); }
            set { SetValue(RowCountProperty, value); }

            // Using a DependencyProperty as the backing store for RowCount.  This enables animation, styling, binding, etc...
        }

        public static readonly DependencyProperty RowCountProperty =
            DependencyProperty.Register(nameof(RowCount), typeof(int), typeof(ChessboardCanvas), new PropertyMetadata(0b_0110_0100));


        public int ColCount
        {
            get { return (int)GetValue(ColCountProperty); }
            set { SetValue(ColCountProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ColCount.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ColCountProperty =
            DependencyProperty.Register(nameof(ColCount), typeof(int), typeof(ChessboardCanvas), new PropertyMetadata(0b_0110_0100));

        public List<PointRGBInfo> PointRGBInfos
        {
            get { return (List<PointRGBInfo>)GetValue(PointRGBInfosProperty); }
            set { SetValue(PointRGBInfosProperty, value); }

            // Using a DependencyProperty as the backing store for PointRGBInfos.  This enables animation, styling, binding, etc...
        }

        public static readonly DependencyProperty PointRGBInfosProperty =
            DependencyProperty.Register("PointRGBInfos", typeof(List<PointRGBInfo>), typeof(ChessboardCanvas), new PropertyMetadata(null, PointRGBInfosChanges));

        /// <summary>
        /// Fires only when a different list instance is assigned. Adding or removing items in the
        /// same list keeps the old points on screen until something else causes a redraw.
        /// </summary>
        private static void PointRGBInfosChanges(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            var obj = (ChessboardCanvas)d;
            obj.InvalidateVisual();
        }


        protected override void OnRender(DrawingContext dc)
        {
            if (IsDrawLine)
            {
                // RowCount + 1 lines are drawn, each spanning the full ActualWidth whatever
                // ColCount is. For example, Spacing 4 and RowCount 3 give lines at y = 0, 4, 8 and
                // 12.
                for (var i=0;i<= RowCount;i++)
                {
                    dc.DrawLine(new Pen() { Brush = LightBrush, Thickness = 0.2 }, new Point(0, Spacing * i), new Point(ActualWidth, Spacing * i));
                }
                for (var i = 0; i <= ColCount; i++)
                {
                    // Vertical lines likewise span the full ActualHeight, whatever RowCount is.
                    dc.DrawLine(new Pen() { Brush = LightBrush, Thickness = 0.2 }, new Point(Spacing * i, 0), new Point(Spacing*i, ActualHeight));
                }
            }

            // An alpha of 1 out of 255 leaves this white fill almost invisible, but it gives the
            // whole surface rendered content, so mouse hit testing also reaches empty cells. It is
            // drawn after the lines and so lies over them.
            dc.DrawRectangle(new SolidColorBrush(System.Windows.Media.Color.FromArgb(0b_1, 0b_1111_1111, 0b_1111_1111, 0b_1111_1111)), null, 
                new Rect(0,0, ActualWidth, ActualHeight));
            if (PointRGBInfos != null)
            {
                foreach(var pi in PointRGBInfos)
                {
                    // With Spacing 4, a point at X 2, Y 1 fills the square from (8, 4) to (12, 8).
                    // Points are drawn last and in list order, so a later entry for the same cell
                    // covers an earlier one.
                    dc.DrawRectangle(new SolidColorBrush(pi.Color), null, new Rect(Spacing * pi.X, Spacing*pi.Y,Spacing,Spacing));
                }
            }
        }

    }
}
