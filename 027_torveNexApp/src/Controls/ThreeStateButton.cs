/*
 * Defines a button whose chrome is described by three optional geometries (icon, base and border)
 * and nine brushes: a background, border and icon brush for each of the default, hover and pressed
 * states. All brush defaults are frozen static brushes, created once by the FreezeBrush helpers
 * and shared by every instance through property metadata. Choosing among the state brushes is left
 * to whatever style or template reads these properties. The class itself only keeps Width and
 * Height equal to BoxWidth and BoxHeight, from the constructor and whenever either box property
 * changes.
 */
#nullable disable
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    /// <summary>Three-state button (default / hover / pressed) with per-state background, border
    /// and icon colours. Drive the chrome from XAML by overriding the public brush properties;
    /// the default values give a dark gray base, a white border on hover and a red border on a
    /// dark red base when pressed.</summary>
    public class ThreeStateButton : Button
    {
        // Defaults keep the 38x38 box and 16x16 icon size; consumers can override them
        // when the surrounding layout calls for tighter chrome.
        public const double DefaultBoxWidth = 38;
        public const double DefaultBoxHeight = 38;
        public const double DefaultIconWidth = 16;
        public const double DefaultIconHeight = 16;

        /// <summary>
        /// All three geometries default to null, so until one is assigned there is no shape to
        /// draw. They have no callbacks, and changing them never affects size.
        /// </summary>
        public static readonly DependencyProperty IconGeometryProperty =
            DependencyProperty.Register(nameof(IconGeometry), typeof(Geometry), typeof(ThreeStateButton),
                new PropertyMetadata(null));

        // Decorative shapes for the button's base and border.
        public static readonly DependencyProperty BaseGeometryProperty =
            DependencyProperty.Register(nameof(BaseGeometry), typeof(Geometry), typeof(ThreeStateButton),
                new PropertyMetadata(null));

        public static readonly DependencyProperty BorderGeometryProperty =
            DependencyProperty.Register(nameof(BorderGeometry), typeof(Geometry), typeof(ThreeStateButton),
                new PropertyMetadata(null));

        // Pre-frozen brushes for the three states. These shared frozen instances are
        // safe (immutable, cross-thread) to use as property defaults.
        private static SolidColorBrush FreezeBrush(byte r, byte g, byte b)
        {
            // In this overload, FromRgb sets alpha to 255. Freezing straight after construction
            // matters because a metadata default is one object shared by all buttons. An unfrozen
            // default could be changed through one button, and the change would show up in all of
            // them.
            var brush = new SolidColorBrush(Color.FromRgb(r, g, b));
            brush.Freeze();
            return brush;
        }

        private static SolidColorBrush FreezeBrush(byte a, byte r, byte g, byte b)
        {
            // The four-argument overload takes alpha first and is used where a default needs
            // transparency. FreezeBrush(0, 255, 255, 255) resolves here and gives a fully
            // transparent white.
            var brush = new SolidColorBrush(Color.FromArgb(a, r, g, b));
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// C# runs static field initialisers in textual order, so these fields must stay above the
        /// DependencyProperty fields that read them. Moving a Register call above them would
        /// register a null default.
        /// </summary>
        private static readonly Brush DefaultBackgroundBrushValue = FreezeBrush(41, 41, 41);
        /// <summary>
        /// Hover background equals the default, so with the defaults only the border and icon
        /// change on hover.
        /// </summary>
        private static readonly Brush HoverBackgroundBrushValue   = FreezeBrush(41, 41, 41);
        private static readonly Brush PressedBackgroundBrushValue = FreezeBrush(42, 18, 18);

        /// <summary>
        /// Alpha 0 makes the default border invisible. It becomes white on hover and red when
        /// pressed.
        /// </summary>
        private static readonly Brush DefaultBorderBrushValue  = FreezeBrush(0, 255, 255, 255);
        private static readonly Brush HoverBorderBrushValue    = FreezeBrush(255, 255, 255);
        private static readonly Brush PressedBorderBrushValue  = FreezeBrush(232, 46, 46);

        /// <summary>
        /// The icon goes from light gray (216) to white on hover, and the pressed state keeps the
        /// same white.
        /// </summary>
        private static readonly Brush DefaultIconBrushValue  = FreezeBrush(216, 216, 216);
        private static readonly Brush HoverIconBrushValue    = FreezeBrush(255, 255, 255);
        private static readonly Brush PressedIconBrushValue  = FreezeBrush(255, 255, 255);

        /// <summary>
        /// Each brush property takes its matching frozen field as default. Assigning a new brush
        /// from XAML or code replaces the value only on that instance.
        /// </summary>
        public static readonly DependencyProperty DefaultBackgroundBrushProperty =
            DependencyProperty.Register(nameof(DefaultBackgroundBrush), typeof(Brush), typeof(ThreeStateButton),
                new PropertyMetadata(DefaultBackgroundBrushValue));

        public static readonly DependencyProperty HoverBackgroundBrushProperty =
            DependencyProperty.Register(nameof(HoverBackgroundBrush), typeof(Brush), typeof(ThreeStateButton),
                new PropertyMetadata(HoverBackgroundBrushValue));

        public static readonly DependencyProperty PressedBackgroundBrushProperty =
            DependencyProperty.Register(nameof(PressedBackgroundBrush), typeof(Brush), typeof(ThreeStateButton),
                new PropertyMetadata(PressedBackgroundBrushValue));

        public static readonly DependencyProperty DefaultBorderBrushProperty =
            DependencyProperty.Register(nameof(DefaultBorderBrush), typeof(Brush), typeof(ThreeStateButton),
                new PropertyMetadata(DefaultBorderBrushValue));

        public static readonly DependencyProperty HoverBorderBrushProperty =
            DependencyProperty.Register(nameof(HoverBorderBrush), typeof(Brush), typeof(ThreeStateButton),
                new PropertyMetadata(HoverBorderBrushValue));

        public static readonly DependencyProperty PressedBorderBrushProperty =
            DependencyProperty.Register(nameof(PressedBorderBrush), typeof(Brush), typeof(ThreeStateButton),
                new PropertyMetadata(PressedBorderBrushValue));

        public static readonly DependencyProperty DefaultIconBrushProperty =
            DependencyProperty.Register(nameof(DefaultIconBrush), typeof(Brush), typeof(ThreeStateButton),
                new PropertyMetadata(DefaultIconBrushValue));

        public static readonly DependencyProperty HoverIconBrushProperty =
            DependencyProperty.Register(nameof(HoverIconBrush), typeof(Brush), typeof(ThreeStateButton),
                new PropertyMetadata(HoverIconBrushValue));

        public static readonly DependencyProperty PressedIconBrushProperty =
            DependencyProperty.Register(nameof(PressedIconBrush), typeof(Brush), typeof(ThreeStateButton),
                new PropertyMetadata(PressedIconBrushValue));

        // Outer button box geometry — defaults match 38x38; the OnBoxDimensionChanged
        // callback mirrors BoxWidth/BoxHeight onto Width/Height.
        public static readonly DependencyProperty BoxWidthProperty =
            DependencyProperty.Register(nameof(BoxWidth), typeof(double),
                typeof(ThreeStateButton),
                new PropertyMetadata(DefaultBoxWidth, OnBoxDimensionChanged));

        public static readonly DependencyProperty BoxHeightProperty =
            DependencyProperty.Register(nameof(BoxHeight), typeof(double),
                typeof(ThreeStateButton),
                new PropertyMetadata(DefaultBoxHeight, OnBoxDimensionChanged));

        /// <summary>
        /// Icon size has no callback, so changing it never resizes the 38 × 38 box.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register(nameof(IconWidth), typeof(double),
                typeof(ThreeStateButton),
                new PropertyMetadata(DefaultIconWidth));

        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register(nameof(IconHeight), typeof(double),
                typeof(ThreeStateButton),
                new PropertyMetadata(DefaultIconHeight));

        public ThreeStateButton()
        {
            // Change callbacks do not fire for default values, so this call is what gives a new
            // button its 38 × 38 Width/Height instead of auto size.
            SyncBoxSize();
        }

        public Geometry IconGeometry { get => (Geometry)GetValue(IconGeometryProperty); set => SetValue(IconGeometryProperty, value); }
        public Geometry BaseGeometry { get => (Geometry)GetValue(BaseGeometryProperty); set => SetValue(BaseGeometryProperty, value); }
        public Geometry BorderGeometry { get => (Geometry)GetValue(BorderGeometryProperty); set => SetValue(BorderGeometryProperty, value); }

        public Brush DefaultBackgroundBrush { get => (Brush)GetValue(DefaultBackgroundBrushProperty); set => SetValue(DefaultBackgroundBrushProperty, value); }
        public Brush HoverBackgroundBrush { get => (Brush)GetValue(HoverBackgroundBrushProperty); set => SetValue(HoverBackgroundBrushProperty, value); }
        public Brush PressedBackgroundBrush { get => (Brush)GetValue(PressedBackgroundBrushProperty); set => SetValue(PressedBackgroundBrushProperty, value); }

        public Brush DefaultBorderBrush { get => (Brush)GetValue(DefaultBorderBrushProperty); set => SetValue(DefaultBorderBrushProperty, value); }
        public Brush HoverBorderBrush { get => (Brush)GetValue(HoverBorderBrushProperty); set => SetValue(HoverBorderBrushProperty, value); }
        public Brush PressedBorderBrush { get => (Brush)GetValue(PressedBorderBrushProperty); set => SetValue(PressedBorderBrushProperty, value); }

        public Brush DefaultIconBrush { get => (Brush)GetValue(DefaultIconBrushProperty); set => SetValue(DefaultIconBrushProperty, value); }
        public Brush HoverIconBrush { get => (Brush)GetValue(HoverIconBrushProperty); set => SetValue(HoverIconBrushProperty, value); }
        public Brush PressedIconBrush { get => (Brush)GetValue(PressedIconBrushProperty); set => SetValue(PressedIconBrushProperty, value); }

        public double BoxWidth { get => (double)GetValue(BoxWidthProperty); set => SetValue(BoxWidthProperty, value); }
        public double BoxHeight { get => (double)GetValue(BoxHeightProperty); set => SetValue(BoxHeightProperty, value); }
        public double IconWidth { get => (double)GetValue(IconWidthProperty); set => SetValue(IconWidthProperty, value); }
        public double IconHeight { get => (double)GetValue(IconHeightProperty); set => SetValue(IconHeightProperty, value); }

        /// <summary>
        /// BoxWidth and BoxHeight share this callback, and it copies both. Changing either one
        /// therefore also reapplies the other onto Width/Height.
        /// </summary>
        private static void OnBoxDimensionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((ThreeStateButton)d).SyncBoxSize();

        private void SyncBoxSize()
        {
            // These local values take precedence over Width/Height from a style. Setting Width
            // directly later overrides this without updating BoxWidth, and a negative or infinite
            // box value throws in Width's validation.
            Width = BoxWidth;
            Height = BoxHeight;
        }
    }
}
