/*
 * Four values, Start through Finish; Start is 0, the default.
 */
using Stylet;
using System.Windows;
using ColorMine.ColorSpaces.Conversions;

namespace torveNex.App.BindingModels
{
    public enum LEDBetaType
    {
        Start,
        Stop,
        Continue,
        Finish
    }
}
