using ColorMine.ColorSpaces;
using ColorMine.ColorSpaces.Conversions;
using Stylet;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace torveNex.App.BindingModels
{
    /// <summary>
    /// LED arrangement layouts; Custom is the last member.
    /// </summary>
    public enum LEDSort
    {
        Horizontal,
        Vertical,
        Round,
        Custom,
        // the space light container's names: a preset lamp takes the row layout, a device its own points
        LED_LIGHT = Horizontal,
        DEV_LIGHT = Custom
    }
}
