/*
 * Lighting calculation modes numbered 0 to 4; Space is another name for SpaceCalc's 3.
 */
namespace evreNia.Contracts.LED
{
    public enum nordeTiaLEDCalcMode
    {
        None = 0,
        DeviceCalc,
        EasyCalc,
        SpaceCalc,
        Win11Mode,
        Space = SpaceCalc
    }
}
