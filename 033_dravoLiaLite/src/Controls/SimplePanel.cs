/*
 * Lays every child over the same full-size rectangle, so the children sit on top of each other
 * like layers. The panel asks for the width of its widest child and the height of its tallest
 * child.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace dravoLia.Lite.Controls
{
    public class SimplePanel : Panel
    {

        protected override Size MeasureOverride(Size constraint)
        {
            var desiredSize = new Size();
            foreach (UIElement child in InternalChildren)
            {
                if (child != null)
                {
                    // Each child is measured against the whole constraint, not a share of it,
                    // because every child gets the full area. For example, children of 100x20 and
                    // 60x40 give a desired size of 100x40.
                    child.Measure(constraint);
                    desiredSize.Width = Math.Max(desiredSize.Width, child.DesiredSize.Width);
                    desiredSize.Height = Math.Max(desiredSize.Height, child.DesiredSize.Height);
                }
            }
            return desiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Each child is arranged into the full arrangeSize rather than its own desired size,
            // so its alignment decides where it sits.
            foreach (var child in InternalChildren)
            {
                (child as UIElement)?.Arrange(new Rect(arrangeSize));
            }
            return arrangeSize;
        }
    }
}
