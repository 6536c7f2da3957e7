/*
 * Implements a two-handle integer range slider whose MinValue and MaxValue dependency properties
 * drive where the two thumbs sit and how wide the orange band between them is. Dragging a thumb
 * turns the pointer position into a value and writes it back to the matching property. The
 * property callbacks then clamp and separate the pair and redraw, so the properties, not the mouse
 * code, hold the layout logic. A change to one value can set the other, which runs the other
 * callback in a nested call. ValueChangedEvent fires after each settled change.
 */
using Panuon.UI.Silver;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace torveNex.App.Controls
{
    /// <summary>
    /// Event data for ValueChangedEvent; the slider passes a fresh instance on every MinValue or
    /// MaxValue change.
    /// </summary>
    public class ValueEventArgs : EventArgs
    {
        public System.Windows.Media.Color Color { get; set; }
    }

    /// <summary>
    /// 计量条组件。
    /// </summary>
    public partial class DoubleThumbSlider : UserControl
    {
        public DoubleThumbSlider()
        {
            InitializeComponent();
            // Runs both layout passes once the named parts exist. With the defaults (MinValue 0,
            // MaxValue 0), MaxValue is pushed to 2, and the thumbs start at offsets 0 and 13.
            MinValuePropertyChanged();
            MaxValuePropertyChanged();
        }

        /// <summary>
        /// Subscribers are called once per accepted property change, and also for the corrections
        /// the slider makes itself, so one drag step can raise it more than once.
        /// </summary>
        public event ValueChangedDelegate ValueChangedEvent;

        #region 自定义依赖属性

        /// <summary>
        /// 最小值范围属性。
        /// </summary>
        public static readonly DependencyProperty MinimumDependencyProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(DoubleThumbSlider), new FrameworkPropertyMetadata(default(int)));

        /// <summary>
        /// 最大值范围属性。
        /// </summary>
        public static readonly DependencyProperty MaximumDependencyProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(DoubleThumbSlider), new FrameworkPropertyMetadata(100));

        /// <summary>
        /// 左侧选择值属性。
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(int), typeof(DoubleThumbSlider), new PropertyMetadata(default(int), MinValuePropertyChangedCallback));

        /// <summary>
        /// 右侧选择值属性。
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(int), typeof(DoubleThumbSlider), new PropertyMetadata(default(int), MaxValuePropertyChangedCallback));

        #endregion 自定义依赖属性

        #region 自定义依赖属性访问器

        /// <summary>
        /// 最小值。
        /// </summary>
        public int Minimum
        {
            get { return (int)GetValue(MinimumDependencyProperty); }
            set { SetValue(MinimumDependencyProperty, value); }
        }

        /// <summary>
        /// 最大值。
        /// </summary>
        public int Maximum
        {
            get { return (int)GetValue(MaximumDependencyProperty); }
            set { SetValue(MaximumDependencyProperty, value); }
        }

        /// <summary>
        /// 最小值范围。
        /// </summary>
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        private static void MinValuePropertyChangedCallback(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            // The exact-type test means a subclass of DoubleThumbSlider gets no redraw or event
            // from this callback.
            if (owner != null && owner.GetType() == typeof(DoubleThumbSlider))
            {
                var doubleThumbSlider = owner as DoubleThumbSlider;

                // Layout and any push of MaxValue happen before the event, so handlers read the
                // corrected pair.
                doubleThumbSlider.MinValuePropertyChanged();
                //监听值变化
                if (doubleThumbSlider.ValueChangedEvent != null)
                {
                    doubleThumbSlider.ValueChangedEvent(doubleThumbSlider, new ValueEventArgs());
                }
            }
        }

        /// <summary>
        /// 最大值范围。
        /// </summary>
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        private static void MaxValuePropertyChangedCallback(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            if (owner != null && owner.GetType() == typeof(DoubleThumbSlider))
            {
                var doubleThumbSlider = owner as DoubleThumbSlider;

                doubleThumbSlider.MaxValuePropertyChanged();
                //监听值变化
                if (doubleThumbSlider.ValueChangedEvent != null)
                {
                    doubleThumbSlider.ValueChangedEvent(doubleThumbSlider, new ValueEventArgs());
                }
            }
        }

        #endregion 自定义依赖属性访问器

        //当前p1锚点的偏移量
        private double _offsetFrom = -1;
        //当前p2锚点的偏移量
        private double _offsetTo = -1;

        //p1锚点被按下
        private bool _ellFromPressed;
        //p2锚点被按下
        private bool _ellToPressed;

        /// <summary>
        /// Capturing the mouse keeps MouseMove flowing to this thumb while the pointer leaves it
        /// during a drag.
        /// </summary>
        private void ellFrom_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ellFrom.CaptureMouse();
            _ellFromPressed = true;
        }

        private void ellTo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ellTo.CaptureMouse();
            _ellToPressed = true;
        }

        /// <summary>
        /// Releasing capture and clearing the flag stops ell_MouseMove from moving this thumb.
        /// </summary>
        private void ellFrom_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ellFrom.ReleaseMouseCapture();
            _ellFromPressed = false;
        }

        private void ellTo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ellTo.ReleaseMouseCapture();
            _ellToPressed = false;
        }

        /// <summary>
        /// Both thumbs share this handler, and the pressed flags choose which value it writes.
        /// </summary>
        private void ell_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var pos = e.GetPosition(rect);
                // The position is taken relative to the 700-wide track, so the ratio runs from 0
                // to 1 along it. For example, X = 350 gives d = 0.5, and with Minimum 0 and
                // Maximum 100 that gives 50.
                var d = pos.X / rect.ActualWidth;

                var value = (Maximum - Minimum) * d + Minimum;
                if (_ellFromPressed)
                {
                    // The cast truncates toward zero. Pointer positions past either end give
                    // out-of-range values, which the property callbacks clamp.
                    MinValue = (int)value;
                }

                if (_ellToPressed)
                {
                    MaxValue = (int)value;
                }
            }
        }

        /// <summary>
        /// Maps a value in Minimum..Maximum onto the 0..100 scale the offset formula uses.
        /// </summary>
        private int ToTrackUnits(int value)
        {
            if (Maximum == Minimum)
            {
                return 0;
            }
            return (int)Math.Round((value - Minimum) * 100.0 / (Maximum - Minimum));
        }

        /// <summary>
        /// 最小值改变。
        /// </summary>
        private void MinValuePropertyChanged()
        {
            // Setting MinValue here runs this method again through the callback with the clamped
            // value, so the outer pass returns right away.
            if (MinValue < Minimum)
            {
                MinValue = Minimum;
                return;
            }
            else if (MinValue > MaxValue - 2)
            {
                // Keeps the handles at least 2 units apart. Setting MaxValue runs
                // MaxValuePropertyChanged, which positions ellTo.
                MaxValue = MinValue + 2;
            }

            int from = ToTrackUnits(MinValue);
            bool isEven = from % 2 == 0;
            double temp = 0.0;
            if (isEven && from > 0 && from != 100)
            {
                // from / 2 * 2 uses integer division, so it rounds down to even. The result is
                // an offset of about 7 pixels per track unit: 10 gives 60 + 9 = 69, 11 gives 66 + 10 =
                // 76, 0 gives 0, and 100 gives 700, the track width.
                temp = from / 2 * 2 - 1;
            }
            else
            {
                temp = from / 2 * 2;
            }
            _offsetFrom = from * 6 + temp;

            int to = ToTrackUnits(MaxValue);
            bool isEven1 = to % 2 == 0;
            double temp1 = 0.0;
            if (isEven1 && to > 0 && to != 100)
            {
                temp1 = to / 2 * 2 - 1;
            }
            else
            {
                temp1 = to / 2 * 2;
            }
            _offsetTo = to * 6 + temp1;

            // Only ellFrom is moved here. ellTo moves only in MaxValuePropertyChanged.
            Canvas.SetLeft(ellFrom, _offsetFrom);
            // The Exclude clip takes MinRectangle away from MaxRectangle, so the orange fill shows
            // only between _offsetFrom and _offsetTo.
            MinRectangle.Rect = new Rect() { X = 0, Y = 0, Width = _offsetFrom, Height = 18 };
            MaxRectangle.Rect = new Rect() { X = 0, Y = 0, Width = _offsetTo, Height = 18 };
        }

        /// <summary>
        /// 最大值改变。
        /// </summary>
        private void MaxValuePropertyChanged()
        {
            if (MaxValue > Maximum)
            {
                // Clamps to Maximum. The nested callback then does the layout, so this pass stops.
                MaxValue = Maximum;
                return;
            }
            else if (MaxValue - 2 < MinValue)
            {
                // Pulls MinValue down to keep the 2-unit gap, and that nested call repositions
                // ellFrom.
                MinValue = MaxValue - 2;
            }

            int from = ToTrackUnits(MinValue);
            bool isEven = from % 2 == 0;
            double temp = 0.0;
            if (isEven && from > 0 && from != 100)
            {
                temp = from / 2 * 2 - 1;
            }
            else
            {
                temp = from / 2 * 2;
            }
            _offsetFrom = from * 6 + temp;

            int to = ToTrackUnits(MaxValue);
            bool isEven1 = to % 2 == 0;
            double temp1 = 0.0;
            if (isEven1 && to > 0 && to != 100)
            {
                temp1 = to / 2 * 2 - 1;
            }
            else
            {
                temp1 = to / 2 * 2;
            }
            _offsetTo = to * 6 + temp1;

            // Uses the same value-to-pixel mapping as above; only ellTo is placed here.
            Canvas.SetLeft(ellTo, _offsetTo);
            MinRectangle.Rect = new Rect() { X = 0, Y = 0, Width = _offsetFrom, Height = 18 };
            MaxRectangle.Rect = new Rect() { X = 0, Y = 0, Width = _offsetTo, Height = 18 };
        }
    }
}
