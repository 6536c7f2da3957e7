using evreNia.Notebook.Contracts;

namespace evreNia.S1Pro
{
    /// <summary>
    /// The notebook controls the S1Pro module offers.
    /// </summary>
    public interface IS1Pro : INotebookAPI, IBatteryChargeControl, ICustomHotkey, IFanControl, IHardwareMonitorControl, ILEDAutoOffControl, ISysModeControl, IWhiteLEDControl
    {
    }
}
