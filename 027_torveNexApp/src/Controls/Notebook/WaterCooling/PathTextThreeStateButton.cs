/*
 * Button whose appearance is described entirely by dependency properties: geometries for the
 * shape, the border and an optional icon, plus a separate background, border, text and icon brush
 * for each of three states (default, hover and pressed). The class only stores these values and
 * never picks a brush per state itself; that choice belongs to the default style found through the
 * type key registered in the static constructor. Its one piece of behaviour is sizing. BoxWidth
 * and BoxHeight are mirrored into Width and Height at construction and on every change, while the
 * design-canvas and icon sizes are independent values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls.Notebook.WaterCooling
{
    public class PathTextThreeStateButton : Button
    {
        /// <summary>
        /// Default box size, 98 by 38. These numbers are also the defaults of DesignCanvasWidth and
        /// DesignCanvasHeight, but only as starting values, not as a link.
        /// </summary>
        public const double DefaultBoxWidth = 98;
        public const double DefaultBoxHeight = 38;

        /// <summary>
        /// Shape inputs. All three default to null, so a style binding them gets no geometry until
        /// one is assigned.
        /// </summary>
        public static readonly DependencyProperty IconGeometryProperty;
        public static readonly DependencyProperty BaseGeometryProperty;
        public static readonly DependencyProperty BorderGeometryProperty;
        /// <summary>
        /// Twelve brushes, one per state for each of background, border, foreground and icon.
        /// Background and border default to Brushes.Transparent, and foreground and icon to
        /// Brushes.White. These shared brushes are frozen, so one instance serves every button.
        /// </summary>
        public static readonly DependencyProperty DefaultBackgroundBrushProperty;
        public static readonly DependencyProperty HoverBackgroundBrushProperty;
        public static readonly DependencyProperty PressedBackgroundBrushProperty;
        public static readonly DependencyProperty DefaultBorderBrushProperty;
        public static readonly DependencyProperty HoverBorderBrushProperty;
        public static readonly DependencyProperty PressedBorderBrushProperty;
        public static readonly DependencyProperty DefaultForegroundBrushProperty;
        public static readonly DependencyProperty HoverForegroundBrushProperty;
        public static readonly DependencyProperty PressedForegroundBrushProperty;
        public static readonly DependencyProperty DefaultIconBrushProperty;
        public static readonly DependencyProperty HoverIconBrushProperty;
        public static readonly DependencyProperty PressedIconBrushProperty;
        /// <summary>
        /// BoxWidth and BoxHeight are the only properties with a change callback; every other
        /// property has no effect beyond its stored value.
        /// </summary>
        public static readonly DependencyProperty BoxWidthProperty;
        public static readonly DependencyProperty BoxHeightProperty;
        /// <summary>
        /// Icon size defaults to 14 by 14 and is not tied to the box size.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty;
        public static readonly DependencyProperty IconHeightProperty;
        /// <summary>
        /// These start at 98 by 38 like the box, but changing BoxWidth or BoxHeight leaves them as
        /// they are. A button resized to 120 wide therefore still reports a 98-wide design canvas.
        /// </summary>
        public static readonly DependencyProperty DesignCanvasWidthProperty;
        public static readonly DependencyProperty DesignCanvasHeightProperty;
        /// <summary>
        /// Both flags start false, and nothing in this class reads them.
        /// </summary>
        public static readonly DependencyProperty ShowIconProperty;
        public static readonly DependencyProperty ShowHoverOverlayProperty;

        static PathTextThreeStateButton()
        {
            IconGeometryProperty = DependencyProperty.Register(
                nameof(IconGeometry), typeof(Geometry), typeof(PathTextThreeStateButton),
                new PropertyMetadata(null));
            BaseGeometryProperty = DependencyProperty.Register(
                nameof(BaseGeometry), typeof(Geometry), typeof(PathTextThreeStateButton),
                new PropertyMetadata(null));
            BorderGeometryProperty = DependencyProperty.Register(
                nameof(BorderGeometry), typeof(Geometry), typeof(PathTextThreeStateButton),
                new PropertyMetadata(null));
            DefaultBackgroundBrushProperty = DependencyProperty.Register(
                nameof(DefaultBackgroundBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.Transparent));
            HoverBackgroundBrushProperty = DependencyProperty.Register(
                nameof(HoverBackgroundBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.Transparent));
            PressedBackgroundBrushProperty = DependencyProperty.Register(
                nameof(PressedBackgroundBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.Transparent));
            DefaultBorderBrushProperty = DependencyProperty.Register(
                nameof(DefaultBorderBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.Transparent));
            HoverBorderBrushProperty = DependencyProperty.Register(
                nameof(HoverBorderBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.Transparent));
            PressedBorderBrushProperty = DependencyProperty.Register(
                nameof(PressedBorderBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.Transparent));
            DefaultForegroundBrushProperty = DependencyProperty.Register(
                nameof(DefaultForegroundBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.White));
            HoverForegroundBrushProperty = DependencyProperty.Register(
                nameof(HoverForegroundBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.White));
            PressedForegroundBrushProperty = DependencyProperty.Register(
                nameof(PressedForegroundBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.White));
            DefaultIconBrushProperty = DependencyProperty.Register(
                nameof(DefaultIconBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.White));
            HoverIconBrushProperty = DependencyProperty.Register(
                nameof(HoverIconBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.White));
            PressedIconBrushProperty = DependencyProperty.Register(
                nameof(PressedIconBrush), typeof(Brush), typeof(PathTextThreeStateButton),
                new PropertyMetadata(Brushes.White));
            BoxWidthProperty = DependencyProperty.Register(
                nameof(BoxWidth), typeof(double), typeof(PathTextThreeStateButton),
                new PropertyMetadata(DefaultBoxWidth, OnBoxDimensionChanged));
            BoxHeightProperty = DependencyProperty.Register(
                nameof(BoxHeight), typeof(double), typeof(PathTextThreeStateButton),
                new PropertyMetadata(DefaultBoxHeight, OnBoxDimensionChanged));
            // The 14d suffix makes the boxed default a double. An int literal here would fail
            // registration, because the default's type must match typeof(double).
            IconWidthProperty = DependencyProperty.Register(
                nameof(IconWidth), typeof(double), typeof(PathTextThreeStateButton),
                new PropertyMetadata(14d));
            IconHeightProperty = DependencyProperty.Register(
                nameof(IconHeight), typeof(double), typeof(PathTextThreeStateButton),
                new PropertyMetadata(14d));
            DesignCanvasWidthProperty = DependencyProperty.Register(
                nameof(DesignCanvasWidth), typeof(double), typeof(PathTextThreeStateButton),
                new PropertyMetadata(DefaultBoxWidth));
            DesignCanvasHeightProperty = DependencyProperty.Register(
                nameof(DesignCanvasHeight), typeof(double), typeof(PathTextThreeStateButton),
                new PropertyMetadata(DefaultBoxHeight));
            ShowIconProperty = DependencyProperty.Register(
                nameof(ShowIcon), typeof(bool), typeof(PathTextThreeStateButton),
                new PropertyMetadata(false));
            ShowHoverOverlayProperty = DependencyProperty.Register(
                nameof(ShowHoverOverlay), typeof(bool), typeof(PathTextThreeStateButton),
                new PropertyMetadata(false));
            // Without this override the control would keep Button's default style key and render
            // as a plain button, ignoring the geometry and brush properties.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(PathTextThreeStateButton),
                new FrameworkPropertyMetadata(typeof(PathTextThreeStateButton)));
        }

        /// <summary>
        /// Applies the 98 by 38 defaults to Width and Height, because the change callback never
        /// runs for default values.
        /// </summary>
        public PathTextThreeStateButton()
        {
            SyncBoxSize();
        }

        /// <summary>
        /// Keep these wrappers free of logic: XAML and bindings set the dependency property
        /// directly and skip these accessors, so extra code here would not always run.
        /// </summary>
        public Geometry IconGeometry
        {
            get => (Geometry)GetValue(IconGeometryProperty);
            set => SetValue(IconGeometryProperty, value);
        }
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
        public Brush DefaultIconBrush
        {
            get => (Brush)GetValue(DefaultIconBrushProperty);
            set => SetValue(DefaultIconBrushProperty, value);
        }
        public Brush HoverIconBrush
        {
            get => (Brush)GetValue(HoverIconBrushProperty);
            set => SetValue(HoverIconBrushProperty, value);
        }
        public Brush PressedIconBrush
        {
            get => (Brush)GetValue(PressedIconBrushProperty);
            set => SetValue(PressedIconBrushProperty, value);
        }
        /// <summary>
        /// Setting BoxWidth to 120 runs OnBoxDimensionChanged, which sets Width to 120 and Height
        /// to the current BoxHeight, which is 38 unless changed.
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
        public double IconWidth
        {
            get => (double)GetValue(IconWidthProperty);
            set => SetValue(IconWidthProperty, value);
        }
        public double IconHeight
        {
            get => (double)GetValue(IconHeightProperty);
            set => SetValue(IconHeightProperty, value);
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
        public bool ShowIcon
        {
            get => (bool)GetValue(ShowIconProperty);
            set => SetValue(ShowIconProperty, value);
        }
        public bool ShowHoverOverlay
        {
            get => (bool)GetValue(ShowHoverOverlayProperty);
            set => SetValue(ShowHoverOverlayProperty, value);
        }

        /// <summary>
        /// Shared by BoxWidth and BoxHeight. It ignores the event args and resyncs both sides, so a
        /// change to either one also re-applies the other.
        /// </summary>
        private static void OnBoxDimensionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PathTextThreeStateButton)d).SyncBoxSize();
        }

        /// <summary>
        /// Writes local values, which outrank style setters. A direct assignment to Width or Height
        /// sticks only until the next BoxWidth or BoxHeight change. For example, setting Width to
        /// 150 and then BoxHeight to 40 resets Width to BoxWidth, which is 98 by default.
        /// </summary>
        private void SyncBoxSize()
        {
            Width = BoxWidth;
            Height = BoxHeight;
        }
    }
}
