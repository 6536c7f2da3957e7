/*
 * A fixed-size combo box that takes its behaviour from WaterCoolingCombobox but looks up a default
 * style keyed to its own type. The constructor applies the 120 by 38 constants as width, height
 * and minimum height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using torveNex.App.Controls.Notebook.WaterCooling;

namespace torveNex.App.Controls.PowerSupply
{
    public class PowerSupplyCombobox : WaterCoolingCombobox
    {
        public const double DefaultWidth = 120;
        public const double DefaultHeight = 38;
        static PowerSupplyCombobox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PowerSupplyCombobox),new FrameworkPropertyMetadata(typeof(PowerSupplyCombobox)));
        }

        public PowerSupplyCombobox()
        {
            this.Width = DefaultWidth;
            this.Height = DefaultHeight;
            this.MinHeight = DefaultHeight;
            // With IsEditable false and IsReadOnly true, the user can only pick an item from the
            // list and cannot type text.
            IsEditable = false;
            IsReadOnly = true;
        }
    }
}
