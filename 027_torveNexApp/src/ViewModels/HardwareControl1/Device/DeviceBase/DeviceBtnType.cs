/*
 * Device button kinds; None is 0, so an unset field means no button.
 */
namespace torveNex.App.ViewModels.HardwareControl1.Device.DeviceBase
{
    public enum DeviceBtnType
    {
        None,
        Lighting,
        Overclocking,
        LEDOrder,
        RGBCorrection,
        Equalizer,
        Setting,
        CustomEqualizer,
        VirtualSurround,
        PowerSupplyMonitoring
    }
}
