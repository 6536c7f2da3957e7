/*
 * A radio button that swaps in the ChassisCheckboxStyle resource when its template is applied and
 * adds a bindable IsHighlight flag, false by default.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls
{
    public class ChassisCheckBox : RadioButton
    {
        public override void OnApplyTemplate()
        {
            // FindResource searches up the element tree and then the application resources, and
            // throws if the key is not found.
            this.Style = FindResource("ChassisCheckboxStyle") as Style;
        }

        public bool IsHighlight
        {
            get { return (bool)GetValue(IsHighlightProperty); }
            set { SetValue(IsHighlightProperty, value); }
        }


        public static readonly DependencyProperty IsHighlightProperty =
            DependencyProperty.Register("IsHighlight", typeof(bool), typeof(ChassisCheckBox), new PropertyMetadata(false));

    }
}
