/*
 * The resize frame PictureEditor lays over its crop border: a thumb at each corner resizes the
 * border on its canvas, kept inside the size given by SetSize, and PositionChangeEvent tells the
 * editor after each step so it can recompute the crop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    public class CanvasAdorner : Adorner
    {
        private readonly VisualCollection visuals;
        private readonly Thumb topLeft, topRight, bottomLeft, bottomRight;
        private double maxWidth = double.PositiveInfinity, maxHeight = double.PositiveInfinity;

        public event Action PositionChangeEvent;

        public CanvasAdorner(UIElement adornedElement) : base(adornedElement)
        {
            visuals = new VisualCollection(this);
            topLeft = CreateThumb(-1, -1);
            topRight = CreateThumb(1, -1);
            bottomLeft = CreateThumb(-1, 1);
            bottomRight = CreateThumb(1, 1);
        }

        /// <summary>The area the frame must stay inside (the editor's size).</summary>
        public void SetSize(double width, double height)
        {
            maxWidth = width;
            maxHeight = height;
            InvalidateArrange();
        }

        private Thumb CreateThumb(int dx, int dy)
        {
            var thumb = new Thumb { Width = 10, Height = 10, Background = Brushes.White, Cursor = dx == dy ? System.Windows.Input.Cursors.SizeNWSE : System.Windows.Input.Cursors.SizeNESW };
            thumb.DragDelta += (s, e) => Resize(dx, dy, e.HorizontalChange, e.VerticalChange);
            visuals.Add(thumb);
            return thumb;
        }

        private void Resize(int dx, int dy, double horizontal, double vertical)
        {
            if (!(AdornedElement is FrameworkElement element))
                return;
            double left = double.IsNaN(Canvas.GetLeft(element)) ? 0 : Canvas.GetLeft(element);
            double top = double.IsNaN(Canvas.GetTop(element)) ? 0 : Canvas.GetTop(element);
            double width = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
            double height = double.IsNaN(element.Height) ? element.ActualHeight : element.Height;
            double right = left + width, bottom = top + height;
            if (dx < 0) left = Math.Min(Math.Max(0, left + horizontal), right - MinSize);
            else right = Math.Max(Math.Min(maxWidth, right + horizontal), left + MinSize);
            if (dy < 0) top = Math.Min(Math.Max(0, top + vertical), bottom - MinSize);
            else bottom = Math.Max(Math.Min(maxHeight, bottom + vertical), top + MinSize);
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
            element.Width = right - left;
            element.Height = bottom - top;
            InvalidateArrange();
            PositionChangeEvent?.Invoke();
        }

        private const double MinSize = 20;

        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = AdornedElement.RenderSize;
            topLeft.Arrange(new Rect(-5, -5, 10, 10));
            topRight.Arrange(new Rect(size.Width - 5, -5, 10, 10));
            bottomLeft.Arrange(new Rect(-5, size.Height - 5, 10, 10));
            bottomRight.Arrange(new Rect(size.Width - 5, size.Height - 5, 10, 10));
            return finalSize;
        }

        protected override int VisualChildrenCount => visuals.Count;

        protected override Visual GetVisualChild(int index) => visuals[index];
    }
}
