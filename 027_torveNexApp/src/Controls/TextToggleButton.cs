/*
 * A ToggleButton whose only change is to look up a default style keyed to its own type rather than
 * ToggleButton's.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace torveNex.App.Controls
{
    public class TextToggleButton: ToggleButton
    {
        static TextToggleButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TextToggleButton), new FrameworkPropertyMetadata(typeof(TextToggleButton)));
        }
    }
}
