namespace torveNex.App.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// 表示滑块控件
    /// </summary>
    /// <seealso cref="System.Windows.Controls.Slider" />
    public class NeutralSlider : Slider
    {
        /// <summary>
        /// 初始化滑块控件
        /// </summary>
        public NeutralSlider()
        {
        }

        /// <summary>
        /// All dependency properties are registered here, before the default style key is
        /// overridden, so every field is assigned before any instance or template can read it.
        /// </summary>
        static NeutralSlider()
        {
            //滑动条的厚度
            TrackHeightProperty = DependencyProperty.Register("TrackHeight", typeof(double), typeof(NeutralSlider), new PropertyMetadata(4.0));
            //滑块的宽度
            ThumbWidthProperty = DependencyProperty.Register("ThumbWidth", typeof(double), typeof(NeutralSlider), new PropertyMetadata(12.0));
            //滑块的高度
            ThumbHeightProperty = DependencyProperty.Register("ThumbHeight", typeof(double), typeof(NeutralSlider), new PropertyMetadata(10.0));
            //滑动条的激活颜色
            ActiveTrackColorProperty = DependencyProperty.Register("ActiveTrackColor", typeof(Color), typeof(NeutralSlider), new PropertyMetadata(Colors.White));
            //滑动条的非激活颜色
            InactiveTrackColorProperty = DependencyProperty.Register("InactiveTrackColor", typeof(Color), typeof(NeutralSlider), new PropertyMetadata(Color.FromRgb(111, 111, 111)));
            //滑块颜色
            ThumbColorProperty = DependencyProperty.Register("ThumbColor", typeof(Color), typeof(NeutralSlider), new PropertyMetadata(Colors.White));
            //滑块数值颜色
            ValueForegroundColorProperty = DependencyProperty.Register("ValueForegroundColor", typeof(Color), typeof(NeutralSlider), new PropertyMetadata(Colors.White));
            //禁用的滑动条的激活颜色
            DisabledActiveTrackColorProperty = DependencyProperty.Register("DisabledActiveTrackColor", typeof(Color), typeof(NeutralSlider), new PropertyMetadata(Color.FromRgb(141, 141, 141)));
            //禁用的滑块颜色
            DisabledThumbColorProperty = DependencyProperty.Register("DisabledThumbColor", typeof(Color), typeof(NeutralSlider), new PropertyMetadata(Color.FromRgb(141, 141, 141)));
            //滑块数值字体
            ValueFontSizeProperty = DependencyProperty.Register("ValueFontSize", typeof(double), typeof(NeutralSlider), new PropertyMetadata(12.0));

            // Points the default style lookup at a style keyed by this type; without it the
            // control renders with the plain Slider template and ignores the track, thumb and
            // colour properties.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NeutralSlider),
                                                     new FrameworkPropertyMetadata(typeof(NeutralSlider)));
        }

        /// <summary>
        /// 滑动条的厚度
        /// </summary>
        public static readonly DependencyProperty TrackHeightProperty;

        /// <summary>
        /// 滑块的宽度
        /// </summary>
        public static readonly DependencyProperty ThumbWidthProperty;

        /// <summary>
        /// 滑块的高度
        /// </summary>
        public static readonly DependencyProperty ThumbHeightProperty;

        /// <summary>
        /// 滑动条的激活颜色
        /// </summary>
        public static readonly DependencyProperty ActiveTrackColorProperty;

        /// <summary>
        /// 滑动条的非激活颜色
        /// </summary>
        public static readonly DependencyProperty InactiveTrackColorProperty;

        /// <summary>
        /// 滑块颜色
        /// </summary>
        public static readonly DependencyProperty ThumbColorProperty;

        /// <summary>
        /// 滑块数值颜色
        /// </summary>
        public static readonly DependencyProperty ValueForegroundColorProperty;

        /// <summary>
        /// 禁用的滑动条的激活颜色
        /// </summary>
        public static readonly DependencyProperty DisabledActiveTrackColorProperty;

        /// <summary>
        /// 禁用的滑块颜色
        /// </summary>
        public static readonly DependencyProperty DisabledThumbColorProperty;

        /// <summary>
        /// 滑块数值字体
        /// </summary>
        public static readonly DependencyProperty ValueFontSizeProperty;

        /// <summary>
        /// Gets or sets 滑动条的厚度.
        /// </summary>
        /// <value> The height of the track. </value>
        public double TrackHeight
        {
            // The cast holds because the property is registered as double with a double default;
            // setting a non-double value through SetValue fails type validation.
            get => (double)GetValue(TrackHeightProperty);
            set => SetValue(TrackHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets 滑块的宽度.
        /// </summary>
        /// <value> The width of the thumb. </value>
        public double ThumbWidth
        {
            // Defaults to 12.0 device-independent units, set in the static constructor.
            get => (double)GetValue(ThumbWidthProperty);
            set => SetValue(ThumbWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets 滑块的高度.
        /// </summary>
        /// <value> The height of the thumb. </value>
        public double ThumbHeight
        {
            // Defaults to 10.0, so the default thumb is 12 wide by 10 high, taller than the 4.0
            // track.
            get => (double)GetValue(ThumbHeightProperty);
            set => SetValue(ThumbHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets 滑动条的激活颜色.
        /// </summary>
        /// <value> The color of the active track. </value>
        public Color ActiveTrackColor
        {
            // Colour is exposed as Color rather than Brush, so the template has to wrap it in a
            // brush before it can paint with it.
            get => (Color)GetValue(ActiveTrackColorProperty);
            set => SetValue(ActiveTrackColorProperty, value);
        }

        /// <summary>
        /// Gets or sets 滑动条的非激活颜色.
        /// </summary>
        /// <value> The color of the inactive track. </value>
        public Color InactiveTrackColor
        {
            // Defaults to RGB(111, 111, 111), darker than the disabled colours at RGB(141, 141,
            // 141).
            get => (Color)GetValue(InactiveTrackColorProperty);
            set => SetValue(InactiveTrackColorProperty, value);
        }

        /// <summary>
        /// Gets or sets 滑块颜色.
        /// </summary>
        /// <value> The color of the thumb. </value>
        public Color ThumbColor
        {
            // Defaults to white, the same as the active track and the value text.
            get => (Color)GetValue(ThumbColorProperty);
            set => SetValue(ThumbColorProperty, value);
        }

        /// <summary>
        /// Gets or sets 滑块数值颜色.
        /// </summary>
        /// <value> The color of the value foreground. </value>
        public Color ValueForegroundColor
        {
            // Colour of the value text; its font size comes from ValueFontSize.
            get => (Color)GetValue(ValueForegroundColorProperty);
            set => SetValue(ValueForegroundColorProperty, value);
        }

        /// <summary>
        /// Gets or sets 禁用的滑动条的激活颜色.
        /// </summary>
        /// <value> The color of the disabled active track. </value>
        public Color DisabledActiveTrackColor
        {
            // Used in place of ActiveTrackColor when the control is disabled; defaults to RGB(141,
            // 141, 141).
            get => (Color)GetValue(DisabledActiveTrackColorProperty);
            set => SetValue(DisabledActiveTrackColorProperty, value);
        }

        /// <summary>
        /// Gets or sets 禁用的滑块颜色.
        /// </summary>
        /// <value> The color of the disabled thumb. </value>
        public Color DisabledThumbColor
        {
            // Defaults to the same grey as the disabled active track, so a disabled thumb blends
            // into the filled part of the track.
            get => (Color)GetValue(DisabledThumbColorProperty);
            set => SetValue(DisabledThumbColorProperty, value);
        }

        /// <summary>
        /// Gets or sets 滑块数值字体.
        /// </summary>
        /// <value> The size of the value font. </value>
        public double ValueFontSize
        {
            // Defaults to 12.0.
            get => (double)GetValue(ValueFontSizeProperty);
            set => SetValue(ValueFontSizeProperty, value);
        }
    }
}
