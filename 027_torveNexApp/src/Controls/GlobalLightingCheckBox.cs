/*
 * A RadioButton that swaps in the "GlobalLightingCheckboxStyle" resource whenever its template is
 * applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls
{
    class GlobalLightingCheckBox : RadioButton
    {
        public override void OnApplyTemplate()
        {
            Style = FindResource("GlobalLightingCheckboxStyle") as Style;
        }
    }
}
