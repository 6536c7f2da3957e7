/*
 * Lookless WPF control that stores a label string, a value string, a value colour and a bar size
 * as dependency properties, and leaves all drawing to a default style looked up by its type.
 * BarWidth and BarHeight are the size inputs. The constructor copies them into Width and Height
 * once, and a shared change callback copies them again whenever either one changes. The two pairs
 * therefore stay equal unless Width or Height is later set directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls.Notebook.WaterCooling
{
    public class InfoStatusBarControl : Control
    {
        /// <summary>
        /// Default bar size, 181 by 38. As metadata defaults these become the control's Width and
        /// Height through the constructor.
        /// </summary>
        public const double DefaultBarWidth = 181;
        public const double DefaultBarHeight = 38;

        public static readonly DependencyProperty LabelTextProperty;
        public static readonly DependencyProperty ValueTextProperty;
        public static readonly DependencyProperty ValueForegroundColorProperty;
        public static readonly DependencyProperty BarWidthProperty;
        public static readonly DependencyProperty BarHeightProperty;

        static InfoStatusBarControl()
        {
            LabelTextProperty = DependencyProperty.Register(
                nameof(LabelText), typeof(string), typeof(InfoStatusBarControl),
                new PropertyMetadata(string.Empty));
            ValueTextProperty = DependencyProperty.Register(
                nameof(ValueText), typeof(string), typeof(InfoStatusBarControl),
                new PropertyMetadata(string.Empty));
            ValueForegroundColorProperty = DependencyProperty.Register(
                nameof(ValueForegroundColor), typeof(Color), typeof(InfoStatusBarControl),
                new PropertyMetadata(Colors.White));
            BarWidthProperty = DependencyProperty.Register(
                nameof(BarWidth), typeof(double), typeof(InfoStatusBarControl),
                new PropertyMetadata(DefaultBarWidth, OnBarDimensionChanged));
            BarHeightProperty = DependencyProperty.Register(
                nameof(BarHeight), typeof(double), typeof(InfoStatusBarControl),
                new PropertyMetadata(DefaultBarHeight, OnBarDimensionChanged));
            // Points the default style key at this type, so WPF picks up a style keyed by
            // InfoStatusBarControl instead of the plain Control style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(InfoStatusBarControl),
                new FrameworkPropertyMetadata(typeof(InfoStatusBarControl)));
        }

        /// <summary>
        /// Change callbacks do not fire for metadata defaults, so without this call Width and
        /// Height would stay NaN (auto) instead of 181 by 38.
        /// </summary>
        public InfoStatusBarControl()
        {
            SyncBarSize();
        }

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }
        public string ValueText
        {
            get => (string)GetValue(ValueTextProperty);
            set => SetValue(ValueTextProperty, value);
        }
        /// <summary>
        /// This is a Color, not a Brush, and it starts as Colors.White until a caller sets it.
        /// </summary>
        public Color ValueForegroundColor
        {
            get => (Color)GetValue(ValueForegroundColorProperty);
            set => SetValue(ValueForegroundColorProperty, value);
        }
        public double BarWidth
        {
            get => (double)GetValue(BarWidthProperty);
            set => SetValue(BarWidthProperty, value);
        }
        public double BarHeight
        {
            get => (double)GetValue(BarHeightProperty);
            set => SetValue(BarHeightProperty, value);
        }

        private static void OnBarDimensionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InfoStatusBarControl)d).SyncBarSize();
        }

        /// <summary>
        /// Copies both dimensions on every call, even when only one changed. These are local
        /// values, so they take precedence over any Width or Height setter in a style.
        /// </summary>
        private void SyncBarSize()
        {
            Width = BarWidth;
            Height = BarHeight;
        }
    }
}
