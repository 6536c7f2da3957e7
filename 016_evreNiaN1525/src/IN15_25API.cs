using evreNia.Notebook.Contracts;

namespace evreNia.N15_25
{
    /// <summary>
    /// The notebook controls the N15_25 module offers.
    /// </summary>
    public interface IN15_25API : INotebookAPI, IBatteryChargeControl, ICustomFanControlBySoftware, ICustomHotkey, IGPUControl, IHardwareMonitorControl, ILEDAutoOffControl, ISimpleColorLEDControl, ISysModeControl, IWinLockControl
    {
    }
}
