/*
 * Get-only device contract: name, Stylet Screen, DeviceType and a thumbnail string.
 */
using torveNex.App.BindingModels;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Base
{
    public interface IDevice
    {
        string Name { get; }
        Screen Screen { get; }
        DeviceType DeviceType { get; }
        string Thumbnail { get; }
    }
}
