/*
 * Event signatures for color, direction and fan curve changes, each with its own argument type.
 */
namespace torveNex.App.Controls
{
    public delegate void ColorChangedDelegate(object sender, ColorEventArgs eventArgs);

    public delegate void DirChangedDelegate(object sender, DirEventArgs eventArgs);

    public delegate void FanCurveChangedDelegate(object sender, FanCurveEventArgs eventArgs);
}
