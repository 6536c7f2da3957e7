/*
 * Defines a radio button for picking an equalizer preset, whose look is set entirely by dependency
 * properties: an icon kind, icon, plate and border colours for the normal, hover and selected
 * states, and box and icon dimensions. The colours, icon kind and icon sizes do nothing in code;
 * they are values a style or template can bind to. Only BoxWidth and BoxHeight act here: the
 * constructor and their change callback both copy them onto Width and Height. As a result, the
 * element's layout size follows the box settings.
 */
#nullable disable
using torveNex.App.Converters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    /// <summary>
    /// Deriving from RadioButton keeps the grouping behaviour, so buttons in the same parent or
    /// with the same GroupName deselect each other. This class adds only appearance properties and
    /// the box-size sync.
    /// </summary>
    public class EQPresetRadioButton : RadioButton
    {
        // Default measurements: the button box is 132 × 34 px and the icon renders at 18 × 18.
        public const double DefaultBoxWidth = 132;
        public const double DefaultBoxHeight = 34;
        public const double DefaultIconWidth = 18;
        public const double DefaultIconHeight = 18;

        /// <summary>
        /// The default icon is Pop. There is no callback, so changing IconKind only updates
        /// whatever binds to it and never touches the size.
        /// </summary>
        public static readonly DependencyProperty IconKindProperty =
            DependencyProperty.Register(nameof(IconKind), typeof(EnumEQPresetIcon),
                typeof(EQPresetRadioButton), new PropertyMetadata(EnumEQPresetIcon.Pop));

        // Per-state icon colors + plate colors. Defaults:
        //   - Normal:    white icon on translucent white (alpha 0x0F) plate, gray (#555) border
        //   - Hover:     white icon on translucent white (alpha 0x0F) plate, red (#e82e2e) border
        //   - Selected:  white icon on dark red (#2a1212) plate, red (#e82e2e) border
        public static readonly DependencyProperty IconColorProperty =
            DependencyProperty.Register(nameof(IconColor), typeof(Color),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(Colors.White));

        public static readonly DependencyProperty HoverIconColorProperty =
            DependencyProperty.Register(nameof(HoverIconColor), typeof(Color),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(Colors.White));

        public static readonly DependencyProperty SelectedIconColorProperty =
            DependencyProperty.Register(nameof(SelectedIconColor), typeof(Color),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(Colors.White));

        /// <summary>
        /// The normal and hover plates share this fill, so with the defaults hovering changes only
        /// the border colour.
        /// </summary>
        private static readonly Color DefaultBackgroundFillColor = Color.FromArgb(0x0F, 0xFF, 0xFF, 0xFF);

        public static readonly DependencyProperty NormalBackgroundColorProperty =
            DependencyProperty.Register(nameof(NormalBackgroundColor), typeof(Color),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(DefaultBackgroundFillColor));

        public static readonly DependencyProperty HoverBackgroundColorProperty =
            DependencyProperty.Register(nameof(HoverBackgroundColor), typeof(Color),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(DefaultBackgroundFillColor));

        public static readonly DependencyProperty SelectedBackgroundColorProperty =
            DependencyProperty.Register(nameof(SelectedBackgroundColor), typeof(Color),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(Color.FromRgb(0x2A, 0x12, 0x12)));

        public static readonly DependencyProperty NormalBorderColorProperty =
            DependencyProperty.Register(nameof(NormalBorderColor), typeof(Color),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(Color.FromRgb(0x55, 0x55, 0x55)));

        public static readonly DependencyProperty HoverBorderColorProperty =
            DependencyProperty.Register(nameof(HoverBorderColor), typeof(Color),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(Color.FromRgb(0xE8, 0x2E, 0x2E)));

        public static readonly DependencyProperty SelectedBorderColorProperty =
            DependencyProperty.Register(nameof(SelectedBorderColor), typeof(Color),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(Color.FromRgb(0xE8, 0x2E, 0x2E)));

        /// <summary>
        /// Both box properties use OnBoxDimensionChanged, so later assignments from code, XAML or a
        /// binding are pushed to Width/Height at once. The callback runs only when the value
        /// actually changes, which is why the constructor has to sync the defaults itself.
        /// </summary>
        public static readonly DependencyProperty BoxWidthProperty =
            DependencyProperty.Register(nameof(BoxWidth), typeof(double),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(DefaultBoxWidth, OnBoxDimensionChanged));

        public static readonly DependencyProperty BoxHeightProperty =
            DependencyProperty.Register(nameof(BoxHeight), typeof(double),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(DefaultBoxHeight, OnBoxDimensionChanged));

        /// <summary>
        /// Icon size has no callback, so changing IconWidth or IconHeight never alters the box
        /// size.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register(nameof(IconWidth), typeof(double),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(DefaultIconWidth));

        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register(nameof(IconHeight), typeof(double),
                typeof(EQPresetRadioButton),
                new PropertyMetadata(DefaultIconHeight));

        static EQPresetRadioButton()
        {
            // Makes WPF look up a default style keyed by EQPresetRadioButton, not the plain
            // RadioButton style, so the colour and size properties have a template to feed.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EQPresetRadioButton),
                new FrameworkPropertyMetadata(typeof(EQPresetRadioButton)));
        }

        public EQPresetRadioButton()
        {
            // WPF does not raise change callbacks for metadata defaults. Without this call, Width
            // and Height would stay unset (auto size) until BoxWidth or BoxHeight changed; with
            // it, a new button starts at 132 × 34.
            SyncBoxSize();
        }

        public EnumEQPresetIcon IconKind
        {
            get => (EnumEQPresetIcon)GetValue(IconKindProperty);
            set => SetValue(IconKindProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public Color HoverIconColor
        {
            get => (Color)GetValue(HoverIconColorProperty);
            set => SetValue(HoverIconColorProperty, value);
        }

        public Color SelectedIconColor
        {
            get => (Color)GetValue(SelectedIconColorProperty);
            set => SetValue(SelectedIconColorProperty, value);
        }

        public Color NormalBackgroundColor
        {
            get => (Color)GetValue(NormalBackgroundColorProperty);
            set => SetValue(NormalBackgroundColorProperty, value);
        }

        public Color HoverBackgroundColor
        {
            get => (Color)GetValue(HoverBackgroundColorProperty);
            set => SetValue(HoverBackgroundColorProperty, value);
        }

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }

        public Color NormalBorderColor
        {
            get => (Color)GetValue(NormalBorderColorProperty);
            set => SetValue(NormalBorderColorProperty, value);
        }

        public Color HoverBorderColor
        {
            get => (Color)GetValue(HoverBorderColorProperty);
            set => SetValue(HoverBorderColorProperty, value);
        }

        public Color SelectedBorderColor
        {
            get => (Color)GetValue(SelectedBorderColorProperty);
            set => SetValue(SelectedBorderColorProperty, value);
        }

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

        /// <summary>
        /// Only instances of this class or its subclasses reach this callback, since both box
        /// properties are registered with EQPresetRadioButton as owner.
        /// </summary>
        private static void OnBoxDimensionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((EQPresetRadioButton)d).SyncBoxSize();

        private void SyncBoxSize()
        {
            // These are local values, so they take precedence over Width/Height from a style.
            // Setting Width directly afterwards replaces it without updating BoxWidth, and the two
            // then drift apart. A negative or infinite BoxWidth is rejected by Width's validation
            // and throws here.
            Width = BoxWidth;
            Height = BoxHeight;
        }
    }
}
