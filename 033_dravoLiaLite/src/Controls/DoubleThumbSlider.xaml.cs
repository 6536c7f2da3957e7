/*
 * Shows two draggable thumbs on a fixed 700-pixel track and keeps MinValue at least two steps
 * below MaxValue. Drags turn the pointer position into a value and assign MinValue or MaxValue.
 * The change callbacks clamp the value, may push the other value, then move the thumbs and resize
 * the two clip rectangles. Pushing the other value re-enters its callback, so one change can
 * cascade before ValueChangedEvent is raised for each change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace dravoLia.Lite.Controls
{
    /// <summary>
    /// DoubleThumbSlider.xaml 的交互逻辑
    /// </summary>
    public partial class DoubleThumbSlider
    {
        /// <summary>
        /// With both defaults at 0, the first call pushes MaxValue to 2. So a new slider starts at
        /// 0 and 2 with both thumbs and clips laid out. No handler can be attached yet, which is
        /// why the callbacks check for null.
        /// </summary>
        public DoubleThumbSlider()
        {
            InitializeComponent();
            MinValuePropertyChanged();
            MaxValuePropertyChanged();
        }

        /// <summary>
        /// Pixel positions last computed for each thumb. The constructor overwrites the -1 start
        /// values.
        /// </summary>
        private double _offsetFrom = -1; //FromOffset
        private double _offsetTo = -1;//ToOffset
        /// <summary>
        /// Set on a press and cleared on release, so ell_MouseMove knows which thumb the shared
        /// handler is dragging.
        /// </summary>
        private bool _ellFromPressed; //可调节白色圆是否被拖动
        private bool _ellToPressed;

        //绑定滑动条最小值
        public static readonly DependencyProperty MinimumDependencyProperty = DependencyProperty.Register(
            "Minimum", typeof(int), typeof(DoubleThumbSlider),
            new FrameworkPropertyMetadata(0));
        //滑动条最大值
        public static readonly DependencyProperty MaximumDependencyProperty = DependencyProperty.Register(
            "Maximum", typeof(int), typeof(DoubleThumbSlider),
            new FrameworkPropertyMetadata(100));
        //from值(first downValue)
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(int), typeof(DoubleThumbSlider), new PropertyMetadata(0, MinValuePropertyChangedCallback));
        //to值(second downValue)
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(int), typeof(DoubleThumbSlider), new PropertyMetadata(0, MaxValuePropertyChangedCallback));

        public event ValueChangedDelegate ValueChangedEvent; //定义事件

        /// <summary>
        /// 最小值
        /// </summary>
        public int Minimum
        {
            get => (int)GetValue(MinimumDependencyProperty);
            set => SetValue(MinimumDependencyProperty, value);
        }
        /// <summary>
        /// 最大值
        /// </summary>
        public int Maximum
        {
            get => (int)GetValue(MaximumDependencyProperty);
            set => SetValue(MaximumDependencyProperty, value);
        }
        /// <summary>
        /// 滑动条Downvalue值
        /// </summary>
        public int MinValue
        {
            get => (int)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        /// <summary>
        /// The exact type check means a subclass of this control gets neither the layout update nor
        /// the event.
        /// </summary>
        private static void MinValuePropertyChangedCallback(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            if (owner != null && owner.GetType() == typeof(DoubleThumbSlider))
            {
                var doublethumbslider = owner as DoubleThumbSlider;
                doublethumbslider.MinValuePropertyChanged();
                if (doublethumbslider.ValueChangedEvent != null)
                {
                    // Raised after the layout update, and also after each nested change that
                    // MinValuePropertyChanged sets off, so one drag step may raise it more than
                    // once.
                    doublethumbslider.ValueChangedEvent(doublethumbslider, new ValueEventArgs());
                }
            }
        }
        /// <summary>
        /// 滑动条MaxValue值
        /// </summary>
        public int MaxValue
        {
            get => (int)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }
        private static void MaxValuePropertyChangedCallback(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            if (owner != null && owner.GetType() == typeof(DoubleThumbSlider))
            {
                var doublethumbslider = owner as DoubleThumbSlider;
                doublethumbslider.MaxValuePropertyChanged();
                if (doublethumbslider.ValueChangedEvent != null)
                {
                    doublethumbslider.ValueChangedEvent(doublethumbslider, new ValueEventArgs());
                }
            }
        }

        private void ellFrom_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture keeps MouseMove and the button-up coming to this thumb when the pointer
            // moves faster than the thumb and leaves it.
            ellFrom.CaptureMouse();
            _ellFromPressed = true;
        }

        private void ellTo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ellTo.CaptureMouse();
            _ellToPressed = true;
        }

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
        /// Shared by both thumbs. The pressed flags decide which value moves.
        /// </summary>
        private void ell_MouseMove(object sender, MouseEventArgs e)
        {
            // The position is measured against the full-width transparent rect. With Minimum 0 and
            // Maximum 100, x = 350 of 700 gives 50. While the mouse is captured, x can fall
            // outside the track, and the callbacks clamp the result.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //鼠标位置
                var scalex = e.GetPosition(rect).X / rect.ActualWidth;
                //计算实际值
                var value = (Maximum - Minimum) * scalex + Minimum;

                if (_ellFromPressed)
                {
                    // The cast truncates toward zero, so 49.9 becomes 49.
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
            return (int)System.Math.Round((value - Minimum) * 100.0 / (Maximum - Minimum));
        }

        /// <summary>
        /// Runs after every MinValue change. It clamps and enforces the gap first, then recomputes
        /// both offsets. It moves only the lower thumb, and it resizes both clips.
        /// </summary>
        private void MinValuePropertyChanged()
        {
            if (MinValue < Minimum)
            {
                // This assignment re-enters the method through the callback, which does the
                // layout. Returning here avoids doing it twice.
                MinValue = Minimum;
                return;
            }
            // The two-step gap: MinValue 50 with MaxValue 51 pushes MaxValue to 52. If that
            // exceeds Maximum, the MaxValue path clamps it and pushes MinValue back down.
            if (MinValue > MaxValue - 2)
            {
                MaxValue = MinValue + 2;
            }

            // The offset is value*6 plus a step term that adds about one more pixel per step. For
            // 10 (even): 10/2*2-1 = 9, giving 60+9 = 69. For 11 (odd): 11/2*2 = 10, giving 66+10 =
            // 76. 0 gives 0 and 100 gives 700, the track ends.
            int from = ToTrackUnits(MinValue);
            int to = ToTrackUnits(MaxValue);
            var fromIsEven = from % 2 == 0;
            double FromDouble = 0;
            if (fromIsEven&&from>0 && from!=100)
            {
                FromDouble = from / 2 * 2 - 1;
            }
            else
            {
                FromDouble = from / 2 * 2;
            }
            _offsetFrom = from * 6 + FromDouble;

            var toIsEven = to % 2 == 0;
            double ToDouble = 0;
            if (toIsEven&&to>0 && to!=100)
            {
                ToDouble = to / 2 * 2 - 1;
            }
            else
            {
                ToDouble = to / 2 * 2;
            }
            _offsetTo = to * 6 + ToDouble;

            // The grey clip covers 0 to the lower thumb over the blue clip, which runs 0 to the
            // upper thumb. Only the band between the thumbs shows blue.
            Canvas.SetLeft(ellFrom, _offsetFrom);

            MinRectangle.Rect = new Rect
            {
                X = 0,
                Y = 0,
                Width = _offsetFrom,
                Height = 18
            };
            MaxRectangle.Rect = new Rect
            {
                X = 0,
                Y = 0,
                Width = _offsetTo,
                Height = 18
            };
        }

        /// <summary>
        /// The mirror of MinValuePropertyChanged: it clamps to Maximum, pulls MinValue down to keep
        /// the gap, and moves only the upper thumb.
        /// </summary>
        private void MaxValuePropertyChanged()
        {
            if (MaxValue > Maximum)
            {
                MaxValue = Maximum;
                return;
            }
            if (MaxValue - 2 < MinValue)
            {
                MinValue = MaxValue - 2;
            }

            int from = ToTrackUnits(MinValue);
            int to = ToTrackUnits(MaxValue);
            var fromIsEven = from % 2 == 0;
            double FromDouble = 0;
            if (fromIsEven &&from>0 && from!=100)
            {
                FromDouble = from / 2 * 2 - 1;
            }
            else
            {
                FromDouble = from / 2 * 2;
            }
            _offsetFrom = from * 6 + FromDouble;

            var toIsEven = to % 2 == 0;
            double ToDouble = 0; ;
            if (toIsEven&&to>0 && to!=100)
            {
                ToDouble = to / 2 * 2 - 1;
            }
            else
            {
                ToDouble = to / 2 * 2;
            }
            _offsetTo = to * 6 + ToDouble;

            Canvas.SetLeft(ellTo, _offsetTo);

            MinRectangle.Rect = new Rect
            {
                X = 0,
                Y = 0,
                Width = _offsetFrom,
                Height = 18
            };
            MaxRectangle.Rect = new Rect
            {
                X = 0,
                Y = 0,
                Width = _offsetTo,
                Height = 18
            };
        }
    }
}
