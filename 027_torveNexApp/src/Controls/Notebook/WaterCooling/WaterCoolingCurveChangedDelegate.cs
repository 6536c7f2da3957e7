/*
 * Callback taking a sender and the water-cooling temperature curve arguments.
 */
namespace torveNex.App.Controls.Notebook.WaterCooling
{
    public delegate void WaterCoolingCurveChangedDelegate(object sender, WaterCoolingTempCurveEventArgs eventArgs);
}
