/*
 * A Flags enum over uint whose members are distinct single bits, so modes combine with a bitwise
 * OR. None is 0 and means no bits set.
 */
using System;

namespace torveNex.App.ViewModels.HardwareControl1.Device.MBoard
{
    [Flags]
    public enum OCMode : uint
    {
        None = 0,
        Auto = 0x1,
        Manual = 0x2,
        PBOMode = 0x4,
        AutoOverclocking = 0x8,
        EcoMode65W = 0x10,
        EcoMode105W = 0x20,
        Default_IRM = 0x40,
    }
}
