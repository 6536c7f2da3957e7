/*
 * A RadioButton whose look comes from a default style keyed to this type. It exposes an icon
 * geometry plus separate icon, background and border colours for the normal, hover and selected
 * states. BoxWidth and BoxHeight drive the control's own Width and Height: a change callback
 * copies them across, and the constructor copies the defaults once. Icon size and colours are only
 * stored as dependency properties, for the style to consume.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls.Notebook.WaterCooling;

/// <summary>
/// 带可配置路径图标和文字的墨玉风格RadioButton，支持 Card 尺寸 (132x34)
/// </summary>
public class IconTextRadioButton : RadioButton
{
    /// <summary>
    /// Default card size of 132×34 and icon size of 18×18. These are also the metadata defaults of
    /// the matching dependency properties.
    /// </summary>
    public const double DefaultBoxWidth = 132.0;
    public const double DefaultBoxHeight = 34.0;
    public const double DefaultIconWidth = 18.0;
    public const double DefaultIconHeight = 18.0;
    /// <summary>
    /// Translucent white, shared by the normal and hover background defaults, so hovering changes
    /// nothing unless one of them is overridden.
    /// </summary>
    private static readonly Color DefaultBackgroundFillColor = Color.FromArgb(15, 255, 255, 255);

    /// <summary>
    /// Points the default style key at this type, so the theme style for IconTextRadioButton is
    /// used instead of the plain RadioButton one.
    /// </summary>
    static IconTextRadioButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(IconTextRadioButton), new FrameworkPropertyMetadata(typeof(IconTextRadioButton)));
    }

    /// <summary>
    /// Dependency property change callbacks do not run for metadata defaults. Without this call,
    /// Width and Height would stay unset until BoxWidth or BoxHeight were assigned.
    /// </summary>
    public IconTextRadioButton()
    {
        SyncBoxSize();
    }

    /// <summary>
    /// Defaults to null, meaning no icon shape until one is supplied.
    /// </summary>
    public static readonly DependencyProperty IconGeometryProperty =
        DependencyProperty.Register(nameof(IconGeometry), typeof(Geometry),
            typeof(IconTextRadioButton), new PropertyMetadata(null));
    public Geometry IconGeometry { get => (Geometry)GetValue(IconGeometryProperty); set => SetValue(IconGeometryProperty, value); }

    /// <summary>
    /// The colour properties are Color, not Brush, so any binding to a Brush-typed property needs a
    /// brush built from them.
    /// </summary>
    public static readonly DependencyProperty IconColorProperty =
        DependencyProperty.Register(nameof(IconColor), typeof(Color),
            typeof(IconTextRadioButton), new PropertyMetadata(Colors.White));
    public Color IconColor { get => (Color)GetValue(IconColorProperty); set => SetValue(IconColorProperty, value); }

    public static readonly DependencyProperty HoverIconColorProperty =
        DependencyProperty.Register(nameof(HoverIconColor), typeof(Color),
            typeof(IconTextRadioButton), new PropertyMetadata(Colors.White));
    public Color HoverIconColor { get => (Color)GetValue(HoverIconColorProperty); set => SetValue(HoverIconColorProperty, value); }

    public static readonly DependencyProperty SelectedIconColorProperty =
        DependencyProperty.Register(nameof(SelectedIconColor), typeof(Color),
            typeof(IconTextRadioButton), new PropertyMetadata(Colors.White));
    public Color SelectedIconColor { get => (Color)GetValue(SelectedIconColorProperty); set => SetValue(SelectedIconColorProperty, value); }

    public static readonly DependencyProperty NormalBackgroundColorProperty =
        DependencyProperty.Register(nameof(NormalBackgroundColor), typeof(Color),
            typeof(IconTextRadioButton), new PropertyMetadata(DefaultBackgroundFillColor));
    public Color NormalBackgroundColor { get => (Color)GetValue(NormalBackgroundColorProperty); set => SetValue(NormalBackgroundColorProperty, value); }

    public static readonly DependencyProperty HoverBackgroundColorProperty =
        DependencyProperty.Register(nameof(HoverBackgroundColor), typeof(Color),
            typeof(IconTextRadioButton), new PropertyMetadata(DefaultBackgroundFillColor));
    public Color HoverBackgroundColor { get => (Color)GetValue(HoverBackgroundColorProperty); set => SetValue(HoverBackgroundColorProperty, value); }

    /// <summary>
    /// Only the selected background differs from the translucent default, using a dark red fill.
    /// </summary>
    public static readonly DependencyProperty SelectedBackgroundColorProperty =
        DependencyProperty.Register(nameof(SelectedBackgroundColor), typeof(Color),
            typeof(IconTextRadioButton), new PropertyMetadata(Color.FromRgb(42, 18, 18)));
    public Color SelectedBackgroundColor { get => (Color)GetValue(SelectedBackgroundColorProperty); set => SetValue(SelectedBackgroundColorProperty, value); }

    /// <summary>
    /// The border is grey at rest and the same red for hover and selected, so hover and selection
    /// look alike at the edge unless overridden.
    /// </summary>
    public static readonly DependencyProperty NormalBorderColorProperty =
        DependencyProperty.Register(nameof(NormalBorderColor), typeof(Color),
            typeof(IconTextRadioButton), new PropertyMetadata(Color.FromRgb(85, 85, 85)));
    public Color NormalBorderColor { get => (Color)GetValue(NormalBorderColorProperty); set => SetValue(NormalBorderColorProperty, value); }

    public static readonly DependencyProperty HoverBorderColorProperty =
        DependencyProperty.Register(nameof(HoverBorderColor), typeof(Color),
            typeof(IconTextRadioButton), new PropertyMetadata(Color.FromRgb(232, 46, 46)));
    public Color HoverBorderColor { get => (Color)GetValue(HoverBorderColorProperty); set => SetValue(HoverBorderColorProperty, value); }

    public static readonly DependencyProperty SelectedBorderColorProperty =
        DependencyProperty.Register(nameof(SelectedBorderColor), typeof(Color),
            typeof(IconTextRadioButton), new PropertyMetadata(Color.FromRgb(232, 46, 46)));
    public Color SelectedBorderColor { get => (Color)GetValue(SelectedBorderColorProperty); set => SetValue(SelectedBorderColorProperty, value); }

    /// <summary>
    /// Setting BoxWidth, for example to 200, rewrites Width to 200. Assigning Width directly
    /// afterwards is overwritten by the next BoxWidth or BoxHeight change, because SyncBoxSize
    /// copies both dimensions.
    /// </summary>
    public static readonly DependencyProperty BoxWidthProperty =
        DependencyProperty.Register(nameof(BoxWidth), typeof(double),
            typeof(IconTextRadioButton), new PropertyMetadata(DefaultBoxWidth, OnBoxDimensionChanged));
    public double BoxWidth { get => (double)GetValue(BoxWidthProperty); set => SetValue(BoxWidthProperty, value); }

    public static readonly DependencyProperty BoxHeightProperty =
        DependencyProperty.Register(nameof(BoxHeight), typeof(double),
            typeof(IconTextRadioButton), new PropertyMetadata(DefaultBoxHeight, OnBoxDimensionChanged));
    public double BoxHeight { get => (double)GetValue(BoxHeightProperty); set => SetValue(BoxHeightProperty, value); }

    /// <summary>
    /// Unlike BoxWidth, there is no callback here; the icon size only affects what the style reads
    /// from it.
    /// </summary>
    public static readonly DependencyProperty IconWidthProperty =
        DependencyProperty.Register(nameof(IconWidth), typeof(double),
            typeof(IconTextRadioButton), new PropertyMetadata(DefaultIconWidth));
    public double IconWidth { get => (double)GetValue(IconWidthProperty); set => SetValue(IconWidthProperty, value); }

    public static readonly DependencyProperty IconHeightProperty =
        DependencyProperty.Register(nameof(IconHeight), typeof(double),
            typeof(IconTextRadioButton), new PropertyMetadata(DefaultIconHeight));
    public double IconHeight { get => (double)GetValue(IconHeightProperty); set => SetValue(IconHeightProperty, value); }

    /// <summary>
    /// Shared by BoxWidth and BoxHeight. Either change re-applies both dimensions.
    /// </summary>
    private static void OnBoxDimensionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((IconTextRadioButton)d).SyncBoxSize();
    }

    /// <summary>
    /// One-way copy from the box properties to Width and Height; Width and Height changes are never
    /// copied back.
    /// </summary>
    private void SyncBoxSize()
    {
        Width = BoxWidth;
        Height = BoxHeight;
    }
}
