/*
 * Two color picker models; HSV is 0, so it is the default.
 */
using ColorMine.ColorSpaces;
using ColorMine.ColorSpaces.Conversions;
using System.Windows;

namespace torveNex.App.BindingModels
{
    public enum PickerType
    {
        HSV,
        HSL
    }
}
