/*
 * Callback that receives the newly selected BaseDevice.
 */
using torveNex.App.ViewModels.HardwareControl1.Base;

namespace torveNex.App.ViewModels.HardwareControl1.Device
{
    public delegate void SelectedDeviceChanged(BaseDevice device);
}
