/*
 * Models lighting-zone cells on a grid. Each GraphichRect is sized and placed in whole cells times
 * Spacing, and owns a CustomRect that it draws, colours, moves and hit-tests. Selection and hover
 * state live in the GraphichRect and are shown by swapping brushes on that element.
 */
using torveNex.App.BindingModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace torveNex.App.Controls
{
    /// <summary>
    /// A rectangle shape that can draw its Number centred on itself in small white text.
    /// </summary>
    public sealed class CustomRect : Shape
    {
        public static readonly DependencyProperty NumberProperty =
                    DependencyProperty.Register("Number", typeof(int), typeof(CustomRect), new PropertyMetadata(0, OnNumberPropertyChanged));
        /// <summary>
        /// A plain property, so changing it does not redraw. A Number change, or another
        /// invalidation, is needed to show the new setting.
        /// </summary>
        public bool IsShowText { get; set; }
        public int Number
        {
            get { return (int)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }
        /// <summary>
        /// Sized from the layout result. OnRender draws using the set Width and Height.
        /// </summary>
        protected override Geometry DefiningGeometry => new RectangleGeometry(new Rect(0, 0, this.ActualWidth, this.ActualHeight));
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            Rect rect = new Rect(0, 0, Width, Height);
            dc.DrawRectangle(Fill, new Pen(Stroke, StrokeThickness), rect);
            if (IsShowText)
            {
                // The fixed size of 4 keeps the label inside small cells; it is centred using the
                // measured text size.
                FormattedText FormattedText = new FormattedText(Number.ToString(),
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface("Verdana"), 4, System.Windows.Media.Brushes.White);
                dc.DrawText(FormattedText, new Point((this.Width - FormattedText.Width) / 2, (this.Height - FormattedText.Height) / 2));
            }
        }

        private static void OnNumberPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomRect rect = d as CustomRect;
            if (rect ==null)
            {
                return;
            }
            // Forces OnRender to run so the new number is painted.
            rect.InvalidateVisual();
        }

    }
    /// <summary>
    /// A cell block positioned in grid units: StartRow and StartCol are its top-left cell, and Row
    /// and Col are its height and width in cells.
    /// </summary>
    public class GraphichRect
    {
        public int Index { get; set; }
        public CustomRect Element { get; set; }
        public bool IsShowText { get; set; }
        public Rect Rect { get; set; }
        private double startRow;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setting either start coordinate notifies PropertyChanged listeners. This includes the
        /// first assignment in the constructor, before anyone can have subscribed.
        /// </summary>
        public double StartRow
        {
            get { return startRow; }
            set
            {
                startRow = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("StartRow"));
            }
        }
        private double startCol;
        public double StartCol
        {
            get { return startCol; }
            set
            {
                startCol = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("StartCol"));
            }
        }
        public double Spacing { get; set; }
        public System.Windows.Media.Color StrokeColor { get; set; }
        public System.Windows.Media.Color Background { get; set; }
        public double Row { get; set; }
        public double Col { get; set; }
        public double TranslationX { get; set; }
        public double TranslationY { get; set; }
        private bool selected;
        /// <summary>
        /// Selection paints the same orange as the slider band. Clearing it restores both the
        /// background and the stroke brushes.
        /// </summary>
        public bool Selected
        {
            get
            {
                return selected;
            }

            set
            {
                selected = value;
                if (Selected)
                {
                    Element.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xff, 0x8c, 0x00));
                }
                else
                {
                    Element.Fill = new SolidColorBrush(Background);
                    Element.Stroke = new SolidColorBrush(StrokeColor);
                }
            }
        }

        /// <summary>
        /// Only stores the layout and colours and creates the element. Brushes, size and position
        /// are applied later by Draw.
        /// </summary>
        public GraphichRect(int Index, EquipmentLighModel EquipmentLighModel, int startRow, int startCol, double spacing, int row, int col, System.Windows.Media.Color StrokeColor, System.Windows.Media.Color Background)
        {
            this.Index = Index;
            this.StartRow = startRow;
            this.StartCol = startCol;
            this.Spacing = spacing;
            this.Row = row;
            this.Col = col;
            this.Background = Background;
            this.StrokeColor = StrokeColor;
            this.Element = new CustomRect();
        }

        /// <summary>
        /// Applies the new brushes at once even when Selected is true. The orange fill is then
        /// replaced until Selected is set again.
        /// </summary>
        public void SetGraphichRect(System.Windows.Media.Color StrokeColor, System.Windows.Media.Color Background)
        {
            this.Background = Background;
            this.StrokeColor = StrokeColor;
            Element.Fill = new SolidColorBrush(Background);
            Element.Stroke = new SolidColorBrush(StrokeColor);
        }

        /// <summary>
        /// Turns grid units into pixels. For example, Spacing 10, StartCol 3, StartRow 2, Col 2 and
        /// Row 1 give a 20×10 element at left 30, top 20.
        /// </summary>
        public CustomRect Draw()
        {
            Element.IsShowText = this.IsShowText;
            Element.Number = this.Index;
            Element.Width = this.Spacing * this.Col;
            Element.Height = this.Spacing * this.Row;
            // A selected cell keeps its fill. In that case its position is not reset and the hover
            // handlers are not attached in this call.
            if (!Selected)
            {
                Element.Stroke = new SolidColorBrush(StrokeColor);
                Element.Fill = new SolidColorBrush(Background);
                Element.StrokeThickness = 0.5;
                Canvas.SetLeft(Element, this.Spacing * this.StartCol);
                Canvas.SetTop(Element, this.Spacing * this.StartRow);
                Element.MouseMove += Element_MouseMove;
                Element.MouseEnter += Element_MouseEnter;
                Element.MouseLeave += Element_MouseLeave;
            }
            // Rect stores the untranslated bounds. TranslationAt moves the element but does not
            // change Rect.
            Rect = new Rect(this.Spacing * this.StartCol, this.Spacing * this.StartRow, this.Spacing * this.Col, this.Spacing * this.Row);
            return Element;
        }

        /// <summary>
        /// Restores only the fill. Hover never changes the stroke.
        /// </summary>
        private void Element_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!Selected)
            {
                Element.Fill = new SolidColorBrush(Background);
            }

        }

        /// <summary>
        /// Hover highlight, skipped while selected so the orange stays visible.
        /// </summary>
        private void Element_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!Selected)
            {
                //蓝色
                Element.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 191, 255));
            }
        }

        private void Element_MouseMove(object sender, MouseEventArgs e)
        {
            Element.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Offsets the element from its grid position and records the offset. Each call replaces
        /// the previous offset instead of adding to it.
        /// </summary>
        public void TranslationAt(double X, double Y)
        {
            Canvas.SetLeft(Element, this.Spacing * this.StartCol + X);
            Canvas.SetTop(Element, this.Spacing * this.StartRow + Y);
            this.TranslationX = X;
            this.TranslationY = Y;
        }
        /// <summary>
        /// Returns the left edge TranslationAt would set without moving anything. Y is not used
        /// here, just as X is not used by GetTranslationAtTop.
        /// </summary>
        public double GetTranslationAtLeft(double X, double Y)
        {
            return this.Spacing * this.StartCol + X;
        }
        public double GetTranslationAtTop(double X, double Y)
        {
            return this.Spacing * this.StartRow + Y;
        }
        /// <summary>
        /// Snaps a moved cell onto the grid: its translated position becomes the nearest whole
        /// column and row (a half rounds down, as the container rounds its frame), the offset is
        /// cleared, and the new start reaches PropertyChanged listeners.
        /// </summary>
        public void PositionCalibration()
        {
            var col = Math.Ceiling((this.Spacing * this.StartCol + this.TranslationX) / this.Spacing - 0.5);
            var row = Math.Ceiling((this.Spacing * this.StartRow + this.TranslationY) / this.Spacing - 0.5);
            this.TranslationX = 0;
            this.TranslationY = 0;
            this.StartCol = col;
            this.StartRow = row;
            Canvas.SetLeft(Element, this.Spacing * this.StartCol);
            Canvas.SetTop(Element, this.Spacing * this.StartRow);
            Rect = new Rect(this.Spacing * this.StartCol, this.Spacing * this.StartRow, this.Spacing * this.Col, this.Spacing * this.Row);
        }
        /// <summary>
        /// Records an offset without moving the element.
        /// </summary>
        public void TranslationRect(double X, double Y)
        {
            this.TranslationX = X;
            this.TranslationY = Y;
        }
        /// <summary>
        /// Tests against the untranslated Rect from the last Draw.
        /// </summary>
        public bool Contains(Point Point)
        {
            return Rect.Contains(Point);
        }
    }
}
