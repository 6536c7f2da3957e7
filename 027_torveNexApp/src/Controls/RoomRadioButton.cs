/*
 * Defines a radio button for choosing a room size, where the chosen RoomSizeKind sets a preset
 * icon size while the outer box keeps a common default. Changing RoomSize first resets
 * BoxWidth/BoxHeight to 145 × 100, which reaches Width/Height through the box callback, and then
 * writes the icon dimensions for that kind. The constructor syncs Width/Height once, because the
 * defaults never trigger a callback.
 */
#nullable disable
using torveNex.App.Converters;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls
{
    public class RoomRadioButton : RadioButton
    {
        // Default outer box dimensions shared across all room-size variants — kept
        // fixed so the radio group reads as a row of uniform pills regardless of which
        // room kind is selected.
        public const double DefaultBoxWidth = 145;
        public const double DefaultBoxHeight = 100;

        /// <summary>
        /// The default is Small, and the icon defaults already equal the Small preset. A button
        /// that never sets RoomSize therefore still gets a 56 × 52 icon without the callback
        /// running. Assigning the same kind again raises no callback, so it resets neither the box
        /// nor the icon.
        /// </summary>
        public static readonly DependencyProperty RoomSizeProperty =
            DependencyProperty.Register(nameof(RoomSize), typeof(RoomSizeKind),
                typeof(RoomRadioButton), new PropertyMetadata(RoomSizeKind.Small, OnRoomSizeChanged));

        // Outer pill dimensions — public so consumers can override them while the
        // per-kind icon preset still applies.
        public static readonly DependencyProperty BoxWidthProperty =
            DependencyProperty.Register(nameof(BoxWidth), typeof(double),
                typeof(RoomRadioButton),
                new PropertyMetadata(DefaultBoxWidth, OnBoxDimensionChanged));

        public static readonly DependencyProperty BoxHeightProperty =
            DependencyProperty.Register(nameof(BoxHeight), typeof(double),
                typeof(RoomRadioButton),
                new PropertyMetadata(DefaultBoxHeight, OnBoxDimensionChanged));

        // Icon dimensions: defaults match the Small preset; OnRoomSizeChanged
        // overrides them whenever RoomSize is reassigned, so consumers can still tweak
        // individual icon dims after the kind is set.
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register(nameof(IconWidth), typeof(double),
                typeof(RoomRadioButton),
                new PropertyMetadata(56d));

        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register(nameof(IconHeight), typeof(double),
                typeof(RoomRadioButton),
                new PropertyMetadata(52d));

        static RoomRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RoomRadioButton),
                new FrameworkPropertyMetadata(typeof(RoomRadioButton)));
        }

        public RoomRadioButton()
        {
            // Copies the 145 × 100 defaults onto Width/Height, since no callback fires for default
            // values.
            SyncBoxSize();
        }

        public RoomSizeKind RoomSize
        {
            get => (RoomSizeKind)GetValue(RoomSizeProperty);
            set => SetValue(RoomSizeProperty, value);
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

        private static void OnRoomSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (RoomRadioButton)d;
            // Every preset icon is sized to fit inside the 145 × 100 box.
            // Reset the outer box dims first so the new RoomSize always starts from the
            // default footprint. If the consumer wants a custom box size, it can re-set
            // BoxWidth/BoxHeight after assigning RoomSize and that override sticks.
            instance.BoxWidth = DefaultBoxWidth;
            // Each of these assignments that changes a value runs OnBoxDimensionChanged, so
            // Width/Height already match the default box before the icon is resized.
            instance.BoxHeight = DefaultBoxHeight;
            // Trace: setting RoomSize to Large gives a 72 × 65 icon in a 145 × 100 box, and Medium
            // gives 64 × 58. The icon sizes are written as local values, so any
            // IconWidth/IconHeight set before RoomSize is overwritten.
            switch (instance.RoomSize)
            {
                case RoomSizeKind.Medium:
                    instance.IconWidth = 64;
                    instance.IconHeight = 58;
                    break;
                case RoomSizeKind.Large:
                    instance.IconWidth = 72;
                    instance.IconHeight = 65;
                    break;
                // Small and any other RoomSizeKind value fall through to here and get 56 × 52.
                default:
                    instance.IconWidth = 56;
                    instance.IconHeight = 52;
                    break;
            }
        }

        private static void OnBoxDimensionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((RoomRadioButton)d).SyncBoxSize();

        /// <summary>Mirror BoxWidth/BoxHeight onto the underlying <see cref="FrameworkElement"/>'s
        /// Width/Height.</summary>
        private void SyncBoxSize()
        {
            // A negative or infinite box value is rejected by Width's validation and throws here.
            // Setting Width directly later drops the link to BoxWidth until a box property changes
            // again.
            Width = BoxWidth;
            Height = BoxHeight;
        }
    }
}
