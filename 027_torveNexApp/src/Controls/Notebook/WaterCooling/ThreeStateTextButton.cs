/*
 * Text-only button whose appearance is held in dependency properties: geometries for shape and
 * border, plus a default, hover and pressed brush for each of background, border and foreground. A
 * type-keyed default style uses these values. The only behaviour in the class is sizing, where
 * BoxWidth and BoxHeight are copied into Width and Height when the button is built and whenever
 * either changes. Foreground defaults come from one frozen white brush built by a static helper,
 * while background and border default to the shared transparent brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls.Notebook.WaterCooling
{
    public class ThreeStateTextButton : Button
    {
        /// <summary>
        /// Default box size, 86 by 38. The design-canvas defaults share these numbers but are
        /// separate constants, so changing one pair leaves the other alone.
        /// </summary>
        public const double DefaultBoxWidth = 86;
        public const double DefaultBoxHeight = 38;
        public const double DefaultDesignCanvasWidth = 86;
        public const double DefaultDesignCanvasHeight = 38;

        public static readonly DependencyProperty BaseGeometryProperty;
        public static readonly DependencyProperty BorderGeometryProperty;
        /// <summary>
        /// Nine brushes: default, hover and pressed for background, border and foreground.
        /// Background and border start as Brushes.Transparent.
        /// </summary>
        public static readonly DependencyProperty DefaultBackgroundBrushProperty;
        public static readonly DependencyProperty HoverBackgroundBrushProperty;
        public static readonly DependencyProperty PressedBackgroundBrushProperty;
        public static readonly DependencyProperty DefaultBorderBrushProperty;
        public static readonly DependencyProperty HoverBorderBrushProperty;
        public static readonly DependencyProperty PressedBorderBrushProperty;
        /// <summary>
        /// All three foreground brushes share DefaultForegroundBrushValue as their default. Until
        /// one is set, every state of every instance uses the same frozen white brush object.
        /// </summary>
        public static readonly DependencyProperty DefaultForegroundBrushProperty;
        public static readonly DependencyProperty HoverForegroundBrushProperty;
        public static readonly DependencyProperty PressedForegroundBrushProperty;
        /// <summary>
        /// Only BoxWidth and BoxHeight have a change callback. Design-canvas size and
        /// ShowHoverOverlay are plain stored values that never alter Width or Height.
        /// </summary>
        public static readonly DependencyProperty BoxWidthProperty;
        public static readonly DependencyProperty BoxHeightProperty;
        public static readonly DependencyProperty DesignCanvasWidthProperty;
        public static readonly DependencyProperty DesignCanvasHeightProperty;
        public static readonly DependencyProperty ShowHoverOverlayProperty;

        /// <summary>
        /// Static field initializers run before the static constructor body, so this brush already
        /// exists when the three foreground properties are registered with it. If it were assigned
        /// inside the constructor after the registrations, they would get a null default.
        /// </summary>
        private static readonly Brush DefaultForegroundBrushValue = FreezeBrush(255, 255, 255);

        /// <summary>
        /// Registers every property, then re-keys the default style to this type so the button does
        /// not fall back to Button's own template.
        /// </summary>
        static ThreeStateTextButton()
        {
            BaseGeometryProperty = DependencyProperty.Register(
                nameof(BaseGeometry), typeof(Geometry), typeof(ThreeStateTextButton),
                new PropertyMetadata(null));
            BorderGeometryProperty = DependencyProperty.Register(
                nameof(BorderGeometry), typeof(Geometry), typeof(ThreeStateTextButton),
                new PropertyMetadata(null));
            DefaultBackgroundBrushProperty = DependencyProperty.Register(
                nameof(DefaultBackgroundBrush), typeof(Brush), typeof(ThreeStateTextButton),
                new PropertyMetadata(Brushes.Transparent));
            HoverBackgroundBrushProperty = DependencyProperty.Register(
                nameof(HoverBackgroundBrush), typeof(Brush), typeof(ThreeStateTextButton),
                new PropertyMetadata(Brushes.Transparent));
            PressedBackgroundBrushProperty = DependencyProperty.Register(
                nameof(PressedBackgroundBrush), typeof(Brush), typeof(ThreeStateTextButton),
                new PropertyMetadata(Brushes.Transparent));
            DefaultBorderBrushProperty = DependencyProperty.Register(
                nameof(DefaultBorderBrush), typeof(Brush), typeof(ThreeStateTextButton),
                new PropertyMetadata(Brushes.Transparent));
            HoverBorderBrushProperty = DependencyProperty.Register(
                nameof(HoverBorderBrush), typeof(Brush), typeof(ThreeStateTextButton),
                new PropertyMetadata(Brushes.Transparent));
            PressedBorderBrushProperty = DependencyProperty.Register(
                nameof(PressedBorderBrush), typeof(Brush), typeof(ThreeStateTextButton),
                new PropertyMetadata(Brushes.Transparent));
            DefaultForegroundBrushProperty = DependencyProperty.Register(
                nameof(DefaultForegroundBrush), typeof(Brush), typeof(ThreeStateTextButton),
                new PropertyMetadata(DefaultForegroundBrushValue));
            HoverForegroundBrushProperty = DependencyProperty.Register(
                nameof(HoverForegroundBrush), typeof(Brush), typeof(ThreeStateTextButton),
                new PropertyMetadata(DefaultForegroundBrushValue));
            PressedForegroundBrushProperty = DependencyProperty.Register(
                nameof(PressedForegroundBrush), typeof(Brush), typeof(ThreeStateTextButton),
                new PropertyMetadata(DefaultForegroundBrushValue));
            BoxWidthProperty = DependencyProperty.Register(
                nameof(BoxWidth), typeof(double), typeof(ThreeStateTextButton),
                new PropertyMetadata(DefaultBoxWidth, OnBoxDimensionChanged));
            BoxHeightProperty = DependencyProperty.Register(
                nameof(BoxHeight), typeof(double), typeof(ThreeStateTextButton),
                new PropertyMetadata(DefaultBoxHeight, OnBoxDimensionChanged));
            DesignCanvasWidthProperty = DependencyProperty.Register(
                nameof(DesignCanvasWidth), typeof(double), typeof(ThreeStateTextButton),
                new PropertyMetadata(DefaultDesignCanvasWidth));
            DesignCanvasHeightProperty = DependencyProperty.Register(
                nameof(DesignCanvasHeight), typeof(double), typeof(ThreeStateTextButton),
                new PropertyMetadata(DefaultDesignCanvasHeight));
            // ShowHoverOverlay starts false, and nothing in this class reads it.
            ShowHoverOverlayProperty = DependencyProperty.Register(
                nameof(ShowHoverOverlay), typeof(bool), typeof(ThreeStateTextButton),
                new PropertyMetadata(false));
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ThreeStateTextButton),
                new FrameworkPropertyMetadata(typeof(ThreeStateTextButton)));
        }

        /// <summary>
        /// Needed because change callbacks skip metadata defaults. This call gives a fresh button a
        /// Width of 86 and a Height of 38.
        /// </summary>
        public ThreeStateTextButton()
        {
            SyncBoxSize();
        }

        /// <summary>
        /// Keep these wrappers free of logic: XAML and bindings set the dependency property
        /// directly and bypass the accessors, so code added here would not always run.
        /// </summary>
        public Geometry BaseGeometry
        {
            get => (Geometry)GetValue(BaseGeometryProperty);
            set => SetValue(BaseGeometryProperty, value);
        }
        public Geometry BorderGeometry
        {
            get => (Geometry)GetValue(BorderGeometryProperty);
            set => SetValue(BorderGeometryProperty, value);
        }
        public Brush DefaultBackgroundBrush
        {
            get => (Brush)GetValue(DefaultBackgroundBrushProperty);
            set => SetValue(DefaultBackgroundBrushProperty, value);
        }
        public Brush HoverBackgroundBrush
        {
            get => (Brush)GetValue(HoverBackgroundBrushProperty);
            set => SetValue(HoverBackgroundBrushProperty, value);
        }
        public Brush PressedBackgroundBrush
        {
            get => (Brush)GetValue(PressedBackgroundBrushProperty);
            set => SetValue(PressedBackgroundBrushProperty, value);
        }
        public Brush DefaultBorderBrush
        {
            get => (Brush)GetValue(DefaultBorderBrushProperty);
            set => SetValue(DefaultBorderBrushProperty, value);
        }
        public Brush HoverBorderBrush
        {
            get => (Brush)GetValue(HoverBorderBrushProperty);
            set => SetValue(HoverBorderBrushProperty, value);
        }
        public Brush PressedBorderBrush
        {
            get => (Brush)GetValue(PressedBorderBrushProperty);
            set => SetValue(PressedBorderBrushProperty, value);
        }
        public Brush DefaultForegroundBrush
        {
            get => (Brush)GetValue(DefaultForegroundBrushProperty);
            set => SetValue(DefaultForegroundBrushProperty, value);
        }
        public Brush HoverForegroundBrush
        {
            get => (Brush)GetValue(HoverForegroundBrushProperty);
            set => SetValue(HoverForegroundBrushProperty, value);
        }
        public Brush PressedForegroundBrush
        {
            get => (Brush)GetValue(PressedForegroundBrushProperty);
            set => SetValue(PressedForegroundBrushProperty, value);
        }
        /// <summary>
        /// Example: setting BoxHeight to 44 calls OnBoxDimensionChanged, which leaves Width at
        /// BoxWidth (86 unless changed) and sets Height to 44.
        /// </summary>
        public double BoxWidth
        {
            get => (double)GetValue(BoxWidthProperty);
            set => SetValue(BoxWidthProperty, value);
        }
        public double BoxHeight
        {
            get => (double)GetValue(BoxHeightProperty);
            set => SetValue(BoxHeightProperty, value);
        }
        public double DesignCanvasWidth
        {
            get => (double)GetValue(DesignCanvasWidthProperty);
            set => SetValue(DesignCanvasWidthProperty, value);
        }
        public double DesignCanvasHeight
        {
            get => (double)GetValue(DesignCanvasHeightProperty);
            set => SetValue(DesignCanvasHeightProperty, value);
        }
        public bool ShowHoverOverlay
        {
            get => (bool)GetValue(ShowHoverOverlayProperty);
            set => SetValue(ShowHoverOverlayProperty, value);
        }

        /// <summary>
        /// Freezing makes the brush immutable and usable from any thread, which lets a single
        /// instance serve as a static property default. The returned brush cannot be modified
        /// later, so a caller wanting a different colour must assign a new brush.
        /// </summary>
        private static SolidColorBrush FreezeBrush(byte r, byte g, byte b)
        {
            var brush = new SolidColorBrush(Color.FromRgb(r, g, b));
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Used by both box properties. It ignores the old and new values in the event args and
        /// re-reads both through SyncBoxSize.
        /// </summary>
        private static void OnBoxDimensionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ThreeStateTextButton)d).SyncBoxSize();
        }

        /// <summary>
        /// Local values set here override style setters for Width and Height, and any direct Width
        /// or Height assignment is replaced on the next box-size change.
        /// </summary>
        private void SyncBoxSize()
        {
            Width = BoxWidth;
            Height = BoxHeight;
        }
    }
}
