/*
 * Provides a CheckBox, styled by its theme default style, that carries an icon described by
 * geometry, size and color properties. IconKind drives the icon: at construction and on each
 * change of kind, UpdateIconFromKind asks DeviceEnableCheckBoxGeometries for the geometry and lets
 * it apply its metrics to this control. The Custom kind leaves whatever IconGeometry the user set.
 */
namespace torveNex.App.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class DeviceEnableCheckBox : CheckBox
    {
        /// <summary>
        /// Changes run OnIconKindChanged. Because the default is Speaker, explicitly setting
        /// Speaker is no change and does not re-run the update.
        /// </summary>
        public static readonly DependencyProperty IconKindProperty = DependencyProperty.Register(
                "IconKind", typeof(DeviceEnableCheckBoxIconKind), typeof(DeviceEnableCheckBox),
                new PropertyMetadata(DeviceEnableCheckBoxIconKind.Speaker, OnIconKindChanged));

        /// <summary>
        /// Defaults to the Speaker geometry so it matches the default IconKind even before any
        /// update runs.
        /// </summary>
        public static readonly DependencyProperty IconGeometryProperty = DependencyProperty.Register(
                "IconGeometry", typeof(Geometry), typeof(DeviceEnableCheckBox),
                new PropertyMetadata(DeviceEnableCheckBoxGeometries.Speaker));

        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(
                "IconWidth", typeof(double), typeof(DeviceEnableCheckBox), new PropertyMetadata(16.0));

        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register(
                "IconHeight", typeof(double), typeof(DeviceEnableCheckBox), new PropertyMetadata(16.0));

        public static readonly DependencyProperty IconForegroundColorProperty = DependencyProperty.Register(
                "IconForegroundColor", typeof(Color), typeof(DeviceEnableCheckBox), new PropertyMetadata(Colors.White));

        /// <summary>
        /// Points the default style key at this type so the theme's style for DeviceEnableCheckBox
        /// applies instead of the plain CheckBox style.
        /// </summary>
        static DeviceEnableCheckBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DeviceEnableCheckBox),
                new FrameworkPropertyMetadata(typeof(DeviceEnableCheckBox)));
        }

        /// <summary>
        /// Runs while IconKind still holds its default, so the control starts with the Speaker
        /// icon; property values set later, for example in XAML, can then replace it.
        /// </summary>
        public DeviceEnableCheckBox()
        {
            // 初始化图标
            UpdateIconFromKind();
        }

        /// <summary>
        /// 获取或设置 图标类型
        /// </summary>
        public DeviceEnableCheckBoxIconKind IconKind
        {
            get => (DeviceEnableCheckBoxIconKind)GetValue(IconKindProperty);
            set => SetValue(IconKindProperty, value);
        }

        /// <summary>
        /// 获取或设置 图标数据
        /// </summary>
        public Geometry IconGeometry
        {
            get => (Geometry)GetValue(IconGeometryProperty);
            set => SetValue(IconGeometryProperty, value);
        }

        /// <summary>
        /// 获取或设置 图标宽度
        /// </summary>
        public double IconWidth
        {
            get => (double)GetValue(IconWidthProperty);
            set => SetValue(IconWidthProperty, value);
        }

        /// <summary>
        /// 获取或设置 图标高度
        /// </summary>
        public double IconHeight
        {
            get => (double)GetValue(IconHeightProperty);
            set => SetValue(IconHeightProperty, value);
        }

        /// <summary>
        /// 获取或设置 图标颜色
        /// </summary>
        public Color IconForegroundColor
        {
            get => (Color)GetValue(IconForegroundColorProperty);
            set => SetValue(IconForegroundColorProperty, value);
        }

        /// <summary>
        /// The order of assignment matters: a non-Custom IconKind set after IconGeometry overwrites
        /// the geometry that was set.
        /// </summary>
        private static void OnIconKindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DeviceEnableCheckBox checkBox = (DeviceEnableCheckBox)d;
            checkBox.UpdateIconFromKind();
        }

        /// <summary>
        /// 根据 IconKind 更新图标数据和尺寸
        /// </summary>
        private void UpdateIconFromKind()
        {
            if (IconKind == DeviceEnableCheckBoxIconKind.Custom)
            {
                // 自定义模式下保持用户设置
                return;
            }

            // 从图标库获取对应的数据
            IconGeometry = DeviceEnableCheckBoxGeometries.ResolveIcon(IconKind);

            // 应用尺寸配置
            DeviceEnableCheckBoxGeometries.ApplyIconMetrics(IconKind, this);
        }
    }
}
