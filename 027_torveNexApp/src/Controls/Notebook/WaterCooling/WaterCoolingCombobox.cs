/*
 * Defines a fixed-size, non-editable variant of EQCombobox whose appearance comes from a style
 * keyed to its own type. Its public constants give the default size and the design canvas sizes.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls.Notebook.WaterCooling
{
    public class WaterCoolingCombobox : EQCombobox
    {
        /// <summary>
        /// 默认宽度
        /// </summary>
        public const double DefaultWidth = 242;

        /// <summary>
        /// 默认高度
        /// </summary>
        public const double DefaultHeight = 38;

        /// <summary>
        /// 设计图的画板宽度
        /// </summary>
        public const double DesignCanvasWidth = 280;

        /// <summary>
        /// 设计图的弹出的画板的高度
        /// </summary>
        public const double DesignPopupCanvasHeight = 96;

        static WaterCoolingCombobox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WaterCoolingCombobox), new FrameworkPropertyMetadata(typeof(WaterCoolingCombobox)));
        }

        /// <summary>
        /// These local assignments outrank style setters. A style for this type therefore cannot
        /// change the width, height, MinHeight or editability set here.
        /// </summary>
        public WaterCoolingCombobox()
        {
            Width = DefaultWidth;
            Height = DefaultHeight;
            MinHeight = DefaultHeight;
            IsEditable = false;
            IsReadOnly = true;
        }
    }
}
