using System;
using evreNia.Notebook.Contracts;

namespace evreNia.Selvorio
{
    public partial class SelvorioAPI : ISelvorioAPI, INotebookAPI, IDisposable, ISysModeControl, IBatteryChargeControl, ICustomFanControl, IFanControl, IGPUControl, IWinLockControl, ISimpleColorLEDControl, IWhiteLEDControl, IHardwareMonitorRefresh, IHardwareMonitorControl, IFnLockControl, IWin_FnSwapControl, ICameraControl, IAirPlaneControl, ICustomHotkey, IPerkeyLEDControl, IMultiZone_LightBarLEDControl, ILEDAutoOffControl, INVPowerControl
    {
    }
}
